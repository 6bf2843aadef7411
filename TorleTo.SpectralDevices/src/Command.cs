/*
 * Wraps a delegate and its argument array so a call can be stored now and run later. Run passes
 * Parameters to the delegate, drops its bool result, and does nothing when no delegate was given,
 * as after the parameterless constructor. Cancelled is only a stored flag; Run does not read it.
 */
#region Using Statements


#endregion // Using Statements

namespace TorleTo.SpectralDevices
    {
    class Command
        {
         #region Instance Delegates

        public delegate bool setDelegate(object[] paramlst);
        #endregion

        #region Attributes
        protected object[] Parameters;
        private setDelegate delegateMethod;
        private bool cancel;
        #endregion

        #region Constructors
        internal Command()
            { }

        internal Command(setDelegate clientMethod, params object[] newValue)
            {
            Parameters = newValue;
            delegateMethod = clientMethod;
            }
        #endregion

        #region Internal Methods
        internal bool Cancelled
            {
            get { return cancel; }
            set { cancel = value; }
            }
        internal object[] GetParameters()
            {
            return Parameters;
            }
        internal void Run()
            {
            if (delegateMethod != null)
                delegateMethod(Parameters);
            }
        #endregion
        }
    }
