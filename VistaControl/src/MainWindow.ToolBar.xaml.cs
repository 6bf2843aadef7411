/*
 * Builds the ribbon's hardware tool buttons and the plug-in entry points for adding controls and
 * buttons to ribbon tabs or removing groups from them. Each device factory returns either a
 * configured button or null when the device should get no button. A click on a device button opens
 * a window that hosts that device's control. Power-board device windows are found again through
 * their Tag, while the other device windows are kept in OpenWindows and taken out of it by
 * Window_Closing. Power-board motor and laser-safety buttons also start a drag of the device's
 * complete ID, using the _mouseStartPoint and _processDragDrop fields that all these buttons
 * share.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QLicenseClient;
using PeldaRa;
using PeldaRa.Controls;
using PeldaRa.Hardware;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Resources;
using PeldaRa.Windows;
using VistaControl;
using VistaControl.License;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using DialogResult = System.Windows.Forms.DialogResult;
using FileDialog = System.Windows.Forms.FileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace PeldaRa
{
    public partial class MainWindow : RibbonWindow
    {
        #region Context Menu

        /// <summary>
        /// Builds a button for a power-board Motor, DeviceLaserSafety or Shutter. It returns null
        /// for a motor with no name, a motor type outside the six mapped ones, an image that
        /// resolves to null, or a shutter whose ShowInTools setting is off.
        /// </summary>
        private ActiproSoftware.Windows.Controls.Ribbon.Controls.Button CreateToolsPowerBoardMotorButton(object pbObject, string number)
        {

            ActiproSoftware.Windows.Controls.Ribbon.Controls.Button newButton = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button();

            //create Motor Button
            if (pbObject is BRARARIO.Hardware.PowerBoard.Devices.Motor)
            {
                BRARARIO.Hardware.PowerBoard.Devices.Motor motor = (BRARARIO.Hardware.PowerBoard.Devices.Motor)pbObject;
                // The name check runs before the type lookup, so an unnamed motor is dropped
                // whatever its type.
                if (String.IsNullOrEmpty(motor.Name)) //skip if motor has no name
                    return null;

                newButton.Label = motor.Name;

                // Each supported motor type selects its own icon, and any other type returns null
                // straight away, so only these six types ever appear in Tools.
                switch (motor.Parameters.GetMotorType())
                {
                    case MotorType.ND_Filterwheel:
                        newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.FilterWheel.Source;
                        break;

                    case MotorType.Linearstage:
                        newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.LinearStage.Source;
                        break;

                    case MotorType.Rotarystage:
                        newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.RotaryStage.Source;
                        break;

                    case MotorType.Polarizer:
                        newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.Polarizer.Source;
                        break;

                    case MotorType.AlignX:
                        newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.MirrorAlignment.Source;
                        break;

                    case MotorType.ND_Linear1:
                        newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.ND_Linear.Source;
                        break;

                    default:
                        return null;
                }

                 // A mapped image resource that is still null also drops the button, so a button
                 // never shows without an icon.
                 if (newButton.ImageSourceLarge == null)
                         return null;

                // The Tag holds the device object itself, and the click handler compares open
                // window Tags against it by reference.
                newButton.Tag = motor;
            }
            //Create System Shutter Button
            else if (pbObject is BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety)
            {
                BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety ls = (BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety)pbObject;

                // The laser-safety device always gets the fixed label "System Shutter", and it has
                // no ShowInTools check.
                newButton.Label = "System Shutter";
                newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.LaserSafetyShutter.Source;
                newButton.Tag = ls;
            }
            //Create Shutter Button
            else if (pbObject is BRARARIO.Hardware.PowerBoard.Devices.Shutter)
            {
                BRARARIO.Hardware.PowerBoard.Devices.Shutter shutter = (BRARARIO.Hardware.PowerBoard.Devices.Shutter)pbObject;
                // Only shutters configured with ShowInTools get a button.
                if (!shutter.Settings.ShowInTools)
                    return null;

                newButton.Label = shutter.Name;
                newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.Shutter.Source;
                newButton.Tag = shutter;
            }

                // Before opening anything, the handler scans every application window and returns
                // if one already has this device as its Tag. Because the new window's Tag is set
                // to the same object, each device can have only one of these windows open at a
                // time.
                newButton.Click += (obj, args) =>
                {
                    var button = obj as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
                    if (button == null) return;

                    foreach (var w in App.Current.Windows)
                    {
                        Window win = w as Window;
                        if (win != null)
                            if (win.Tag == button.Tag)
                                return;
                    }
                    WindowPowerBoardMotor pbMotorWindow = new WindowPowerBoardMotor();
                    pbMotorWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    pbMotorWindow.ShowInTaskbar = true;
                    // The window is owned by the main window and kept topmost. It is not added to
                    // OpenWindows, so CloseAllOpenWindows does not close it.
                    pbMotorWindow.Owner = this;
                    pbMotorWindow.Topmost = true;
                    pbMotorWindow.Tag = pbObject;
                    // Init receives the device from the button's Tag. When Init returns false, the
                    // window is never shown.
                    bool success = pbMotorWindow.Init(button.Tag); //Connect it with instance. also init all header and hardware info
                    if (success)
                        pbMotorWindow.Show();
                };

                // Stores the press position relative to the button, which the move handler uses as
                // the reference for the drag threshold, and clears _processDragDrop.
                newButton.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    _mouseStartPoint = e.GetPosition((ActiproSoftware.Windows.Controls.Ribbon.Controls.Button)sender);

                    _processDragDrop = false;
                };

                newButton.PreviewMouseMove += (sender, e) =>
                {
                    var button = sender as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
                    if (button != null)
                    {
                        // Only motors and the laser-safety device can be dragged, so a shutter
                        // button never starts a drag.
                        if (button.Tag is BRARARIO.Hardware.PowerBoard.Devices.Motor || button.Tag is BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety)
                        {
                            if (e.LeftButton == MouseButtonState.Pressed)
                            {
                                if(!_processDragDrop)
                                {
                                    Point mousePoint = e.GetPosition(button);

                                    // The drag starts only after the mouse moves past the system
                                    // drag distance on either axis. For example, if the horizontal
                                    // limit were 4 pixels and X went from 10 to 15, the difference
                                    // of 5 exceeds 4 and the drag begins.
                                    if (Math.Abs(mousePoint.X - _mouseStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(mousePoint.Y - _mouseStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                                    {
                                        string label = "";
                                        if (button.Tag is BRARARIO.Hardware.PowerBoard.Devices.Motor)
                                            label = ((BRARARIO.Hardware.PowerBoard.Devices.Motor)button.Tag).GetCompleteID();
                                        else if (button.Tag is BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety)
                                            label = ((BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety)button.Tag).GetCompleteID();

                                        // The drag data is the device's complete ID as a string,
                                        // with this window as the source and Copy as the only
                                        // allowed effect. DoDragDrop does not return until the
                                        // drop operation ends.
                                        DragDropEffects effect = DragDrop.DoDragDrop(this, label, DragDropEffects.Copy);
                                    }
                            }
                            }
                    }
                }
                };

            return newButton;
        }
        #endregion

        #region Motor Context Menu

        /// <summary>
        /// Builds a button for an Arduino motor and returns null when the motor has no name or its
        /// type leaves the button without an image.
        /// </summary>
        private ActiproSoftware.Windows.Controls.Ribbon.Controls.Button CreateToolsMotorButton(PeldaRa.Hardware.ArduinoHardware.Motor motor, string number)
        {
            if (String.IsNullOrEmpty(motor.Name)) //skip if motor has no name
                return null;

            ActiproSoftware.Windows.Controls.Ribbon.Controls.Button newButton = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button();

            //create Button
            newButton.Label = motor.Name;

            // FilterWheel, FilterWheel2 and FilterWheel3 share one icon. Types that reach the
            // default case get no image, so the check after the switch returns null for them.
            switch (motor.Type)
            {
                case eMotorType.FilterWheel:
                case eMotorType.FilterWheel2:
                case eMotorType.FilterWheel3:
                    newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.FilterWheel.Source; 
                    break;
                    
                case eMotorType.LinearStage:
                    newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.LinearStage.Source; 
                    break;
                
                case eMotorType.LinearStageLong:
                    newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.LinearStageLong.Source;
                    break;

                case eMotorType.RotaryStage:
                    newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.RotaryStage.Source; 
                    break;

                case eMotorType.Polarizer:
                    newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.Polarizer.Source; 
                    break;

                case eMotorType.Shutter:
                    newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.Shutter.Source; 
                    break;

                case eMotorType.UDP:
                case eMotorType.OlympusWheel:
                    newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.WhiteLight.Source;
                    // UDP and OlympusWheel motors both show as "Whitelight", whatever
                    // their own name.
                    newButton.Label = "Whitelight";
                    break;
                
                 default:
                    break;
            }

            if (newButton.ImageSourceLarge == null)
                     return null;

            // The Tag is a string ID made of the parent's serial number, a semicolon, and either
            // "Shutter" or the number argument, so serial "A1" with number "2" gives "A1;2". The
            // click handler resolves the motor again from this ID instead of holding on to the
            // object.
            if(motor.Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.Shutter)
                newButton.Tag = motor.parent.Serialnumber + ";Shutter";
            else
                newButton.Tag = motor.parent.Serialnumber + ";" + number;

            newButton.Click += (obj, args) =>
            {
                var button = obj as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
                if (button == null) return;

                //find the right motor
                var motor_ = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID((string)button.Tag);

                // The Settings control connects to the motor in Init, and the window is built only
                // when Init succeeds.
                PeldaRa.Hardware.ArduinoHardware.Motors.Settings motorControl = new PeldaRa.Hardware.ArduinoHardware.Motors.Settings();
                bool success = motorControl.Init(motor_); //Connect it with instance. also init all header and hardware info

                if (success) //show only if the connection /init is successful
                {
                    // The motor window is a non-topmost tool window sized to its content. It is
                    // registered in OpenWindows, and its Closing event calls Window_Closing, which
                    // removes it again.
                    Window gotoWin = new Window();
                    gotoWin.WindowStyle = System.Windows.WindowStyle.ToolWindow;
                    gotoWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    gotoWin.ShowInTaskbar = true;
                    gotoWin.Owner = this;
                    gotoWin.Title = motor_.Name;
                    gotoWin.SizeToContent = SizeToContent.WidthAndHeight;
                    gotoWin.Content = motorControl;
                    gotoWin.Topmost = false;
                    gotoWin.Closing += Window_Closing;
                    OpenWindows.Add(gotoWin);
                    gotoWin.Show();
                }
                else
                {
                    // When Init fails, Exit is called on the control, and no window is created.
                    motorControl.Exit();
                }
            };

            return newButton;
        }
        #endregion

        #region Solratec Filterwheel Context Menu

        /// <summary>
        /// Builds the button for the filter wheel on an Solratec spectrometer. The Tag is the
        /// spectrometer's COM port, and the spectrometer is looked up by that port on each click.
        /// </summary>
        private ActiproSoftware.Windows.Controls.Ribbon.Controls.Button CreateToolsSolratecFilterwheelButton(Spectrometer spec)
        {
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Button newButton = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button();

            newButton.Label = "at Spectrometer: " + spec.ComPortSpec + "/" + spec.Serialnumber;
            newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.FilterWheel.Source;
            newButton.Tag = spec.ComPortSpec;

            newButton.Click += (obj, args) =>
            {
                var button = obj as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
                if (button == null) return;

                //find the right spectrometer

                var spec_ = (Hardware.GetSpectrometerByComPort((string)button.Tag));

                // The spectrometer is looked up by COM port on every click, and there is no check
                // for an open window, so each click opens a new filter-wheel window.
                FilterWheelControl fwControl = new FilterWheelControl(spec_);

                Window fwWin = new Window();
                fwWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                fwWin.Owner = this;
                // The window title comes from the spectrometer's filter wheel name. The window is
                // topmost and is tracked in OpenWindows until it closes.
                fwWin.Title = spec_.FilterWheel.Name;
                fwWin.SizeToContent = SizeToContent.WidthAndHeight;
                fwWin.Content = fwControl;
                fwWin.Topmost = true;
                fwWin.Closing += Window_Closing;
                OpenWindows.Add(fwWin);
                fwWin.Show();

            };
            return newButton;
        }
        #endregion

        #region Solratec Shutter Context Menu

        /// <summary>
        /// Builds the shutter button for a spectrometer, keyed by its COM port in the same way as
        /// the filter-wheel button.
        /// </summary>
        private ActiproSoftware.Windows.Controls.Ribbon.Controls.Button CreateToolsSolratecShutterButton(Spectrometer spec)
        {
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Button newButton = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button();

            // When the shutter has no name, the label falls back to the COM port and serial
            // number, for example "at Spectrometer: COM3/123".
            if(String.IsNullOrEmpty(spec.Shutter.Name))
                newButton.Label = "at Spectrometer: " + spec.ComPortSpec + "/" + spec.Serialnumber;
            else
                newButton.Label = spec.Shutter.Name;

            newButton.ImageSourceLarge = PeldaRa.Resources.Images.Motors.Shutter.Source;
            newButton.Tag = spec.ComPortSpec;

            newButton.Click += (obj, args) =>
            {
                var button = obj as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
                if (button == null) return;

                //find the right spectrometer

                var spec_ = (Hardware.GetSpectrometerByComPort((string)button.Tag));

                // The click resolves the spectrometer again from the COM-port Tag and wraps a
                // ShutterControl for it in a topmost window that is tracked in OpenWindows.
                ShutterControl shutterControl = new ShutterControl(spec_);

                Window fwWin = new Window();
                fwWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                fwWin.Owner = this;
                // The title always uses the shutter name, even when that name is empty and the
                // button label fell back to the port and serial.
                fwWin.Title = spec_.Shutter.Name; ;
                fwWin.SizeToContent = SizeToContent.WidthAndHeight;
                fwWin.Content = shutterControl;
                fwWin.Topmost = true;
                fwWin.Closing += Window_Closing;
                OpenWindows.Add(fwWin);
                fwWin.Show();
            };
            return newButton;
        }
        #endregion



        #region Tab
        /// <summary>
        /// Adds a plug-in control to the named panel of a group on the given tab. It returns true
        /// even when the tab or group is not found, and returns false only when an exception is
        /// thrown.
        /// </summary>
        public bool AddControlToApplicationToolBar(UIElement CustomControl, PlugInTab Tab, string GroupName, string PanelName)
        {
            try
            {
                Tab tab = GetRibbonTab(Tab);
                if (tab != null)
                {
                    Group grp = GetRibbonGroup(tab, GroupName, -1);
                    if (grp != null)
                    {
                        ActiproSoftware.Windows.Controls.Ribbon.Controls.StackPanel PrimaryPanel = GetButtonPanel(grp, PanelName);
                        PrimaryPanel.Children.Add(CustomControl);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Removes the named group from the given tab. A missing tab or group does nothing, and any
        /// exception is swallowed.
        /// </summary>
        public void RemoveGroupFromApplicationToolBar(PlugInTab Tab, string GroupName)
        {
            try
            {
                Tab tab = GetRibbonTab(Tab);
                if (tab != null)
                {
                    Group grp = GetRibbonGroup(tab, GroupName, -1);
                    if (grp != null)
                    {
                        tab.Items.Remove(grp);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Adds a plug-in button with a label, an optional image and a click action. It returns
        /// false for an empty label, a null action or any exception, and true otherwise, including
        /// when the tab or group is not found.
        /// </summary>
        public bool AddButtonToApplicationToolBar(string Label, string ImageFilename, PlugInTab Tab, string GroupName, string PanelName, Action ClickMethod)
        {
            try
            {
                //** Test input
                if (string.IsNullOrEmpty(Label))
                    return false;
                if (ClickMethod == null)
                    return false;

                //** Get Ribbon Tab
                Tab tab = GetRibbonTab(Tab);
                if (tab != null)
                {
                    //** Get Ribbon Group
                    Group grp = GetRibbonGroup(tab, GroupName, -1);
                    if (grp != null)
                    {
                        //** Get Ribbon Button Panel
                        ActiproSoftware.Windows.Controls.Ribbon.Controls.StackPanel PrimaryPanel = GetButtonPanel(grp, PanelName);

                        //** Create Button
                        ActiproSoftware.Windows.Controls.Ribbon.Controls.Button Button = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button();
                        Button.Label = Label;
                        // The "ApplicationPath:" marker is replaced with the application base
                        // directory, so "ApplicationPath:icons\a.png" becomes that directory
                        // followed by "icons\a.png". A null ImageFilename throws here and makes
                        // the method return false.
                        string filepath = ImageFilename.Replace("ApplicationPath:", AppDomain.CurrentDomain.BaseDirectory);
                        // When the file does not exist, the button is still added, just without an
                        // image.
                        if (System.IO.File.Exists(filepath))
                        {
                            var bmp = new BitmapImage();
                            bmp.BeginInit();
                            bmp.UriSource = new Uri(filepath);
                            bmp.EndInit();
                            Button.ImageSourceLarge = bmp;
                        }
                        PrimaryPanel.Children.Add(Button);
                        // The click handler calls the plug-in's action directly, so any exception
                        // from it is not caught here.
                        Button.Click += (s, e) =>
                        {
                            ClickMethod();
                        };
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion
        #region Misc Functions
        /// <summary>
        /// Closes every window tracked in OpenWindows. Each window's Closing handler is detached
        /// first, so Window_Closing cannot remove entries while this loop enumerates the
        /// collection, which means the closed windows stay in OpenWindows afterwards.
        /// </summary>
        private void CloseAllOpenWindows()
        {
            foreach (Window window in this.OpenWindows)
            {
                // Exceptions are caught per window, so one window that fails to close does not
                // stop the others from closing.
                try
                {
                    //unconnect from this
                    window.Closing -= Window_Closing;
                    window.Close();
                }
                catch (Exception exc)
                {
                }
            }
        }

        /// <summary>
        /// Runs on the Closing event of each tracked window and removes that window from
        /// OpenWindows. The sender is cast to Window without a check, so it must be a Window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var win = (Window)sender;
            OpenWindows.Remove(win);
        }
        #endregion
    }
}
