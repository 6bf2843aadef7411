/*
 * Wraps the vendor licensing manager's shared Instance in one process-wide object, reached through
 * Instance. Reading Licenses returns the vendor's license flags and, as a side effect, rebuilds
 * the per-feature snapshot that Details returns, so Details stays empty until Licenses has been
 * read. AssertLicenses and IsLicensed both judge a request by the set that AssertFeatures returns.
 * Hardware key arrival and removal events from the vendor manager are re-raised to this class's
 * own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using PrincetonInstruments;
using PrincetonInstruments.Licensing;



namespace TorleTo.SupportServices.Licensing
{
    public sealed class LicenseManager : IDisposable
    {
        private EventHandler hardwareKeyArrived_;
        private EventHandler hardwareKeyRemoved_;

        public static LicenseManager Instance  
        {
            get
            {
                return instance_;
            }
        }

   
        public Licenses Licenses
        {
            get
            {
                Licenses f = manager_.Licenses;
                List<LicenseDetails> l = new List<LicenseDetails>();

                ReadOnlyCollection<PrincetonInstruments.Licensing.LicenseManager.LicenseInformation> extendedInfos = manager_.ExtendedLicenseInformation;
                foreach (PrincetonInstruments.Licensing.LicenseManager.LicenseInformation i in extendedInfos)
                {
                    TimeSpan? ts = i.RemainingTime;
                    // A perpetual license is stored with a null remaining time, whatever
                    // RemainingTime reports.
                    l.Add(new LicenseDetails(i.FeatureID, i.Perpetual ? null : ts, i.IsHardwareKey, i.IsDealerKey));
                }
                // Each read swaps in a fresh read-only list, so callers holding an earlier Details
                // snapshot keep the old entries.
                details_ = new ReadOnlyCollection<LicenseDetails>(l);

                return f;
            }
        }



        public void AssertLicenses(Licenses flagsToCheck)
        {
            Licenses notLicensed = manager_.AssertFeatures(flagsToCheck);

            // Throws only when the returned set equals the whole request: if A|B is requested and
            // only B comes back, there is no exception, but if A|B comes back, it throws.
            if (notLicensed == flagsToCheck)
                throw new System.ComponentModel.LicenseException(typeof(Licenses), null, String.Format("Not licensed for: {0}", notLicensed));

        }


        public bool IsLicensed(Licenses flagsToCheck)
        {
            // Uses the same rule as AssertLicenses: the result is false only when exactly the
            // requested set comes back, and any other result yields true.
            if (manager_.AssertFeatures(flagsToCheck) == flagsToCheck)
                return false;
            
            return true;
        }


        public ReadOnlyCollection<LicenseDetails> Details
        {
            get
            {
                return details_;
            }
        }


        public event EventHandler HardwareKeyArrived
        {
            add
            {
                EventHandler old;
                EventHandler cur = hardwareKeyArrived_;
                do
                {
                    old = cur;
                    EventHandler @new = (EventHandler)Delegate.Combine(old, value);
                    // Installs the combined delegate only if the field still holds the value just
                    // read. Otherwise CompareExchange returns the newer value and the loop retries
                    // from it, so concurrent subscriptions are not lost.
                    cur = Interlocked.CompareExchange<EventHandler>(ref hardwareKeyArrived_, @new, old);
                } while (cur != old);
            }
            remove
            {
                EventHandler old;
                EventHandler cur = hardwareKeyArrived_;
                do
                {
                    old = cur;
                    EventHandler @new = (EventHandler)Delegate.Remove(old, value);
                    cur = Interlocked.CompareExchange<EventHandler>(ref hardwareKeyArrived_, @new, old);
                } while (cur != old);
            }
        }


        public event EventHandler HardwareKeyRemoved
        {
            add
            {
                EventHandler old;
                EventHandler cur = hardwareKeyRemoved_;
                do
                {
                    old = cur;
                    EventHandler @new = (EventHandler)Delegate.Combine(old, value);
                    cur = Interlocked.CompareExchange<EventHandler>(ref hardwareKeyRemoved_, @new, old);
                } while (cur != old);
            }
            remove
            {
                EventHandler old;
                EventHandler cur = hardwareKeyRemoved_;
                do
                {
                    old = cur;
                    EventHandler @new = (EventHandler)Delegate.Remove(old, value);
                    cur = Interlocked.CompareExchange<EventHandler>(ref hardwareKeyRemoved_, @new, old);
                } while (cur != old);
            }
        }


        /// <summary>
        /// The constructor is private, so instance_ is the only object. The manager_ initializer
        /// has already run, so the vendor events can be subscribed here.
        /// </summary>
        LicenseManager()
        {
            manager_.HardwareKeyArrived += HardwareKeyArrival;
            manager_.HardwareKeyRemoved += HardwareKeyRemoval;
        }



        void HardwareKeyRemoval(object sender, EventArgs e)
        {
            // Copying the field to a local before the null test means a concurrent unsubscribe
            // cannot leave a null delegate to invoke.
            EventHandler handler_ = hardwareKeyRemoved_;

            if (handler_ != null)
                handler_(sender, e);
        }


        void HardwareKeyArrival(object sender, EventArgs e)
        {
            EventHandler handler_ = hardwareKeyArrived_;

            if (handler_ != null)
                handler_(sender, e);
        }


        // to determine if a timed license has been activated (can only be used once)
        public bool TimedLicenseInUse
        {
            get
            {
                return manager_.TimedLicenseInUse;
            }
        }



        private readonly PrincetonInstruments.Licensing.LicenseManager manager_ = PrincetonInstruments.Licensing.LicenseManager.Instance;
        /// <summary>
        /// Starts as an empty list, so Details never returns null.
        /// </summary>
        private ReadOnlyCollection<LicenseDetails> details_ = new ReadOnlyCollection<LicenseDetails>(new List<LicenseDetails>());


        #region IDisposable Members


        public void Dispose()
        {
            // Disposes the vendor manager's shared Instance itself, which affects every user of
            // that vendor object.
            manager_.Dispose();
        }


        #endregion
        #region Singleton pattern

        /// <summary>
        /// Built during type initialization, which runs the constructor and its event subscriptions
        /// once.
        /// </summary>
        private static readonly LicenseManager instance_ = new LicenseManager();

        #endregion
    }
}
