/*
 * Flags for which ends of a line carry arrows; Both combines Start and End.
 */
using System;
using System.Windows;

namespace Petzold.Media2D
{
    [Flags]
    public enum ArrowEnds
    {
        None  = 0x0,
        Start = 0x1,
        End   = 0x2,
        Both  = Start | End
    }
}
