using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using PeldaRa.Controls.General.Classes;
using Xunit;
using LibraryUnit = PeldaRa.Library.Math.Unit;

namespace PeldaRa.Tests.ControlsGeneral
{
    /// <summary>
    /// The enum helpers that unit lists and visibility converters run through.
    /// </summary>
    public class EnumerationsTests
    {
        [Flags]
        private enum Unit
        {
            [Description("nm")] Nanometer = 1,
            [ComVisible(false)] Pixel = 2,
            Wavenumber = 4,
        }

        [Fact]
        public void GetEnumDescription_GivesDescriptionElseName()
        {
            Assert.Equal("nm", Enumerations.GetEnumDescription(Unit.Nanometer));
            Assert.Equal("Wavenumber", Enumerations.GetEnumDescription(Unit.Wavenumber));
            // Combined or undefined values have no field of their own.
            Assert.Equal("Nanometer, Pixel", Enumerations.GetEnumDescription(Unit.Nanometer | Unit.Pixel));
            Assert.Equal("8", Enumerations.GetEnumDescription((Unit)8));
        }

        [Fact]
        public void GetEnumComVisibleAttribute_FalseOnlyWhereMarked()
        {
            Assert.False(Enumerations.GetEnumComVisibleAttribute(Unit.Pixel));
            Assert.True(Enumerations.GetEnumComVisibleAttribute(Unit.Wavenumber));
            Assert.True(Enumerations.GetEnumComVisibleAttribute((Unit)8));
        }

        /// <summary>
        /// The unit drop-down (UnitSelection of PeldaRa.Controls) lists Enum.GetValues of the library's Unit by
        /// GetEnumDescription; the EnumVisibilityConverter hides the units whose ComVisible is false.
        /// </summary>
        [Fact]
        public void UnitSelectionListsEachUnitOnceAndHidesManual()
        {
            Enum[] units = Enum.GetValues(typeof(LibraryUnit)).Cast<Enum>().ToArray();
            string[] labels = units.Select(PeldaRa.Library.Enumerations.GetEnumDescription).ToArray();
            Assert.Equal(units.Length, units.Distinct().Count());
            Assert.Equal(labels.Length, labels.Distinct().Count());
            Assert.Equal(new Enum[] { LibraryUnit.Manual }, units.Where(unit => !Enumerations.GetEnumComVisibleAttribute(unit)));
        }

        /// <summary>
        /// A calibration shown in relative wavenumbers is labelled with its unit's description
        /// (Calibration.GetAutoLabel, the graph's x-axis title).
        /// </summary>
        [Fact]
        public void RelativeWavenumberAutoLabelIsItsDescription()
        {
            Assert.Equal("cm-¹ rel", PeldaRa.Library.Enumerations.GetEnumDescription(LibraryUnit.relWavenumber));
        }
    }
}
