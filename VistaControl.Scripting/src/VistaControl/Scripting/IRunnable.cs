using VistaControl.Documents;

namespace VistaControl.Scripting
{
    /// <summary>
    /// Interface that a script needs to implement in order to be runnable as script.
    /// </summary>
    public interface IRunnable
    {
        /// <summary>
        /// Main Function that needs to be implemented by each script.
        /// </summary>
        /// <param name="input">Any Frame that is used as an input</param>
        Frame Main(Frame input);
    }
}
