/*
 * Holds one detected extremum: its kind, pixel index, value and three difference figures that stay
 * NaN until set. ToString joins every field with semicolons.
 */
using System;


namespace PeldaRa.Document
{
	public class MinMaxItem
	{
		#region Construction

		public MinMaxItem()
		{
		}
		#endregion

		#region Member
		public MinMaxType Type	 		= MinMaxType.Unknown;
		public int PixelPosition		= 0;
		public double Value				= 0.0;
		public double diffLeft 			= double.NaN;
		public double diffRight 		= double.NaN;
		public double maxDiff 			= double.NaN;
		#endregion

		#region Funktionen
		public string ToString()
		{
			return Type.ToString()+";"+PixelPosition.ToString()+";"+Value.ToString()+
				";"+this.diffLeft.ToString()+";"+this.diffRight.ToString()+";"+this.maxDiff.ToString();
		}
		#endregion
	}
}
