using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using PeldaRa.Controls.General.Classes;
using Xunit;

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
    }
}
