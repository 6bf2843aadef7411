/*
 * Manages named collections of power board motors and laser safety devices, shown together in one
 * always-on-top window. A collection is stored as JSON in a ".collection" file under the board
 * settings path and holds the window position and the complete ID of each member. Choosing a name
 * in the selection list clears the panel, loads that file and adds each ID again. Drag and drop
 * adds single members by ID string. Save asks for a name and writes the current members and
 * position, remove deletes the file of the current name, and after either the list of names is
 * rebuilt from the files on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using Newtonsoft.Json;

using ActiproSoftware.Shared.Imaging;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library;

using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;

using System.ServiceModel;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Themes;

using PeldaRa.Controls.PowerBoard;
using PeldaRa.Controls.General.Windows;

namespace PeldaRa.Windows {
    /// <summary>
    /// Plain data serialized with Json.NET, which writes and reads the public fields by name.
    /// </summary>
    public class PowerBoardCollectionSettings {
        public Point WindowLocation = new Point(0,0);
        public List<string> MotorIDs = new List<string>();  //Unique IDs for motor correspond to Motor.GetCompleteID()

        //serialize settings object to json file
        public static void SaveToFile(PowerBoardCollectionSettings settings, string filename) {
            // The object is serialized to an in-memory string first, so the file is written in one
            // call only after serializing succeeds. Any failure, whether in serializing or in
            // writing, is silently dropped.
            try {
                TextWriter textWriter = new StringWriter();
                JsonSerializer serializer = new JsonSerializer();
                JsonWriter jsonWriter = new JsonTextWriter(textWriter);

                serializer.Serialize(jsonWriter, settings);
                jsonWriter.Close();
                File.WriteAllText(filename, textWriter.ToString());
            } 
            catch (Exception) {             
            }
        }

        //deserialize settings object from json file
        public static PowerBoardCollectionSettings LoadFromFile(string filename) {
            try {
                // Any failure, such as a missing file or malformed content, returns null;
                // ctrlSelection_SelectionChanged then leaves the panel empty.
                string xml = File.ReadAllText(filename);
                TextReader textReader = new StringReader(xml);
                JsonSerializer serializer = new JsonSerializer();
                JsonReader jsonReader = new JsonTextReader(textReader);
                return (PowerBoardCollectionSettings)serializer.Deserialize(jsonReader, typeof(PowerBoardCollectionSettings));
            } 
            catch (Exception) {                
                return null;
            }
        }
    }

    /// <summary>
    /// Interaction logic for WindowPowerBoardMotorCollection.xaml
    /// </summary>
    public partial class WindowPowerBoardMotorCollection : System.Windows.Window {
        public WindowPowerBoardMotorCollection() {
            InitializeComponent();

            // Takes the shared window style from the application resources and applies it when it
            // is a Style.
            Style style = Application.Current.FindResource(SharedResourceKeys.WindowStyleKey) as Style;
            if (style != null) {
                this.Style = style;
            }

            //Drag and drop support
            this.AllowDrop = true;
            this.DragEnter += new DragEventHandler(Window_DragEnter);
            this.Drop += new DragEventHandler(Window_Drop);

            Topmost = true; //always on top

            this.Loaded += new RoutedEventHandler(WindowPowerBoardMotorCollection_Loaded);

        }

        /// <summary>
        /// This property hides the inherited element Name. It holds the collection name used to
        /// build the file path in save and remove, and setting it mirrors the name into the title.
        /// </summary>
        string name = "Motor-Collections";
        public string Name {
            get { return name; }
            set { 
                name = value; 
                this.Title = name;
            }
        }

        public void Init() {
            ctrlSelection.Items.Clear();
            // Lists each ".collection" file by its name without extension. The selected name later
            // has the extension appended to Board.SettingsPath to rebuild the path, so that path
            // must end with a separator.
            string path = Board.SettingsPath;

            string[] dir = Directory.GetFiles(path, "*.collection");
            foreach (var filename in dir) {
                                
                var index = Library.Tools.File.GetFilenameWithoutExtension(filename, false);
                ctrlSelection.Items.Add(index);
            }
        }

        /// <summary>
        /// Disable other motors in this motor list
        /// </summary>
        public void SetState(object sender, bool state) {
            // Every panel except the sender gets the given state, e.g. SetState(panelA, false)
            // disables all panels but panelA.
            foreach (PowerBoardMotor child in stackMain.Children) {
                if (child != sender) {
                    child.IsEnabled = state;
                }
            }
        }

        /// <summary>
        /// Add motor to current collection.
        /// </summary>
        public void AddMotor(string id) {
            Motor motor = Global.application.Hardware.PowerBoards.GetMotorByCompleteID(id);
            // The ID is looked up both as a motor and as a device. For the device lookup every
            // "dev" and ";lasersafety" is removed first, e.g. "dev7;lasersafety" becomes "7".
            DeviceBase laserSafety = Global.application.Hardware.PowerBoards.GetDeviceByID(id.Replace("dev","").Replace(";lasersafety","")); //device needs ID without prefix
            
            //add new or filter double adds
            foreach (PowerBoardMotor child in stackMain.Children) {
                // An ID whose motor or device is already shown is ignored, so repeated IDs in a
                // file, or the same item dropped twice, add only one panel.
                if ((motor != null) && (child._motor == motor)) return;
                if ((laserSafety !=null) && (child._laserSafety == laserSafety)) return;
            }

            PowerBoardMotor newMotor = new PowerBoardMotor() {
                parentWindow = this
            };

            // A motor match is used ahead of a device match. The panel is added only when its Init
            // returns true; otherwise it is discarded.
            if (motor != null) {
                if (newMotor.Init(motor)) {
                    stackMain.Children.Add(newMotor);
                }
            } else if (laserSafety != null) {
                if (newMotor.Init(laserSafety)) {
                    stackMain.Children.Add(newMotor);
                }
            }


        }

        private void WindowPowerBoardMotorCollection_Loaded(object sender, RoutedEventArgs e) {
            Init();
        }

        #region Drag/Drop windows elements

        private void Window_DragEnter(object sender, DragEventArgs e) {
            //The sender is the main window where the element is dragged to.
            var obj = e.Data.GetData(typeof(string));
            // DragEnter refuses only strings whose motor is already shown. Other data keeps the
            // default effect, and Window_Drop decides what is actually added.
            if (obj is string) {
                Motor motor = Global.application.Hardware.PowerBoards.GetMotorByCompleteID((string)obj);
                
                //filter double adds                
                foreach (PowerBoardMotor child in stackMain.Children) {
                    if (child._motor == motor) {
                        e.Effects = DragDropEffects.None; //do not add motor
                        e.Handled = true;
                    }
                }                
            }
        }

        private void Window_Drop(object sender, DragEventArgs e) {
            //The sender is the main window where the element is dragged to.
            var obj = e.Data.GetData(typeof(string));
            if (obj is string) {
                AddMotor((string)obj);
            }
            // Handled is set even for data that is not a string, so the drop is not passed on.
            e.Handled = true;
        }

        #endregion

        private void ctrlSelection_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The stored window position is applied only when the panel was empty before this
            // selection, so switching collections in an open window leaves the window where it is.
            bool windowNotSetYet = stackMain.Children.Count == 0;
            stackMain.Children.Clear();

            // With no single added item, e.g. when the selection is only cleared, the panel just
            // stays empty.
            if (e.AddedItems.Count == 1) {
                Name = e.AddedItems[0].ToString();
                string filename = Board.SettingsPath + Name + ".collection";

                var settings = PowerBoardCollectionSettings.LoadFromFile(filename);
                // A missing or unreadable file leaves the panel empty and the window where it is.
                if (settings == null) return;
                if (windowNotSetYet) {
                    Left = settings.WindowLocation.X;
                    Top = settings.WindowLocation.Y;
                }

                foreach (string id in settings.MotorIDs) {
                    AddMotor(id);                
                }
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e) {
            try {
                // Deletes the file of the current Name, which comes from the last selection or
                // save rather than from the highlighted item; any failure is ignored.
                string filename = Board.SettingsPath + Name + ".collection";
                File.Delete(filename);
                Init();
            }
            catch (Exception) {                
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e) {
            List<string> ids = new List<string>();
            // Each panel is stored by its motor's ID, or by its device's ID when it has no motor;
            // a panel with neither is skipped.
            foreach (PowerBoardMotor child in stackMain.Children) {
                if (child._motor != null) ids.Add(child._motor.GetCompleteID());
                else if (child._laserSafety != null) ids.Add(child._laserSafety.GetCompleteID());
            }

            // The window position is captured before the name dialog opens.
            var settings = new PowerBoardCollectionSettings() {
                WindowLocation = new Point(Left,Top),
                MotorIDs = ids,
            };

            //Get name of collection
            InputWindowString window = new InputWindowString();
            window.Text = "Input Collection Name";

            // Nothing is written if the dialog is cancelled, and an existing file of the same name
            // is overwritten.
            if (window.ShowDialog() == true) {
                Name = window.Value;

                string filename = Board.SettingsPath + Name + ".collection";
                PowerBoardCollectionSettings.SaveToFile(settings, filename);

                Init();
            }
        }        
    }
}
