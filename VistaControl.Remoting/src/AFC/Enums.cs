namespace VistaControl.Remoting.AFC
{
    /// <summary>
    /// Enum for the current state of the adaptive focus control.
    /// </summary>
    public enum AFCState
    {
        /// <summary>
        /// Not used.
        /// </summary>
        None,

        /// <summary>
        /// State when AFC is engaged and the intensity is ok.
        /// </summary>
        InFocus,

        /// <summary>
        /// State when the AFC loop is not engaged and waiting for a signal.
        /// </summary>
        Searching,

        /// <summary>
        /// After a signal is found the loop enters the search fine mode.
        /// </summary>
        SearchingFine,

        /// <summary>
        /// In this if the z focus moves close to a reference the loop stops
        /// and looks for a clear signal among worse intensity. 
        /// </summary>
        SearchReference,

        /// <summary>
        /// Depending on settings this state will either stop the fine mode or 
        /// look for other local maximums in intensity graph.
        /// </summary>
        OutOfRange,

        /// <summary>
        /// Stop fine search.
        /// </summary>
        Stop
    }

    /// <summary>
    /// Enum for telling the action mode.
    /// </summary>
    public enum AFCWaitMode
    {
        /// <summary>
        /// None is the default value of an AFCWaitMode field, so it is what a field holds before
        /// SetWaitMode is called. WaitForExternal pairs with ContinueAfterExternal on the service,
        /// which resumes the loop.
        /// </summary>
        None,
        /// <summary>
        /// When this mode is set, the focus routine waits until a client calls
        /// ContinueAfterExternal on the AFC service.
        /// </summary>
        WaitForExternal
    }
}
