/*
 * Numbers the XCiteType values 0 to 9, each with display text in its Description attribute, and
 * uses Any (0xFFFF) for an undefined type.
 */
using System;
using System.ComponentModel;
namespace etc
{
    /// <summary>
    /// The Int32 base fixes the underlying size at four bytes.
    /// </summary>
    public enum XCiteType : Int32
    {
        [Description("120PC")]
        XC_120PC = 0,
        [Description("exacte")]
        XC_exacte = 1,
        [Description("120LED")]
        XC_120LED = 2,
        [Description("110LED")]
        XC_110LED = 3,
        [Description("mini")]
        XC_mini = 4,
        [Description("XYLIS")]
        XC_XYLIS = 5,
        [Description("XR210")]
        XC_XR210 = 6,
        [Description("XLED1")]
        XC_XLED1 = 7,
        [Description("XT600")]
        XC_XT600 = 8,
        [Description("XT900")]
        XC_XT900 = 9,
        [Description("<Undefined Type>")]
        Any = 0xFFFF
    };
}
