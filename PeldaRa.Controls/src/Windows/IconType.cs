/*
 * Lists icon kinds with explicit values 0 to 8. None is 0, which is also the default.
 */
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Windows
{
    public enum IconType
    {
        None = 0x0,
        Asterix = 0x1,
        Error = 0x2,
        Exclamation = 0x3,
        Hand = 0x4,
        Information = 0x5,
        Question = 0x6,
        Shield = 0x7,
        Warning = 0x8
    }
}
