using System.Collections.Generic;
using System.Windows.Controls;
using PeldaRa.Document;
using Frame = PeldaRa.Document.Frame;
using PeldaRa.Hardware.Setup;

namespace PeldaRa.Library.PlugInSystem {
  public static class OnlineCorrection {

    public static List<OnlineCorrectionBase> PlugIns = new List<OnlineCorrectionBase>();

    /// <summary>
    /// Same rules as the analysis view registry: null and duplicate IDs are refused.
    /// </summary>
    public static bool Register(OnlineCorrectionBase obj) {
      if (obj == null) return (false);
      if (OnlineCorrection.ByID(obj.ID) == null) {
        OnlineCorrection.PlugIns.Add(obj);
        return (true);
      } else
        return (false);
    }
    public static OnlineCorrectionBase ByName(string name) {
      if (PlugIns.Count > 0) {
        foreach (OnlineCorrectionBase obj in PlugIns) {
          if (obj.Name == name) return (obj);
        }
      }
      return (null);
    }
    public static OnlineCorrectionBase ByID(string id) {
      if (PlugIns.Count > 0) {
        foreach (OnlineCorrectionBase obj in PlugIns) {
          if (obj.ID == id) return (obj);
        }
      }
      return (null);
    }

  }

  public class OnlineCorrectionBase {

    private Setup setup;

    public OnlineCorrectionBase() {

    }
    public OnlineCorrectionBase(Setup setup) {
      this.setup = setup;
    }

    public IApplication Application {
      get {
        return (Global.application);
      }
    }

    public Setup Setup {
      get {
        return setup;
      }
      set {
        setup = value;
      }
    }

    public virtual string Name {
      get {
        return ("OnlineCorrection");
      }
    }

    /// <summary>
    /// Default ID depends on Name; overriding Name alone is enough to make it unique.
    /// </summary>
    public virtual string ID {
      get {
        return ("OnlineCorrection." + Name);
      }
    }

    public virtual UserControl SettingsControl {
      get {
        return (null);
      }

    }

    public virtual string SettingsString {
      get {
        return (null);
      }
      set {
      }
    }

    /// <summary>
    /// Optional additional element that should be added to the acquisition control at the specified location
    /// </summary>
    public UserControl AcquisitionControl = null;

    public virtual void SaveSettings() {

    }

    /// <summary>
    /// Should be called before an acquisition starts. This function should check all properties if they are valid for the measurement.
    /// </summary>
    /// <returns>false if settings are not valid to perform correction</returns>
    public virtual bool Init() {
      return (false);
    }

    /// <summary>
    /// Checks if the settings are valid
    /// </summary>
    /// <returns>true if valid</returns>
    public virtual bool CheckSettings() {
      return (true);
    }
    /// <summary>
    /// Does the correction. This function is called after acquisition is done.
    /// </summary>
    public virtual bool DoCorrection(ref Frame frame) {
      return (true);
    }
  }

}
