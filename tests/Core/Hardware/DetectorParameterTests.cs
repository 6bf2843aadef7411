using System.Collections.Generic;
using PeldaRa.Hardware.Detector;
using Xunit;

namespace PeldaRa.Tests.Core.Hardware
{
    /// <summary>
    /// A detector parameter goes into the document's detector group under its type's name, with
    /// a cycle-buffer or acquisition mode written as the member's name (Parameter.ValueAsString).
    /// </summary>
    public class DetectorParameterTests
    {
        [Fact]
        public void ParameterIsWrittenUnderTheEnumsOwnNames()
        {
            Parameter cycleBuffer = new Parameter { Type = eParameters.ExposureCycleBufferMode, Value = CycleBufferMode.OVERWRITE };
            Parameter acquisition = new Parameter { Type = eParameters.DataAcquisitionMode, Value = eAcquisitionMode.Spectroscopy };

            Assert.Equal("ExposureCycleBufferMode", cycleBuffer.Type.ToString());
            Assert.Equal("OVERWRITE", cycleBuffer.ValueAsString);
            Assert.Equal("DataAcquisitionMode", acquisition.Type.ToString());
            Assert.Equal("Spectroscopy", acquisition.ValueAsString);
        }

        [Fact]
        public void RegionsOfInterestAreWrittenAsTheirText()
        {
            List<RegionDefinition> regions = new List<RegionDefinition> { new RegionDefinition(0, 99, 1, 0, 9, 10) };
            Parameter roi = new Parameter { Type = eParameters.ExposureRegionOfInterests, Value = regions };

            Assert.Equal(regions, RegionDefinition.ParseList(roi.ValueAsString));
        }
    }
}
