/*
 * Event argument classes, each carrying one changed unit value in a public Unit field set by its
 * constructor; the classes differ only in the unit type they hold.
 */
using System;
namespace PeldaRa.Controls.Editors
{
	public class UnitChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Holds the Unit type from PeldaRa.Library.Math.
		/// </summary>
		public PeldaRa.Library.Math.Unit Unit;

		public UnitChangedEventArgs(PeldaRa.Library.Math.Unit unit)
		{
			this.Unit = unit;
		}
	}

	public class PositionUnitChangedEventArgs : System.EventArgs
	{
		public PositionUnit Unit;

		public PositionUnitChangedEventArgs(PositionUnit unit)
		{
			this.Unit = unit;
		}
	}

	public class TimeUnitChangedEventArgs : System.EventArgs
	{
		public TimeUnit Unit;

		public TimeUnitChangedEventArgs(TimeUnit unit)
		{
			this.Unit = unit;
		}
	}

	public class TimeUnitShortTimeChangedEventArgs : System.EventArgs
	{
		public TimeUnitShortTime Unit;

		public TimeUnitShortTimeChangedEventArgs(TimeUnitShortTime unit)
		{
			this.Unit = unit;
		}
	}
}
