/*
 * Writes an Experiment holding IVT data with 512 points to XML text, reads that text into a new
 * Experiment, and checks that the data's type and point count survive.
 */
using System.IO;
using System.Xml;
using PeldaRa.Hardware.Setup;
using Xunit;

namespace PeldaRa.Tests.Core.Hardware
{
    /// <summary>
    /// The experiment data of a setup (Experiment.WriteXml and ReadXml).
    /// </summary>
    public class ExperimentTests
    {
        [Fact]
        public void IvtExperimentIsReadBack()
        {
            StringWriter text = new StringWriter();
            XmlTextWriter xmlOut = new XmlTextWriter(text);
            new Experiment(new ExperimentIVT(512)).WriteXml(xmlOut);
            // Flushing moves any buffered output into the StringWriter before its text is read
            // back.
            xmlOut.Flush();

            XmlTextReader xmlIn = new XmlTextReader(new StringReader(text.ToString()));
            xmlIn.MoveToContent();
            Experiment read = new Experiment();
            read.ReadXml(xmlIn);

            ExperimentIVT ivt = Assert.IsType<ExperimentIVT>(read.ExperimentData);
            Assert.Equal(512, ivt.NumPoints);
        }
    }
}
