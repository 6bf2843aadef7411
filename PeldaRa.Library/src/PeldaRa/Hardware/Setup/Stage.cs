using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Setup
{
    /// <summary>
    /// One spectrometer stage of a setup: which spectrometer (by HardwareID) and how it is set:
    /// grating, order, offset, mirror ports and slit widths. The setup stores these values as the
    /// parameters of the stage's "SpectrometerObject" entry in Objects.
    /// </summary>
    public class Stage
    {
        public Setup Parent = null;
        public string HardwareID = "";
        /// <summary>A stage of the excitation path (spectrometer used as light source).</summary>
        public bool IsExcistationStage = false;
        public Mode Mode = Mode.Additive;

        public int GratingIndex = 0;
        public int Order = 1;
        public double Offset = 0;
        public MirrorPosition MirrorEntranceState = MirrorPosition.Front;
        public MirrorPosition MirrorExitState = MirrorPosition.Front;
        public int SlitEntranceFrontValue = 0;
        public int SlitEntranceSideValue = 0;
        public int SlitExitFrontValue = 0;
        public int SlitExitSideValue = 0;
        public int FilterIndex = 0;
        public double CustomFocallength = 0;
        public double CustomInclusionAngle = 0;
        public double CustomDetectorAngle = 0;

        /// <summary>Position of the stage in its light path (detection or excitation), -1 without a parent.</summary>
        public int StageNumber
        {
            get
            {
                if (Parent == null) return -1;
                return IsExcistationStage ? Parent.UsedExcitationStages.IndexOf(this) : Parent.UsedStages.IndexOf(this);
            }
        }

        /// <summary>The configured spectrometer with this stage's HardwareID, or null.</summary>
        public Spectrometer.Spectrometer Spectrometer
        {
            get
            {
                if (PeldaRa.Library.Global.Hardware == null) return null;
                return PeldaRa.Library.Global.Hardware.GetSpectrometerByHardwareID(HardwareID);
            }
        }

        /// <summary>The entrance slit the entrance mirror selects.</summary>
        public Slit GetEntranceSlit()
        {
            Spectrometer.Spectrometer spec = Spectrometer;
            if (spec == null) return null;
            return MirrorEntranceState == MirrorPosition.Front ? spec.SlitEntranceFront : spec.SlitEntranceSide;
        }

        public Slit GetExitSlit()
        {
            Spectrometer.Spectrometer spec = Spectrometer;
            if (spec == null) return null;
            return MirrorExitState == MirrorPosition.Front ? spec.SlitExitFront : spec.SlitExitSide;
        }

        public int? GetEntranceSlitValue()
        {
            return MirrorEntranceState == MirrorPosition.Front ? SlitEntranceFrontValue : SlitEntranceSideValue;
        }

        public int? GetExitSlitValue()
        {
            return MirrorExitState == MirrorPosition.Front ? SlitExitFrontValue : SlitExitSideValue;
        }

        public void SetEntranceSlitValue(int value)
        {
            if (MirrorEntranceState == MirrorPosition.Front) SlitEntranceFrontValue = value; else SlitEntranceSideValue = value;
        }

        public void SetExitSlitValue(int value)
        {
            if (MirrorExitState == MirrorPosition.Front) SlitExitFrontValue = value; else SlitExitSideValue = value;
        }

        /// <summary>Takes the values stored in the stage's setup object; missing ones keep their value.</summary>
        internal void ReadParameters(Object obj)
        {
            GratingIndex = int.Parse(obj.GetValue("GratingIndex", GratingIndex.ToString()));
            Order = int.Parse(obj.GetValue("Order", Order.ToString()));
            Offset = XML.StringToDouble(obj.GetValue("Offset", XML.DoubleToString(Offset)));
            MirrorEntranceState = (MirrorPosition)XML.ConvertFromString(typeof(MirrorPosition), obj.GetValue("MirrorEntranceState", MirrorEntranceState.ToString()));
            MirrorExitState = (MirrorPosition)XML.ConvertFromString(typeof(MirrorPosition), obj.GetValue("MirrorExitState", MirrorExitState.ToString()));
            SlitEntranceFrontValue = int.Parse(obj.GetValue("SlitEntranceFrontValue", SlitEntranceFrontValue.ToString()));
            SlitEntranceSideValue = int.Parse(obj.GetValue("SlitEntranceSideValue", SlitEntranceSideValue.ToString()));
            SlitExitFrontValue = int.Parse(obj.GetValue("SlitExitFrontValue", SlitExitFrontValue.ToString()));
            SlitExitSideValue = int.Parse(obj.GetValue("SlitExitSideValue", SlitExitSideValue.ToString()));
            FilterIndex = int.Parse(obj.GetValue("FilterIndex", FilterIndex.ToString()));
            CustomFocallength = XML.StringToDouble(obj.GetValue("CustomFocallength", XML.DoubleToString(CustomFocallength)));
            CustomInclusionAngle = XML.StringToDouble(obj.GetValue("CustomInclusionAngle", XML.DoubleToString(CustomInclusionAngle)));
            CustomDetectorAngle = XML.StringToDouble(obj.GetValue("CustomDetectorAngle", XML.DoubleToString(CustomDetectorAngle)));
        }
    }
}
