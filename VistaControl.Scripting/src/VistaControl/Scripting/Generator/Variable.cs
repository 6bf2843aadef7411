/*
 * Holds a name and an availability flag for a function's input or output.
 */
namespace VistaControl.Scripting.Generator
{
    public class Variable
    {
        public bool isAvailable = false;
        public string Name = "";
    }
}
