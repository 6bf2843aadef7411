/*
 * Implements the main window's side of the application interfaces used by plug-ins: black windows
 * over every screen, user-level checks, licence and key checks, the busy window, and opening,
 * saving and creating documents. A licence check first reads the signed license.lic beside the
 * executing assembly, verified against a certificate embedded in it. It then falls back to the
 * Hasp key, and finally, depending on the connected detectors, to demo mode. Opening a file runs
 * the import plug-in for its extension on a worker task while the UI thread keeps pumping its
 * dispatcher; the result reaches the navigator through the dispatcher. Open and save dialogs build
 * their filters from the registered import and export plug-ins, and saving picks the export
 * plug-in from the chosen name's extension.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.Framework;
using ActiproSoftware.Windows.DocumentManagement;
using Aladdin.HASP;
using QLicense;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using PeldaRa.Document;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using VistaControl.License;
using Forms = System.Windows.Forms;
using FileInfo = System.IO.FileInfo;


namespace PeldaRa
{
  /// <summary>
  /// Interaktionslogik für MainWindow.xaml
  /// </summary>
  public partial class MainWindow : ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow, IApplicationAcquisition, IApplicationUserInterface, IApplicationSettings, IApplicationPostProcessing
  {
    #region IApplicationUserInterface

    /// <summary>
    /// Black windows from an earlier call are closed first, so calling again does not stack a
    /// second set over the screens.
    /// </summary>
    public void SetScreensBlack()
    {
      CloseScreensBlack();
      if (Forms.Screen.AllScreens.Length > 0)
      {
        for (int i = 0; i < Forms.Screen.AllScreens.Length; i++)
        {
          Forms.Screen screen = Forms.Screen.AllScreens[i];
          int x = screen.Bounds.Location.X;
          int y = screen.Bounds.Location.Y;
          int w = screen.Bounds.Width;
          int h = screen.Bounds.Height;
          Windows.WindowBlack wnd = new Windows.WindowBlack();
          wnd.Left = x;
          wnd.Top = y;
          wnd.Width = w;
          wnd.Height = h;
          // Manual placement makes the window use the Left and Top set above, one window per
          // screen at that screen's bounds.
          wnd.WindowStartupLocation = WindowStartupLocation.Manual;
          wnd.Show();
          // Closing any single black window closes all of them, through Wnd_OnClose.
          wnd.OnClose += Wnd_OnClose;
          windowsBlack.Add(wnd);
        }
      }
    }

    private void Wnd_OnClose(object sender, RoutedEventArgs e)
    {
      CloseScreensBlack();
    }

    private void CloseScreensBlack()
    {
      foreach (Windows.WindowBlack wnd in windowsBlack)
        wnd.Close();
    }

    #region User-Management

    /// <summary>
    /// A NoPassword.txt file in the startup folder turns every check into true. Otherwise a level
    /// that is too low returns false at once when showWindow is false, or opens the security window
    /// and compares again afterwards. Example: userLevel None and minLevel Admin show the window,
    /// and the result is true only if the login there raised userLevel to Admin or above.
    /// </summary>
    public bool CheckUserLevel(UserLevels minLevel, bool showWindow = true)
    {
      if (File.Exists(Global.StartupPath + "\\NoPassword.txt"))
        return true;

      if (userLevel >= minLevel)
        return true;
      else
      {
        if (!showWindow)
          return false;
        ShowWindowSecurity();

        if (userLevel < minLevel)
          return false;
        return true;
      }
    }

    public UserLevels UserLevel
    {
      get
      {
        // Only a missing login is lifted to Admin by NoPassword.txt; a logged-in level is reported
        // as it is.
        if (userLevel == UserLevels.None && File.Exists(Global.StartupPath + "\\NoPassword.txt"))
          return UserLevels.Admin;
        else
          return userLevel;
      }
    }

    #endregion User-Management

    #endregion IApplicationUserInterface

    #region IApplication

    /// <summary>
    /// Checked in this order: a Valid licence file with EnableVistaControl set gives true. Next, a
    /// login to the key's default feature gives true. Next, an empty detector list or any non-demo
    /// detector gives false. Otherwise demo mode is entered and the result is true. Any exception
    /// gives false. Nothing is cached, so every read repeats the file, key and detector checks.
    /// </summary>
    public bool IsKeyAvailable
    {
      get
      {
        byte[] rootCAData;
        string errorMessage = string.Empty;
        LicenseStatus licStatus = LicenseStatus.Error;
        var assembly = Assembly.GetExecutingAssembly();
        using (var ms = new MemoryStream())
        {
          var stream = assembly.GetManifestResourceStream("PeldaRa.LicenseVerify.cer");
          // no certificate is embedded: the licence file is then refused
          stream?.CopyTo(ms);
          rootCAData = ms.ToArray();
        }

        FileInfo f = new FileInfo(Assembly.GetExecutingAssembly().Location);
        // The licence file is looked for in the folder of the executing assembly, not in the
        // working directory.
        string licFileName = f.Directory?.ToString() + "\\license.lic";
        if (File.Exists(licFileName))
        {
          MyLicense licData = null;
          licData = (MyLicense)LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense), File.ReadAllText(licFileName), rootCAData, out licStatus, out errorMessage);
          // Any status other than Valid, or a licence without EnableVistaControl, falls through to
          // the key check instead of failing here.
          if (licStatus == LicenseStatus.Valid)
          {
            if (licData.EnableVistaControl)
            {
              return true;
            }
          }
        }

        try
        {
          string vc_vendor_code = "HASP_VENDOR_CODE_PLACEHOLDER";
          // The default feature is used, so this login succeeds for any key that accepts the
          // vendor code, whatever features it holds.
          Hasp hasp = new Hasp(HaspFeature.Default);
          HaspStatus status = hasp.Login(vc_vendor_code);
          if (status == HaspStatus.StatusOk)
          {
            return true;
          }

          // Reached only without a usable licence or key; Hardware is the property below, which
          // forwards to PeldaRa.Library.Global.Hardware.
          var detectors = Hardware.GetConnectedDetectors();
          if (detectors != null)
          {
            if (detectors.Count == 0)
              return false;
            foreach (var detector in detectors)
            {
              if (!detector.IsDemoCamera)
                return false;
            }
          }
          // The message appears once, because isDemoMode is set right after and stays true.
          if (!isDemoMode)
            MessageBox.Show("VistaControl runs in Demo-Mode");
          isDemoMode = true;
          return true;
        }
        catch
        {
          return false;
        }
      }
    }

    /// <summary>
    /// A false IsKeyAvailable ends the check at once; a true one may already mean demo mode.
    /// Feature numbers 1 to 6 map to the MyLicense flags in declaration order. Example: featureNum
    /// 3 with EnableFeatureCryostat set returns true. A number outside 1 to 6, or a flag that is
    /// false, falls through to the key.
    /// </summary>
    public bool IsFeatureAvailable(int featureNum)
    {
      if (!IsKeyAvailable)
        return false;
      byte[] rootCAData;
      string errorMessage = string.Empty;
      LicenseStatus licStatus = LicenseStatus.Error;
      var assembly = Assembly.GetExecutingAssembly();
      using (var ms = new MemoryStream())
      {
        var stream = assembly.GetManifestResourceStream("PeldaRa.LicenseVerify.cer");

        stream?.CopyTo(ms);
        rootCAData = ms.ToArray();
      }

      FileInfo f = new FileInfo(Assembly.GetExecutingAssembly().Location);
      string licFileName = f.Directory?.ToString() + "\\license.lic";

      if (File.Exists(licFileName))
      {
        MyLicense licData = null;
        licData = (MyLicense)LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense), File.ReadAllText(licFileName), rootCAData, out licStatus, out errorMessage);
        if (licStatus == LicenseStatus.Valid)
        {
          if (featureNum == 1 && licData.EnableVistaControl)
            return true;
          if (featureNum == 2 && licData.EnableFeatureStageControl)
            return true;
          if (featureNum == 3 && licData.EnableFeatureCryostat)
            return true;
          if (featureNum == 4 && licData.EnableFeaturePolarization)
            return true;
          if (featureNum == 5 && licData.EnableFeatureAFM)
            return true;
          if (featureNum == 6 && licData.EnableFeaturePvCamNet)
            return true;

        }
      }

      try
      {
        string vc_vendor_code = "HASP_VENDOR_CODE_PLACEHOLDER";
        Hasp hasp = new Hasp();
        HaspStatus managementStatus = hasp.Login(vc_vendor_code);
        int rcvSize = 0;
        // Reading the size of the key's read-only file decides the next step. If the size can be
        // read, the login to the single feature decides. If it cannot, a good management login
        // grants every feature number.
        HaspFile haspFile = hasp.GetFile(HaspFileId.ReadOnly); ;
        HaspStatus fileStatus = haspFile.FileSize(ref rcvSize);
        // The management session is logged out before a new Hasp object logs in to the single
        // feature.
        hasp.Logout();
        if (fileStatus == HaspStatus.StatusOk)
        {
          hasp = new Hasp(new HaspFeature(featureNum));
          HaspStatus status = hasp.Login(vc_vendor_code);
          if (hasp.IsValid()) { }
          return status == HaspStatus.StatusOk;
        }
        else if (managementStatus == HaspStatus.StatusOk)
          return true;
        else
        {
          // Unlike IsKeyAvailable, a null or empty detector list gives true here, as does a list
          // that holds only demo cameras.
          var detectors = Hardware.GetConnectedDetectors();
          if (detectors != null)
          {
            foreach (var detector in detectors)
            {
              if (!detector.IsDemoCamera)
                return false;
            }
          }
          return true;
        }
      }
      catch (Exception e)
      {
        return false;
      }
    }

    public bool IsFeatureAvailable(eKeyFeature featureNum)
    {
      // The enum is cast to its number, so eKeyFeature values act as the feature numbers of the
      // int overload.
      return IsFeatureAvailable((int)featureNum);
    }

    public bool IsKeyAvailableWithoutCameraCheck
    {
      get
      {
        // Returns the same result as IsKeyAvailable, including its detector fallback.
        return IsKeyAvailable;
      }
    }

    public bool IsDoubleMode
    {   
      get
      {
        return Global.Settings.General.IsDoubleMode;
      }
      set
      {
        // The flag is stored in the settings; true collapses the four ribbon tabs, and false
        // leaves their visibility as it is.
        Global.Settings.General.IsDoubleMode = value;
        if (value)
        {
          RibbonTabAcquisition.Visibility = Visibility.Collapsed;
          RibbonTabPostprocessing.Visibility = Visibility.Collapsed;
          RibbonTabAnalysis.Visibility = Visibility.Collapsed;
          RibbonTabTools.Visibility = Visibility.Collapsed;
        }
      }
    }

    public string GetResourceString(string tagName, string defaultString)
    {
      // Returns an empty string whatever tag and default are passed.
      return "";
    }

    public void DoEvents(bool checkOSVersion = false)
    {
      // checkOSVersion is not used; the dispatcher of the calling thread runs until its queue down
      // to Background priority is done.
      BackgroundThreadingSolution.DoEvents();
    }
    #endregion IApplication

    #region IApplicationAcquisition

    /// <summary>
    /// Hardware and SetupFile forward to PeldaRa.Library.Global, so this window and the library
    /// share one instance of each.
    /// </summary>
    public Hardware.Hardware Hardware
    {
      get
      {
        return PeldaRa.Library.Global.Hardware;
      }
      set
      {
        PeldaRa.Library.Global.Hardware = value;
      }
    }

    public SetupFile SetupFile
    {
      get
      {
        return PeldaRa.Library.Global.SetupFile;
      }
      set
      {
        PeldaRa.Library.Global.SetupFile = value;
      }
    }

    public string BusyText
    {
      get
      {
        return busyText;
      }
      set
      {
        busyText = value;
      }
    }

    /// <summary>
    /// The getter is true while a busy window exists. Setting true disables panelMain, counts the
    /// nesting and shows WindowBusy on its own STA thread with its own dispatcher, so it keeps
    /// redrawing while this thread is blocked. Setting false re-enables the panel and counts down.
    /// Example: true, true, false, false gives a counter of 1, 2, 1, 0, and the busy thread ends at
    /// the last false.
    /// </summary>
    public bool IsBusy
    {
      get
      {
        return (busyWindow != null);
      }

      set
      {
        if (value)
        {
          // Before the window's content exists, panelMain is null and the call does nothing, not
          // even count.
          if (panelMain == null)
            return;

          busyCounter++;

          panelMain.IsEnabled = false;

          if (busyThread == null || !busyThread.IsAlive)
          {
            // The main window's rectangle is read here on its own thread, because WPF objects
            // cannot be read from the busy thread.
            Rect wndRect = GetWindowRect(this);
            var left = wndRect.Left;
            var top = wndRect.Top;
            var width = wndRect.Width;
            var height = wndRect.Height;
            busyThread = new Thread(() =>
            {
              WindowBusy b = new WindowBusy();
              b.Text = busyText;
              busyWindow = b;

              // Centres the busy window on the main window's rectangle.
              b.Left = left + width / 2 - b.Width / 2;
              b.Top = top + height / 2 - b.Height / 2;
              b.Show();
              // Closing the busy window shuts its dispatcher down, which ends Dispatcher.Run and
              // with it the thread.
              b.Closed += (sender2, e2) => b.Dispatcher.InvokeShutdown();
              Dispatcher.Run();
            });
            // WPF windows need a single-threaded apartment, so the thread must be STA before
            // Start.
            busyThread.SetApartmentState(ApartmentState.STA);
            busyThread.Start();
          }
        }
        else
        {
          panelMain.IsEnabled = true;
          busyCounter--;
          if ((busyThread != null) && (busyCounter <= 0))
          {
            busyThread.Abort();
            busyWindow = null;
            busyCounter = 0;
            busyText = "";
          }
        }
      }
    }

    public bool IsDemoMode { get; set; }

    /// <summary>
    /// The size always comes from ActualWidth and ActualHeight. The position depends on the state:
    /// Left and Top when normal, the origin of the screen that contains Left and Top when maximized
    /// (the last matching screen wins), and 0,0 when minimized. A null window gives an empty Rect.
    /// </summary>
    private Rect GetWindowRect(Window window)
    {
      Rect windowRect = new Rect();
      if (window != null)
      {
        windowRect.Width = window.ActualWidth;
        windowRect.Height = window.ActualHeight;

        switch (window.WindowState)
        {
          case WindowState.Normal:
            windowRect.X = window.Left;
            windowRect.Y = window.Top;
            break;
          case WindowState.Maximized:
            foreach (Forms.Screen s in Forms.Screen.AllScreens)
            {
              if (window.Left >= s.Bounds.Left && window.Left <= s.Bounds.Right)
              {
                if (window.Top >= s.Bounds.Top && window.Top <= s.Bounds.Bottom)
                {
                  windowRect.X = s.Bounds.Left;
                  windowRect.Y = s.Bounds.Top;
                }
              }
            }
            break;
          case WindowState.Minimized:
            windowRect.X = 0;
            windowRect.Y = 0;
            break;
        }
      }
      return windowRect;
    }

    #endregion IApplicationAcquisition


    #region IApplicationPostProcessing

    public List<DocumentFile> OpenDocumentFiles
    {
      get
      {
        return Global.DocumentFiles;
      }
    }

    public Document.Document ActiveDocument
    {
      get
      {
        return activeDocument;
      }
      set
      {
        // The field is stored before the two refreshes, which read the new active document.
        activeDocument = value;
        CheckDocumentUI(activeDocument);
        CheckPostprocessingButtons();
      }
    }

    public IDocumentControl ActiveDocumentControl
    {
      get;
      set;
    }

    /// <summary>
    /// With matchExactly, only the name part of each stored path is compared, with case. Example:
    /// "a.tvb" matches a file stored as "x\\a.tvb". Otherwise any stored path that contains the
    /// text matches. The first match in Global.DocumentFiles is returned.
    /// </summary>
    public DocumentFile SearchDocumentFileByFilename(string filename, bool matchExactly = true)
    {
      foreach (var docFile in Global.DocumentFiles)
      {
        if (matchExactly)
        {
          FileInfo fi = new FileInfo(docFile.Filename);
          if (fi.Name == filename)
            return docFile;
        }
        else if (docFile.Filename.Contains(filename))
          return docFile;
      }
      return null;
    }

    public DocumentFile OpenFile(DocumentFile docFile, bool addToOpenDocuments = true)
    {
      if (docFile != null)
      {
        if (addToOpenDocuments && docFile != null)
        {
          // Invoke at Send priority adds the file on the UI thread and waits for it, so the
          // navigator holds the file when the method returns.
          System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
          {
            navigator.AddDocumentFile(docFile, checkBefore: true);
          }));
        }
      }

      return docFile;
    }

    /// <summary>
    /// The import runs on a task, and this thread pumps DoEvents until the continuation sets
    /// isFinished. The plug-in is chosen by the lower-cased extension without its dot, for example
    /// "Scan.TVB" gives "tvb"; the first matching plug-in is used. No match or an error returns
    /// null, and errors go to AddMessage.
    /// </summary>
    public DocumentFile OpenFile(string filename, bool addToOpenDocuments = true, bool openInWindow = true)
    {
      DocumentFile docFile = null;

      if (addToOpenDocuments)
      {
        // Open an Info-Windows
        infoWindow = new Controls.General.Windows.InfoWindow();
        infoWindow.Topmost = true;
        infoWindow.Text = "Open file '" + filename + "'";
        infoWindow.Show();
      }

      bool isFinished = false;
      Task.Factory
        .StartNew(() =>
        {
          try
          {
            // The name is stored before importing, even for a failed import, and the open dialogs
            // later start in its folder.
            Global.Settings.General.LastFilename = filename;

            string extension = Path.GetExtension(filename);
            if (extension == null)
              throw new Exception();
            extension = extension.Replace(".", "");
            extension = extension.ToLower(CultureInfo.CurrentCulture);
            if (PlugIns.PlugInsRegisteredFileImport.Count < 1)
              throw new Exception();

            foreach (var plugin in PlugIns.PlugInsRegisteredFileImport)
            {
              if (plugin.Extension == extension)
              {
                DocumentFile df = plugin.MethodImport(filename);
                if (df != null)
                {
                  df.Filename = filename;

                  if (addToOpenDocuments && df != null)
                  {
                    // A file with more than two documents is never opened in a window, whatever
                    // the caller asked.
                    if (df.Documents.Count > 2)
                      openInWindow = false;
                    // The navigator and the recent list belong to the UI thread. This Invoke can
                    // complete because that thread is pumping DoEvents in the loop below.
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                      {
                        navigator.AddDocumentFile(df, checkBefore: true, openInWindow: openInWindow);
                        recentDocManager.NotifyDocumentOpened(new Uri(filename));
                      }));
                  }
                }
                docFile = df;
                isFinished = true;
                break;
              }
            }
          }
          catch (Exception e)
          {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
              AddMessage(e.Message);
            }));
          }
        })
        .ContinueWith((t) =>
        {
          // The continuation runs after success and after failure alike, so the wait loop below
          // always ends.
          isFinished = true;
        }, TaskScheduler.Default);

      // Pumping keeps the UI responsive and lets the dispatcher calls made by the task run.
      while (!isFinished)
      {
        DoEvents();
      }
      if (infoWindow != null) infoWindow.Close();
      return docFile;
    }

    /// <summary>
    /// Opens a single file.
    /// </summary>
    /// <param name="addToOpenDocuments">
    /// Specifies whether file should be added to list of open documents (default: true).
    /// Is set to false in case of a postprocessing method, which is opening a new file.
    /// </param>
    public DocumentFile OpenFile(bool addToOpenDocuments = true)
    {
      try
      {
        DocumentFile df = null;
        Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
        string filter = "";
        string allEndings = "Supported Files|";

        if (PlugIns.PlugInsRegisteredFileImport.Count < 1)
          throw new Exception();
        // With import plug-ins "abc" and "xyz", the filter becomes "Supported Files|*.abc;*.xyz|"
        // followed by each description and pattern, then "All Files|*.*"; the last semicolon is
        // removed below.
        foreach (var plugin in PlugIns.PlugInsRegisteredFileImport)
        {
          if (filter != "")
            filter += "|";
          filter += plugin.Description;
          filter += "|";
          filter += "*." + plugin.Extension;
          allEndings += "*.";
          allEndings += plugin.Extension;
          allEndings += ";";
        }
        if (allEndings.EndsWith(";"))
          allEndings = allEndings.Remove(allEndings.Length - 1, 1);
        dlg.Filter = allEndings + "|" + filter + "|All Files|*.*";

        if (File.Exists(Global.Settings.General.LastFilename))
        {
          FileInfo fiSettingsFile = new FileInfo(Global.Settings.General.LastFilename);
          dlg.InitialDirectory = fiSettingsFile.DirectoryName;
        }

        if (dlg.ShowDialog() == true)
        {
          // Without adding, the file is imported even if it is already open.
          if (!addToOpenDocuments)
          {
            return OpenFile(dlg.FileName, addToOpenDocuments: false);
          }

          // A file already open under the same full path returns its existing DocumentFile instead
          // of importing it again; IsBusy is set false first.
          if (Global.DocumentFiles != null)
          {
            if (Global.DocumentFiles.Count > 0)
            {
              foreach (var docFile in Global.DocumentFiles)
              {
                if (docFile.Filename == dlg.FileName)
                {
                  PeldaRa.Library.Global.application.IsBusy = false;
                  return docFile;
                }
              }
            }
          }
          df = OpenFile(dlg.FileName, addToOpenDocuments: true);
          return df;
        }
        return null;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Several files can be chosen; files already open under the same path are skipped. With more
    /// than one file, the busy window is shown and no file opens in its own window. The result is
    /// empty after a cancel or an error.
    /// </summary>
    public List<DocumentFile> OpenFiles(bool addToOpenDocuments = true)
    {
      Controls.General.Windows.InfoWindow io = null;
      List<DocumentFile> openedFiles = new List<DocumentFile>();
      try
      {
        Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
        string filter = "";
        string allEndings = "Supported Files|";

        if (PlugIns.PlugInsRegisteredFileImport.Count < 1)
          throw new Exception();
        foreach (var plugin in PlugIns.PlugInsRegisteredFileImport)
        {
          if (filter != "")
            filter += "|";
          filter += plugin.Description;
          filter += "|";
          filter += "*." + plugin.Extension;
          allEndings += "*.";
          allEndings += plugin.Extension;
          allEndings += ";";
        }
        if (allEndings.EndsWith(";"))
          allEndings = allEndings.Remove(allEndings.Length - 1, 1);
        dlg.Filter = allEndings + "|" + filter + "|All Files|*.*";

        dlg.Multiselect = true;

        if (File.Exists(Global.Settings.General.LastFilename))
        {
          FileInfo fiSettingsFile = new FileInfo(Global.Settings.General.LastFilename);
          dlg.InitialDirectory = fiSettingsFile.DirectoryName;
        }

        if (dlg.ShowDialog() == true)
        {
          if (dlg.FileNames.Length > 1)
            PeldaRa.Library.Global.application.IsBusy = true;
          foreach (var filename in dlg.FileNames)
          {
            bool fileAlreadyOpen = false;
            if (Global.DocumentFiles != null && Global.DocumentFiles.Count > 0)
            {
              foreach (var docFile in Global.DocumentFiles)
              {
                if (docFile.Filename == filename)
                  fileAlreadyOpen = true;
              }
            }
            if (!fileAlreadyOpen)
            {
              bool openInWindow = true;
              if (dlg.FileNames.Length > 1)
                openInWindow = false;
              DocumentFile df = OpenFile(filename, addToOpenDocuments: addToOpenDocuments, openInWindow: openInWindow);
              if (df != null)
                openedFiles.Add(df);
            }
          }
          if (dlg.FileNames.Length > 1)
            PeldaRa.Library.Global.application.IsBusy = false;
          return openedFiles;
        }
        return openedFiles;
      }
      catch
      {
        return openedFiles;
      }
    }

    /// <summary>
    /// Same filter as the open dialogs, but no starting folder; the names are returned without
    /// opening anything, and null means cancel or no import plug-in.
    /// </summary>
    public string[] OpenFilesFilenamesOnly()
    {
      try
      {
        Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
        string filter = "";
        string allEndings = "Supported Files|";

        if (PlugIns.PlugInsRegisteredFileImport.Count < 1)
          throw new Exception();
        foreach (var plugin in PlugIns.PlugInsRegisteredFileImport)
        {
          if (filter != "")
            filter += "|";
          filter += plugin.Description;
          filter += "|";
          filter += "*." + plugin.Extension;
          allEndings += "*.";
          allEndings += plugin.Extension;
          allEndings += ";";
        }
        if (allEndings.EndsWith(";"))
          allEndings = allEndings.Remove(allEndings.Length - 1, 1);
        dlg.Filter = allEndings + "|" + filter + "|All Files|*.*";

        dlg.Multiselect = true;

        if (dlg.ShowDialog() == true)
          return dlg.FileNames;
        return null;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Saves a DocumentFile
    /// </summary>
    /// <param name="docFile">The DocumentFile to save.</param>
    /// <param name="filename">The path and filename to save the file.</param>
    /// <returns>Returns whether the save process has been successful (true) or not (false)</returns>
    public bool SaveFile(DocumentFile docFile, string filename)
    {
      // An extension with no export plug-in shown in the save dialog yields null; the call on it
      // throws, and false is returned.
      try
      {
        RegisteredPlugIn_FileExport plugin = GetPlugInExportFromFilename(filename);
        plugin.MethodExport(filename, docFile);
        return true;
      }
      catch
      {
        return false;
      }
    }

    public bool SaveFileAs(DocumentFile docFile, bool addToOpenDocuments)
    {
      Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

      // A single document suggests tvb, several suggest tvf, and that type picks the suggested
      // name and the preselected filter.
      DefaultFileType = "tvb";
      if (docFile.Documents.Count > 1)
        DefaultFileType = "tvf";

      try
      {
        if (!String.IsNullOrEmpty(docFile.Filename))
        {
          FileInfo fi = new FileInfo(docFile.Filename);
          if (String.IsNullOrEmpty(fi.Extension))
            dlg.FileName = docFile.Filename + "." + DefaultFileType;
          else
            dlg.FileName = docFile.Filename.Replace(fi.Extension, "." + DefaultFileType);
        }

        dlg.DefaultExt = DefaultFileType;
        string filter = "";
        int selFilter = 0;

        if (PlugIns.PlugInsRegisteredFileExport.Count < 1)
          throw new Exception();
        int counter = 1;
        foreach (var plugin in PlugIns.PlugInsRegisteredFileExport)
        {
          if (plugin.ShowInSaveDialog)
          {
            if (filter != "")
              filter += "|";
            filter += plugin.Description;
            filter += "|";
            filter += "*." + plugin.Extension;
            // FilterIndex counts from 1 over the plug-ins shown in the dialog only. Example: shown
            // plug-ins abc then tvb give tvb the index 2. When no shown plug-in matches, selFilter
            // stays 0 and the dialog's default is kept.
            if (plugin.Extension == DefaultFileType)
              selFilter = counter;
            counter++;
          }
        }
        dlg.Filter = filter;

        // Select the right filterindex.
        if (selFilter > 0)
          dlg.FilterIndex = selFilter;

        dlg.AddExtension = true;
        dlg.ValidateNames = true;

        if (dlg.ShowDialog() == true)
        {
          docFile.SaveAsNew = false;
          RegisteredPlugIn_FileExport plugin = GetPlugInExportFromFilename(dlg.FileName);
          docFile.Filename = dlg.FileName;
          foreach (var item in docking.DocumentWindows)
          {
            var ctrl = item.Content as IDocumentControl;
            if (ctrl != null && ctrl.Document != null)
            {
              if (docFile == ctrl.Document.DocFile && !(ctrl is IAcquisitionControl))
              {
                // Only windows showing this file that are not acquisition controls get the new
                // title, ".." and a backslash followed by the file name.
                item.Title = "..\\" + Path.GetFileName(dlg.FileName);
              }
            }
          }
          docFile.Filename = dlg.FileName;
          plugin.MethodExport(dlg.FileName, docFile);
          if (addToOpenDocuments)
          {
            // The saved file is then imported again and added to the open documents like a newly
            // opened file.
            OpenFile(dlg.FileName);
          }
          return true;
        }
        return false;
      }
      catch (Exception e)
      {
        var m = e.Message;
        return false;
      }
    }

    public bool SaveFileAs(Document.Document document, bool addToOpenDocuments)
    {
      // A null document or one without data returns false before any dialog opens.
      if (document == null || !document.HasData)
        return false;
      DocumentFile tempDocFile = new DocumentFile(document, null);
      return SaveFileAs(tempDocFile, addToOpenDocuments);
    }

    private bool ExportFileAs(DocumentFile docFile)
    {
      Windows.WindowExportFile wnd = new Windows.WindowExportFile();
      wnd.Owner = this;
      wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      wnd.docFile = docFile;
      wnd.ShowDialog();
      // Shows the export dialog modally and returns false whatever happens in it.
      return false;
    }

    /// <summary>
    /// Matches the lower-cased extension without its dot against export plug-ins shown in the save
    /// dialog only. It returns null when none matches and throws when no export plug-in is
    /// registered.
    /// </summary>
    private RegisteredPlugIn_FileExport GetPlugInExportFromFilename(string filename)
    {
      string extension = Path.GetExtension(filename);
      if (extension == null)
        throw new Exception();
      extension = extension.Replace(".", "");
      extension = extension.ToLower(CultureInfo.CurrentCulture);
      if (PlugIns.PlugInsRegisteredFileExport.Count < 1)
        throw new Exception();

      foreach (var plugin in PlugIns.PlugInsRegisteredFileExport)
      {
        if (plugin.ShowInSaveDialog)
        {
          if (plugin.Extension == extension)
          {
            return plugin;
          }
        }
      }
      return null;
    }

    public Document.Document CreateNewDocument(int xDim, int yDim, int zDim)
    {
      // The document is only created; no window or navigator entry is made.
      return new Document.Document(xDim, yDim, zDim);
    }

    /// <summary>
    /// Use this method at the end of postprocessing routines to open the resulting file.
    /// </summary>
    /// <param name="document"></param>
    public void CreateNewDocument(Document.Document document)
    {
      Controls.Document.DocumentWindow docWindow = null;

      // The window is docked and made active, but the document is not added to
      // Global.DocumentFiles or to the navigator.
      docWindow = new Controls.Document.DocumentWindow(docking.dockSite, document);
      ActiveWindow = docWindow;
    }

    public Controls.Document.DocumentWindow CreateNewDocumentWindow(int xDim, int yDim, int zDim)
    {
      // A file without a setup gets the new empty document. Once the window is shown, the file
      // gets a generated name and is added to the navigator.
      DocumentFile openFile = new DocumentFile((PeldaRa.Hardware.Setup.Setup)null);
      Document.Document document = new Document.Document(xDim, yDim, zDim);
      openFile.AddDocument(document);
      var window = CreateNewDocumentWindow(document);
      window.Activate();
      if (openFile != null)
      {
        openFile.Filename = GetDocumentName();
        this.navigator.AddDocumentFile(openFile, checkBefore: true, openInWindow: true);
      }
      return window;
    }

    public Controls.Document.DocumentWindow CreateNewDocumentWindow(Document.Document document)
    {
      Controls.Document.DocumentWindow docWindow = null;

      // The window is docked, activated, made ActiveWindow and set visible before it is returned.
      docWindow = new Controls.Document.DocumentWindow(docking.dockSite, document);
      docWindow.Activate();
      ActiveWindow = docWindow;
      docWindow.Visibility = Visibility.Visible;

      return docWindow;
    }
    #endregion IApplicationPostProcessing
  }
}
