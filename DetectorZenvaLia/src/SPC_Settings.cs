/*
 * Holds default settings for the CFD, TAC, ADC and SYNC stages as public mutable fields, with a
 * trigger mode chosen from nine enum members.
 */
namespace DetectorZenvaLia
{
    public enum TriggerMode
    {
        /// <summary>
        /// Members have no explicit values, so each number follows declaration order, 0 to 8;
        /// inserting or reordering members shifts them.
        /// </summary>
        None,                   // 0
        UserToggled_0_1,        // 1
        UserToggled_1_0,        // 2
        UserToggled_1_1,        // 3
        UserToggled_0_0,        // 4
        AutoToggled_0_1,        // 5
        AutoToggled_1_0,        // 6
        AutoToggled_1_1,        // 7
        AutoToggled_0_0         // 8
    }

    public class SPC_Settings
    {
        public double CFD_LimitLow = -29.41;

        public double CFD_LimitHigh = 80f;

        public double CFD_ZCLevel = 9.83;

        public double CFD_Hold = 5f;

        public double TAC_Range = 50.03;

        public int TAC_Gain = 4;

        public double TAC_Offset = 6.67;

        public double TAC_LimitLow = 5.88;

        public double TAC_LimitHigh = 96.47;

        public int ADC_ResolutionIndex = 0;

        public int ADC_DitherRangeIndex = 0;

        public int ADC_CountIncrement = 1;

        public double SYNC_ZCLevel = -9.83;

        public int SYNC_FreqDivider = 1;

        public double SYNC_Threshold = -49.02;

        /// <summary>
        /// Starts as None, which is 0.
        /// </summary>
        public TriggerMode TriggerMode = TriggerMode.None;
    }
}
