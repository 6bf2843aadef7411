/*
 * Lists the microscope-side object kinds, including two connection box variants.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using PeldaRa.Designer.Classes;

namespace PeldaRa.Designer.Objects
{
	public enum MicroscopeType
	{
		Microscope,
		RamanBox,
		ConnectionBox,
		ConnectionBox2
	}
}
