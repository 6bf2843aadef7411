/*
 * Run ignores its code argument and always returns null.
 */
namespace VistaControl.Scripting
{
    public class Script
    {
        #region Methods
        public object Run(string code)
        {
            object result = null;
            return result;
        }
        #endregion
    }
}
