/*
 * Settings panel for a rotary stage that only stores a reference to the stage control it was
 * opened for.
 */
using System.Windows.Controls;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Net.Sockets;
using VistaControl.Diagnostics;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
	{
	public partial class RotaryStageSettings : UserControl
		{
		[JsonIgnore]
		public RotaryStage Parent = null;

		public RotaryStageSettings(RotaryStage parent)
			{
			this.InitializeComponent();
			Parent = parent;
			}
		}
	}
