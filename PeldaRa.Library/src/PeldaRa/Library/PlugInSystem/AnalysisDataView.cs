/*
 * Provides a registry and base classes for analysis data view plug-ins. Register adds a plug-in to
 * the shared static list unless it is null or its ID is already present, and ByName and ByID
 * return the first match or null. AnalysisDataViewBase holds the parent, destination and color
 * documents and supplies defaults for subclasses to override. AnalysisDataViewUIBase is the
 * matching base for settings controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library;

namespace PeldaRa.Library.PlugInSystem {
  public static class AnalysisDataView {

    public static List<AnalysisDataViewBase> PlugIns = new List<AnalysisDataViewBase>();

    /// <summary>
    /// Returns false for null or a duplicate ID. The default ID is "AnalysisDataView." + Name, so
    /// two subclasses that keep the same Name collide and the second one is rejected.
    /// </summary>
    public static bool Register(AnalysisDataViewBase obj) {
      if (obj == null) return (false);
      if (AnalysisDataView.ByID(obj.ID) == null) {
        AnalysisDataView.PlugIns.Add(obj);
        return (true);
      } else
        return (false);
    }
    public static AnalysisDataViewBase ByName(string name) {
      if (PlugIns.Count > 0) {
        foreach (AnalysisDataViewBase obj in PlugIns) {
          if (obj.Name == name) return (obj);
        }
      }
      return (null);
    }
    public static AnalysisDataViewBase ByID(string id) {
      if (PlugIns.Count > 0) {
        foreach (AnalysisDataViewBase obj in PlugIns) {
          if (obj.ID == id) return (obj);
        }
      }
      return (null);
    }

  }

  public class AnalysisDataViewBase {

    public IApplication Application {
      get {
        return (Global.application);
      }
    }

    private Document.Document destinationDocument;
    private Document.Document colorDocument;
    private Document.Document parentDocument;

    public Document.Document DestinationDocument {
      get {
        return (destinationDocument);
      }
      set {
        destinationDocument = value;
      }
    }

    public Document.Document ColorDocument {
      get {
        return (colorDocument);
      }
      set {
        colorDocument = value;
      }
    }

    public Document.Document ParentDocument {
      get {
        return (parentDocument);
      }
      set {
        parentDocument = value;
      }
    }

    public virtual string Name {
      get {
        return ("View");
      }
    }

    public virtual string ID {
      get {
        // With the default Name this gives "AnalysisDataView.View".
        return ("AnalysisDataView." + Name);
      }
    }

    public virtual AnalysisDataViewUIBase SettingsControl {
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

    public virtual bool AutoUpdate {
      get {
        return (true);
      }
    }

    public virtual void SaveSettings() {

    }

    /// <summary>
    /// Stores the parent document; xPosRef is not used here.
    /// </summary>
    public virtual bool Init(Document.Document parentDocument, int xPosRef) {
      this.parentDocument = parentDocument;
      return(true);
    }

    public virtual bool Exit(Document.Document sourceDocument, Document.Document resultDocument) {
      parentDocument = parentDocument;  // To avoid warning
      return (false);
    }

    /// <summary>
    /// Reads the source frame at xPos, yPos and ignores the destination coordinates. NaN is
    /// returned for a null frame and is passed to the frame as the default value.
    /// </summary>
    public virtual double GetValue(Document.Frame frame, int xPos, int yPos, int xDest, int yDest) {
      if (frame == null) return (Double.NaN);
      return (frame.GetValueAt(xPos, yPos, double.NaN));
    }
  }

  public class AnalysisDataViewUIBase : UserControl {

    public IApplication Application {
      get {
        return (Global.application);
      }
    }

    public virtual bool Init(AnalysisDataViewBase analysisDataViewBase) {
      return (true);
    }

    public virtual void SaveSettings() {

    }

  }

}
