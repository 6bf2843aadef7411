/*
 * Holds a registry of post-processing plug-ins keyed by CompleteName, the base class they extend
 * and a base settings control. A PostprocessingBase attaches to the status bar's cancel button at
 * construction and captures the current synchronization context, so it must be created on the UI
 * thread; during a run, IsCanceled can be polled and SetProgressBarValue posts progress back to
 * that thread. Subclasses override Process(ref doc), and the other Process overloads clone the
 * document or set parameters and delegate to it. BackupFrames and RestoreFrames let a run return
 * the frames to their earlier state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using PeldaRa.Document;
using Frame = PeldaRa.Document.Frame;
using PeldaRa.Library.PlugInSystem.Parameters;

namespace PeldaRa.Library.PlugInSystem
{
    public static class Postprocessing
    {
        public static List<PostprocessingBase> PlugIns = new List<PostprocessingBase>();

        /// <summary>
        /// Duplicates are judged by CompleteName, so two plug-ins may share a Name if their tab or
        /// group differs; null or a duplicate returns false.
        /// </summary>
        public static bool Register(PostprocessingBase obj)
        {
            if (obj == null) return false;

            PostprocessingBase curr = ByCompleteName(obj.CompleteName);

            if (curr == null)
            {
                PlugIns.Add(obj);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns the first registered match on the short Name, which may repeat across tabs or
        /// groups.
        /// </summary>
        public static PostprocessingBase ByName(string name)
        {
            if (PlugIns.Count > 0)
            {
                foreach (PostprocessingBase filter in PlugIns)
                    if (filter.Name == name) return filter;
            }
            return null;
        }
        public static PostprocessingBase ByCompleteName(string name)
        {
            if (PlugIns.Count > 0)
            {
                foreach (PostprocessingBase filter in PlugIns)
                    if (filter.CompleteName == name) return filter;
            }
            return null;
        }
    }

    public class PostprocessingBase
    {
        Params parameters = new Params();
        /// <summary>
        /// Deep copies taken by BackupFrames; RestoreFrames reads them without consuming them.
        /// </summary>
        List<Frame> framesBackup = new List<Frame>();
        public TaskScheduler uiScheduler;
        public PostprocessingBase Parent = null;

        public bool IsCanceled = false;
        public bool IsFinished = false;

        public PostprocessingBase()
        {
            // Every instance attaches its own handler, so one click sets IsCanceled on every
            // constructed instance.
            Application.UserInterface.StatusCancelButton.Click += StatusCancelButton_Click;
            // FromCurrentSynchronizationContext throws InvalidOperationException when the
            // constructing thread has no synchronization context.
            uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        #region Properties

        public IApplication Application { get { return Global.application; } }

        public Control ApplicationButton { get; set; }

        public virtual Image Icon
        {
            get { return null; }
        }
        public virtual string Name
        {
            get { return ""; }
        }
        public string CompleteName
        {
            // Example: Tab None, the default GroupName "General" and Name "Smooth" give
            // "None.General.Smooth".
            get { return Tab.ToString() + "." + GroupName + "." + Name; }
        }
        public virtual string Description
        {
            get { return ""; }
        }
        public virtual PlugInTab Tab
        {
            get { return PlugInTab.None; }
        }
        public virtual string GroupName
        {
            get { return "General"; }
        }

        public virtual string PanelName
        {
            get { return null; }
        }
        public Params Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public virtual bool UseSmallImage
        {
            get { return false; }
        }
        public virtual bool ShowName
        {
            get { return true; }
        }

        public virtual bool IsOnlineAvailable
        {
            get { return false; }
        }
        public virtual PostprocessingBehavior Behavior
        {
            get { return PostprocessingBehavior.None; }
        }

        #endregion

        // Settings control to add post processing options
        public virtual PostprocessingUIBase GetSettingsControl()
        {
            return null;
        }

        // Checks, if post processing can run with the actual document. Returns false if actual document is not valid, otherwise true
        public virtual bool CheckDocument(Document.Document doc)
        {
            return true;
        }
        // Does the post processing of the inputted document
        public virtual bool Process(ref Document.Document doc, bool showProcess = false)
        {
            return false;
        }
        // Clones the document and does post processing on the cloned document
        public virtual Document.Document Process(Document.Document doc, bool showProcess = false)
        {
            // Works on a clone so the caller's document is not modified; a null clone is returned
            // as null, and a false result from Process(ref) also gives null instead of a partly
            // processed copy.
            Document.Document clone = doc.Clone();
            if (clone != null)
            {
                if (!Process(ref clone, showProcess))
                    return null;
            }
            return clone;
        }
        // Does the post processing of the inputted document with showing and using the given parameters
        public virtual bool Process(ref Document.Document doc, Params Parameters, bool showProcess = false)
        {
            // Replaces the stored parameters before delegating, so the given Params stay in effect
            // for later runs.
            parameters = Parameters;
            return Process(ref doc, showProcess);
        }
        // Backup Frames for cloned (working) document
        public void BackupFrames(Document.Document doc)
        {
            // Also clears IsCanceled, so a run that starts by backing up frames is not stopped by
            // an earlier cancel.
            IsCanceled = false;

            framesBackup.Clear();
            foreach (Frame frame in doc.Frames)
                framesBackup.Add(frame.Clone());
        }
        // Restore Frames for backup (working) document
        public void RestoreFrames(ref Document.Document doc)
        {
            // Adds clones rather than the backup frames themselves, so the backup stays intact and
            // can be restored again.
            doc.Frames.Clear();
            foreach (Frame frame in framesBackup)
                doc.Frames.Add(frame.Clone());
        }
        // Set progress bar value
        public void SetProgressBarValue(double val)
        {
            // The task runs on the captured UI scheduler, so this can be called from a worker
            // thread; the update is queued rather than applied at once.
            new Task(delegate ()
            {
                Application.UserInterface.StatusProgressBar.Value = val;
            }).Start(uiScheduler);
        }
        // Gets a image from a resource
        public Image GetImageFromResource(string name)
        {
            try
            {
                Image img = null;

                // The PNG comes from the assembly whose code called this method; a missing
                // resource or a decoding failure returns null.
                Assembly assem = Assembly.GetCallingAssembly();
                string[] resNames = assem.GetManifestResourceNames();
                Stream pngStream = assem.GetManifestResourceStream(name);

                if (pngStream != null)
                {
                    PngBitmapDecoder decoder = new PngBitmapDecoder(pngStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    ImageSource source = decoder.Frames[0];

                    img = new Image();
                    img.Source = source;
                }
                return img;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public Image GetImageFromURI(string uri)
        {
            Image img = null;
            if (uri != "")
            {
                DropShadowEffect de = new DropShadowEffect();
                de.Color = Colors.LightGray;
                de.Opacity = 0.9;
                de.ShadowDepth = 2.0;

                img = new Image();
                img.SnapsToDevicePixels = true;
                img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                img.Effect = de;
                img.Stretch = Stretch.None;
            }
            return img;
        }

        // Events

        void StatusCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only sets the flag; a running Process must check IsCanceled itself to stop.
            IsCanceled = true;
        }
    }

    /// <summary>
    /// By default OpenAsWindow is false, Init succeeds, and Exit and Update do nothing.
    /// </summary>
    public class PostprocessingUIBase : UserControl
    {
        public IApplication Application { get { return Global.application; } }

        public virtual bool OpenAsWindow
        {
            get { return false; }
        }
        public virtual bool Init(PostprocessingBase postprocessingBase)
        {
            return true;
        }
        public virtual void Exit()
        {
        }
        public virtual void Update()
        {
        }
    }
}
