/*
 * Enumerations for general designer objects: mirror layouts by their number of inputs and outputs,
 * the general object kinds, and a two-valued state.
 */
using System.ComponentModel;
using System.Windows;


using PeldaRa.Designer.Classes;

namespace PeldaRa.Designer.Objects
{
	public enum GeneralMirrorType
	{
		Mirror_1in2Out,
		Mirror_2in1Out,
		Mirror_2in2Out
	}

    public enum GeneralType
    {
        FluoroVista,
        MirrorFixed,
        Mirror,
        Bypass,
        Box,
        BoxBright,
        Pipe,
        BeamExpander,
        Sample,
        Text,
        BeamSplitter,
        Reflector
    }

    public enum GeneralState
    {
        State1,
        State2
    }
}
