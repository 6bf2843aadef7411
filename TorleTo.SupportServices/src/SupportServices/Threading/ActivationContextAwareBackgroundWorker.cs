using System.ComponentModel;

using TorleTo.SupportServices.Win32;

namespace TorleTo.SupportServices.Threading
{
    /// <summary>
    /// Changes the context of the worker thread, if necessary, when the
    /// <see cref="BackgroundWorker.DoWork"/> event causes the background
    /// operation to run.
    /// </summary>
    public class ActivationContextAwareBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// The activation context on the thread where this instance was
        /// constructed.
        /// </summary>
        private readonly ActivationContextInfo created_;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ActivationContextAwareBackgroundWorker"/> class.
        /// </summary>
        public ActivationContextAwareBackgroundWorker()
        {
            // Capture context.
            created_ = ActivationContextInfo.GetCurrentActivationContextInfo();
        }

        /// <summary>
        /// When overridden in a derived class, applies additional
        /// logic for the background operation that is executed in the
        /// properly activated context.
        /// </summary>
        protected virtual void OnDoWorkOverride(DoWorkEventArgs e)
        {
            // Calling the base OnDoWork is what raises the DoWork event; an override that does not
            // call this base method stops event handlers from running.
            base.OnDoWork(e);
        }

        /// <summary>
        /// Converts the specific <see cref="BackgroundWorker.DoWork"/> event
        /// into a call to <see cref="OnDoWorkOverride"/> on a properly
        /// context-activated thread using
        /// <see cref="ActivationContextInfo.Apply"/>.
        /// </summary>
        protected sealed override void OnDoWork(DoWorkEventArgs e)
        {
            // Capture the activation context on the thread in which
            // OnDoWork is raised.
            var doWork = ActivationContextInfo.GetCurrentActivationContextInfo();

            // Compare context at entry with context at the time
            // the object was initialized.  If they are different,
            // we are most likely on a different worker thread.
            bool apply = doWork.RootManifestPath != created_.RootManifestPath;

            // Initialize context if needed
            using (apply ? created_.Apply() : null)
            {
                // Call overridden OnDoWork (with properly initialized
                // context).
                OnDoWorkOverride(e);
            }
        }
    }
}
