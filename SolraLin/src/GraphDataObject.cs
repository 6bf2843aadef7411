/*
 * Holds one chart point, a sample index and its intensity, for binding.
 */
using System;

namespace SolraLin
{
	public class GraphDataObject
	{
		double intensity = 0;
		int index = 0;
		public double Intensity { get => intensity; set => intensity = value; }
		public int Index { get => index; set => index = value; }
	}
}
