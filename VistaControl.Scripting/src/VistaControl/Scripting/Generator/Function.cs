/*
 * Describes callable functions and their arguments. Each Function holds its call signature as
 * Name, a description and a Parameter list giving each argument's kind and limits.
 * PossibleFunctions is a static catalog of four entries that all callers share.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VistaControl.Scripting.Generator
{
    /// <summary>
    /// A plain data holder with public fields, where any field an initializer leaves out keeps its
    /// default.
    /// </summary>
    public class Function
    {
        #region Properties
        /// <summary>
        /// Holds the full call text including argument names, e.g. "MoveMotorizedStageZ(Position)",
        /// not just the identifier.
        /// </summary>
        public string Name = "function";
        public string Description = "description";
        /// <summary>
        /// Starts as an empty list, so a Function created without parameters has zero arguments
        /// rather than null.
        /// </summary>
        public List<Parameter> Parameters = new List<Parameter>();
        /// <summary>
        /// Both stay null unless an initializer sets them, and InputVariable is null for every
        /// catalog entry.
        /// </summary>
        public Variable InputVariable = null;
        public Variable OutputVariable = null;
        #endregion

        #region Static

        /// <summary>
        /// Parameters are listed in the same order as the arguments in each Name. A parameter of
        /// type Variable expects a document from CreateDocument, the only entry with an available
        /// OutputVariable. The stage position takes any value from int.MinValue (written as
        /// -0x7fffffff-1) to int.MaxValue.
        /// </summary>
        public static List<Function> PossibleFunctions = new List<Function>() {

        new Function(){ Name="CreateDocument(Name)", Description = "Creates a document with a given name. The document will appear in the navigator with the given name."
        ,Parameters=new List<Parameter>(new[]{new Parameter("Name", "The name of the document", eParameterType.String),})
        , OutputVariable = new Variable(){ isAvailable = true } },
        new Function(){ Name="Scanning(Output, FromWavelength, ToWavelength, StepSize, Integral)", Description="Do a scanning with given parameters. Integral is a value how many values to the left and right from center pixel will be added. For PMTs this values will be ignored"
        ,Parameters=new List<Parameter>(new[]{new Parameter("Output", "The previously created document", eParameterType.Variable),new Parameter("From Wavelength", "", eParameterType.Wavelength),new Parameter("To Wavelength", "", eParameterType.Wavelength),new Parameter("Step Size", "", eParameterType.DoubleValue),new Parameter("Integral", "", eParameterType.IntegerValue),}) },

        new Function(){ Name="StepGlue(Output, FromWavelength, ToWavelength, Overlap, SkipLeft, SkipRight)", Description="Do a Step&Glue with given parameters. Frame will be glued automatically."
        ,Parameters=new List<Parameter>(new[]{new Parameter("Output", "The previously created document", eParameterType.Variable),new Parameter("From Wavelength", "", eParameterType.Wavelength),new Parameter("To Wavelength", "", eParameterType.Wavelength),new Parameter("Overlap in %", "", eParameterType.IntegerValue),new Parameter("Skip Pixels Left", "", eParameterType.IntegerValue),new Parameter("Skip Pixels Right", "", eParameterType.IntegerValue),}) },

        new Function(){ Name="MoveMotorizedStageZ(Position)", Description="Move the stage in z-Direction"
        ,Parameters=new List<Parameter>(new[]{new Parameter("Position in µm", "", eParameterType.DoubleValue){ minDouble = -0x7fffffff-1, maxDouble = 0x7fffffff },}) },
        };
        #endregion

    }
}
