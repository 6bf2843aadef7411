/*
 * Checks that unchecking a node in the lamp's tree view model disables the matching line once the
 * tree is written back.
 */
using System.Collections.Generic;
using PeldaRa.PlugIns.Settings.OffsetSearch;
using Xunit;

namespace PeldaRa.Tests.SetupSystem
{
    /// <summary>
    /// The calibration lamp of the offset search (Setup.System): the check box tree written back to its lines.
    /// </summary>
    public class CalibLampTests
    {
        [Fact]
        public void LineUncheckedInTheTreeIsDisabledWhenItsGroupHasAHiddenLine()
        {
            CalibLampGroup group = new CalibLampGroup { Name = "Ne", IsEnabled = true };
            group.Items.Add(new CalibLampItem { Name = "hidden", IsVisible = false, IsEnabled = true });
            group.Items.Add(new CalibLampItem { Name = "a", IsEnabled = true });
            group.Items.Add(new CalibLampItem { Name = "b", IsEnabled = true });
            CalibLamp lamp = new CalibLamp();
            lamp.Groups.Add(group);

            // The tree is expected to list only visible lines, so Children[1] is line b, not a:
            // the hidden line shifts the item index by one.
            List<TreeViewModel> tree = lamp.GetTreeViewModels();
            tree[0].Children[1].IsChecked = false;
            lamp.UpdateFromTreeViewModels(tree);

            // The hidden line keeps its enabled state.
            Assert.True(group.Items[0].IsEnabled);
            Assert.True(group.Items[1].IsEnabled);
            Assert.False(group.Items[2].IsEnabled);
        }
    }
}
