/*
 * Info is written by ToString and parsed back by FromString. It is a tree of named groups and
 * items, each carrying a visibility flag. A string cut off partway, or an empty string, gives an
 * empty Info instead of an exception.
 */
using PeldaRa.Document.Serializable;
using Xunit;

namespace PeldaRa.Tests.Core.DocumentFiles
{
    /// <summary>The document and file info, which every document format stores as Info.ToString.</summary>
    public class InfoTests
    {
        [Fact]
        public void InfoStringComesBackEqual()
        {
            Info info = new Info();
            Group detector = info.AddGroup("Detector");
            detector.AddItem("No_of_Frames", "5", true);
            detector.AddGroup("High_Voltage", false).AddItem("Volt", "1200", false);
            info.AddGroup("Experiment").AddItem("Mode", "Line Scan X");

            Info read = Info.FromString(info.ToString());

            Assert.Equal("5", read.GetItem("Detector", "No_of_Frames").Value);
            // High_Voltage is the only subgroup of Detector and was added with false. Its flag and
            // its item's false flag must both survive the string form.
            Group hv = read.ByName("Detector", false).Groups[0];
            Assert.False(hv.IsVisible);
            Assert.False(hv.Items[0].IsVisible);
            Assert.Equal("1200", hv.GetItemValue("Volt"));
            Assert.Equal("Line Scan X", read.ByName("Experiment", false).GetItemValue("Mode"));
            // Looking up a group name that was never added gives null.
            Assert.Null(read.ByName("Setup", false));
        }

        [Fact]
        public void DamagedInfoStringGivesEmptyInfo()
        {
            string text = "{\"Groups\":[{\"Name\":";
            Assert.True(Info.FromString(text).IsEmpty);
            Assert.True(Info.FromString("").IsEmpty);
        }
    }
}
