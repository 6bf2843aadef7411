using System;
using System.Linq;
using TorleTo.DataStorage;
using TorleTo.Utility;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
    /// <summary>
    /// Represents the input, output, and full pipeline of a data processing formula. 
    /// It can be used to quickly cross-reference what inputs are valid for a formula and what outputs it produces.
    /// Additionally, DataProcessFormulaInfo's are the key to grouping similar formulas together
    /// and simplifying the UI since it can present the user with a nice set of formula+variation options.
    /// 
    /// This is an immutable type.
    /// </summary>
    public sealed class DataProcessFormulaInfo : IEquatable<DataProcessFormulaInfo>
    {
        public DataProcessFormulaInfo(DataProcessFormula formula, FrameDataFormat inputFrameFormat, SensorDataFormat inputSensorFormat = null)
        {
            if (formula == null)
                throw new ArgumentNullException("formula");
            if (inputFrameFormat == null)
                throw new ArgumentNullException("inputFrameFormat");

            this.Formula = formula;
            this.InputFrameFormat = inputFrameFormat;
            this.InputSensorFormat = inputSensorFormat;

            // Outputs are computed once from the formula and inputs; with private setters they
            // cannot drift from them afterwards.
            var outputInfo = formula.GetOutputInfo(inputFrameFormat, inputSensorFormat);
            this.OutputFrameFormat = outputInfo.Item1;
            this.OutputSensorFormat = outputInfo.Item2;
            this.OutputDetails = outputInfo.Item3;
        }

        public DataProcessFormula Formula { get; private set; }
        public FrameDataFormat InputFrameFormat { get; private set; }
        public SensorDataFormat InputSensorFormat { get; private set; }
        public FrameDataFormat OutputFrameFormat { get; private set; }
        public SensorDataFormat OutputSensorFormat { get; private set; }
        public DataProcessDetails OutputDetails { get; private set; }


        public override bool Equals(object obj)
        {
            // Objects of another type cast to null and so compare unequal.
            return Equals(obj as DataProcessFormulaInfo);
        }
        public override int GetHashCode()
        {
            // Only the two frame formats feed the hash; both are also compared in Equals, so equal
            // infos always hash alike. Anything added here must also be compared in Equals.
            return InputFrameFormat.GetHashCode() ^ OutputFrameFormat.GetHashCode(); //a reasonable guess
        }

        public override string ToString()
        {
            return Formula.ToString();
        }

        public static bool operator ==(DataProcessFormulaInfo a, DataProcessFormulaInfo b)
        {
            // Checking references before calling Equals keeps null operands away from it: two
            // nulls are equal, one null never is.
            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
                return Object.ReferenceEquals(a, b);

            return a.Equals(b);
        }
        public static bool operator !=(DataProcessFormulaInfo a, DataProcessFormulaInfo b)
        {
            return !(a == b);
        }

        public bool Equals(DataProcessFormulaInfo other)
        {
            if (Object.ReferenceEquals(other, null)) return false;
            if (Object.ReferenceEquals(this, other))
                return true;

            // Formulas match when they are the same instance or yield equal steps in the same
            // order, so separately built but identical formulas still group together.
            return InputFrameFormat == other.InputFrameFormat
                && InputSensorFormat == other.InputSensorFormat
                && OutputFrameFormat == other.OutputFrameFormat
                && OutputSensorFormat == other.OutputSensorFormat
                && OutputDetails == other.OutputDetails
                && (Object.ReferenceEquals(this.Formula, other.Formula) || this.Formula.SequenceEqual(other.Formula)); //compare two formulas too in case they conflict (likely will be the case if this method is used on DataProcessFormula's from two different types)
        }
    }
}
