/*
 * Two-state laser safety flag, with On as the zero default.
 */
using System.Windows;

namespace PeldaRa.Hardware
{
    public enum eLaserSafetyState { On, Off }
}
