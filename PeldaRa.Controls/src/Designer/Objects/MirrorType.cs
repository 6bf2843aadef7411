/*
 * Lists the external mirror layouts, named by their numbers of inputs and outputs.
 */
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;

using PeldaRa.Designer.Classes;

namespace PeldaRa.Designer.Objects
{
    public enum MirrorType
    {
        Extern_1in2Out,
        Extern_2in1Out,
        Extern_2in2Out
    }
}
