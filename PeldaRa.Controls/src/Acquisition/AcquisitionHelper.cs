/*
 * Defines the states an acquisition can report, plus two event argument types with matching
 * handler delegates: one carries a selected Unit and the other a hardware Setup. Each delegate
 * receives only the argument object and no sender.
 */
using System;
using PeldaRa.Controls.Windows;
using PeldaRa.Library.Math;
using PeldaRa.Library.Tools;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Acquisition
{
    /// <summary>
    /// The members take the implicit values 0 to 4 in declared order, so None is the default value
    /// of an unset field.
    /// </summary>
    public enum AcquisitionState { None, InProgress, NewFrameAvailable, Finished, Error };

    //////////////////////////////////////////////////////////////////////

    public class UnitChangedEventArgs : EventArgs
    {
        public Unit SelectedUnit;

        public UnitChangedEventArgs(Unit unit)
        {
            SelectedUnit = unit;
        }
    }

    //////////////////////////////////////////////////////////////////////

    public delegate void UnitChangedEventHandler(UnitChangedEventArgs e);

    //////////////////////////////////////////////////////////////////////

    public class SetupChangedEventArgs : EventArgs
    {
        public PeldaRa.Hardware.Setup.Setup SelectedSetup;

        public SetupChangedEventArgs(PeldaRa.Hardware.Setup.Setup setup)
        {
            SelectedSetup = setup;
        }
    }

    //////////////////////////////////////////////////////////////////////

    public delegate void SetupChangedEventHandler(SetupChangedEventArgs e);

    //////////////////////////////////////////////////////////////////////
}
