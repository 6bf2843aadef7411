/*
 * Stores the cosmic-ray removal flags for each setup and connects them to the settings control
 * and, through it, to the detector. Init loads a JSON file named after the current setup; if that
 * works, it has the control copy the flags into the UI and the detector. The control calls
 * SaveSettings whenever the user changes a flag. SettingsString carries the same Settings object
 * as XML for the plug-in host, separate from the JSON file. Setup must be set first, or loading
 * and saving return without touching the disk.
 */
using System.Windows.Controls;
using System.Windows;
using PeldaRa.Library.Tools;
using PeldaRa.Library.PlugInSystem;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PeldaRa.Controls.General;
using PeldaRa.Document;
using Frame = PeldaRa.Document.Frame;
using PeldaRa.Controls.Document;

namespace PeldaRa
{
    namespace OnlineCorrection
    {
        namespace CosmicRayRemoval
        {
            /// <summary>
            /// Cosmic-ray removal is carried out by the detector itself; this class only stores and
            /// applies the flags.
            /// </summary>
            public class Class : OnlineCorrectionBase
            {
                /// <summary>
                /// Created with the plug-in and reused. The constructor and SettingsControl point
                /// its parent back here, so its handlers can reach settings and SaveSettings.
                /// </summary>
                private ClassControl control = new ClassControl();
                /// <summary>
                /// Threshold is stored in the file but not read anywhere here.
                /// </summary>
                internal Settings settings = new Settings();
                private object lockObject = new object();

                public Class()
                {
                    if (control != null)
                        control.parent = this;
                }

                public override string Name
                {
                    get
                    {
                        return "Cosmic-Ray Removal";
                    }
                }

                public override UserControl SettingsControl
                {
                    get
                    {
                        // Re-set parent
                        if (control != null)
                            control.parent = this;

                        return control;
                    }
                }

                public override string SettingsString
                {
                    get
                    {
                        // The host's settings string uses XML, while the per-setup file uses JSON;
                        // both carry the same public fields.
                        return XmlSerializationHelper.SerializeToString(settings);
                    }
                    set
                    {
                        if (value != null)
                        {
                            if (value != null)
                            {

                                // A null string keeps the current settings. Otherwise a new object
                                // replaces the old one, so any reference to the previous instance
                                // goes stale.
                                settings = XmlSerializationHelper.DeserializeFromString<Settings>(value);

                            }
                        }
                    }
                }

                /// <summary>
                /// Always returns true; the control and the detector are updated only when the
                /// settings file loads.
                /// </summary>
                public override bool Init()
                {
                    if (LoadSettings())
                    {
                        // control.Init writes the loaded flags into the checkbox, the combo box
                        // and the detector, but returns early while no setup is selected.
                        control.Init();
                    }
                    return true;
                }


                /// <summary>
                /// Writes per setup name, overwriting any previous file.
                /// </summary>
                public override void SaveSettings()
                {
                    if (Setup == null)
                        return;
                    // The setup name is appended with no separator added. For a setup named Raman1
                    // the path ends in Data\OnlineCorrection_CosmicRayRemoval_Raman1.settings.
                    string filename = Library.Global.StartupPath + @"Data\OnlineCorrection_CosmicRayRemoval_" + Setup.Name + ".settings";
                    TextWriter writer = new StreamWriter(filename);
                    JsonSerializer serializer = new JsonSerializer();
                    JsonWriter jsonWriter = new JsonTextWriter(writer);

                    serializer.Serialize(jsonWriter, settings);
                    // Closing the JSON writer also closes the StreamWriter under it, flushing the
                    // text to the file.
                    jsonWriter.Close();

                    return;
                }

                /// <summary>
                /// Returns false and keeps current settings on a missing or invalid file.
                /// </summary>
                public bool LoadSettings()
                {
                    if (Setup == null)
                        return false;

                    try
                    {
                        string filename = Library.Global.StartupPath + @"Data\OnlineCorrection_CosmicRayRemoval_" + Setup.Name + ".settings";
                        TextReader reader = new StreamReader(filename);
                        JsonSerializer serializer = new JsonSerializer();
                        JsonReader jsonReader = new JsonTextReader(reader);


                        // Fields missing from the file keep their Settings defaults, because the
                        // serializer fills a freshly constructed object.
                        settings = (Settings)serializer.Deserialize(jsonReader, typeof(Settings));

                        jsonReader.Close();
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Frames are left untouched; removal happens in the detector via
                /// UseCosmicRayRemoval.
                /// </summary>
                public override bool DoCorrection(ref Frame frame)
                {
                    return true;
                }
            }



            public class Settings
            {
                public bool IsEnabled = false;
                /// <summary>
                /// Matches the control's mode combo box: false is index 0, and any other index
                /// means true.
                /// </summary>
                public bool AfterAccumulations = false;
                public double Threshold = 0;
            }
        }
    }
}
