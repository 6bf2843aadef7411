/*
 * Registers five analysis views with the host's plugin system; each call to main hands a newly
 * created instance of each to AnalysisDataView.Register.
 */
using PeldaRa.Library.PlugInSystem;

namespace Analysis.DataView
{
    public class TestClass : PlugInBaseRegister
    {
        public void main()
        {
            PeldaRa.Library.PlugInSystem.AnalysisDataView.Register(new Analysis.DataView.Integral.Class());
            PeldaRa.Library.PlugInSystem.AnalysisDataView.Register(new Analysis.DataView.Peakshift_Parabolic.Class());
            PeldaRa.Library.PlugInSystem.AnalysisDataView.Register(new Analysis.DataView.Peakshift_CurveFit.Class());
            PeldaRa.Library.PlugInSystem.AnalysisDataView.Register(new Analysis.DataView.Ratio.Class());
            PeldaRa.Library.PlugInSystem.AnalysisDataView.Register(new Analysis.DataView.HightMap.Class());
        }
    }
}
