/*
 * Kinds of values a plug-in parameter can hold, and the handler signature for parameter-change
 * notices.
 */
namespace PeldaRa.Library.PlugInSystem.Parameters
{
    public enum ParamTypes
    { 
        ppInt,
        ppDouble,
        ppFloat,
        ppDoubleArray,
        ppFloatArray,
        ppBool,
        ppString,
        ppFilename,
        ppDocument
    }

    public delegate void ParamterChangedEventHandler(ParameterChangedEventArgs e);
}
