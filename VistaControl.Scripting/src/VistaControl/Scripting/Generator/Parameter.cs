/*
 * Describes one function argument: its display name, description, kind and numeric limits, with
 * defaults used by the parameterless constructor.
 */
using System;

namespace VistaControl.Scripting.Generator
{
    public class Parameter
    {
        public Parameter()
        {
        }
        public Parameter(string name, string description, eParameterType type)
        {
            Name = name;
            Description = description;
            Type = type;
        }
        #region Properties
        public string Name = "param";
        public string Description = "";
        public eParameterType Type = eParameterType.IntegerValue;

        /// <summary>
        /// Limits default to 0–100; the stage position entry in Function widens the double range.
        /// </summary>
        public double minDouble = 0;
        public double maxDouble = 100;
        public int minInteger = 0;
        public int maxInteger = 100;
        #endregion

    }
}
