/*
 * Lists the power board object kinds, numbered 0 to 9.
 */
namespace PeldaRa.Designer.Objects
{
    public enum PowerBoardObjectType
    {
        None = 0,
        /// <summary>
        /// Each value is 39 below the matching PB_ member of ItemTypes; for example, Motor_Align is
        /// 6 and PB_Motor_Align is 45.
        /// </summary>
        Motor_Rotarystage = 1,
        Motor_Linearstage = 2,
        Motor_Polarizer = 3,
        Motor_ND_Filterwheel = 4,
        Motor_ND_Linear = 5,
        Motor_Align = 6,

        Mirror = 7,
        Shutter = 8,
        LaserSafetyShutter = 9,
    }
}
