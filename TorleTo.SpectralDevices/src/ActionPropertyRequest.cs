using System;
using System.Threading;

namespace TorleTo.SpectralDevices
{
    public partial class ActionProperty<T>
    {
        /// <summary>
        /// Runs a queued set command on the queue worker: announces the start, calls the device,
        /// stores the value the device reports in slot 0 of paramlst, frees the property and
        /// reports the completion, then releases a waiting blocking setter.
        /// </summary>
        private bool ExecuteRequest(object[] paramlst)
        {
            var target = (T)paramlst[0];
            var estimate = getTimeToCompleteCallback != null ? getTimeToCompleteCallback(target) : defaultTimeToComplete;
            if (threadDispatcher != null && SetActionValueStarted != null)
            {
                threadDispatcher.BeginInvoke<SetActionValueStartedEventArgs<T>>(
                    FireSetActionValueStartedEvent, new SetActionValueStartedEventArgs<T>(target, estimate), null, null);
            }

            IOError = null;
            var result = false;
            Exception error = null;
            var errorCode = 0;
            timeToCompletionTimer.Restart();
            try
            {
                result = ExecuteClientMethod(out errorCode, paramlst);
                if (!result)
                {
                    error = ErrorHandler(errorCode, null);
                }
            }
            catch (Exception e)
            {
                error = IOError = e;
            }
            timeToCompletionTimer.Stop();

            var value = (T)paramlst[0];
            lock (InputLock)
            {
                if (error == null)
                {
                    currentValue = value;
                }
                Interlocked.Exchange(ref busy, 0);
            }
            if (error == null)
            {
                FirePropertyChangedEvent(EventArgs.Empty);
            }
            InvokeActionValueCompleted(error == null ? value : currentValue, error, false, false);
            if (IsSync)
            {
                SyncClient.Set();
            }
            return result;
        }
    }
}
