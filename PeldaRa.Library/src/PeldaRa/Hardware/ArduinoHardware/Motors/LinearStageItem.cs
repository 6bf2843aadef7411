/*
 * One of four preset slots of a linear stage, read from and written to the controller as text
 * commands through the parent configuration's port. Slot n uses string register 2n+1 for
 * availability, 2n+2 for its name and stored position n, which leaves string register 0 for the
 * stage name.
 */
using System;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
	{
	public class LinearStageItem
		{
		public int Index = 0;
		public bool IsAvailable = false;
		public string Name = "";
		public int Position = 0;

		public LinearStageItem(int index)
			{
			Index = index;
			}

		public bool FromController(LinearStage stage)
			{
			try
				{
				string result;
				// Example: Index 2 gives code 5 for availability, then 6 for the name.
				int code = Index * 2 + 1;
				result = stage.ParentControl.port.Command(stage.Number + ".string " + code.ToString() + " ?", "\r", 500, 0);
				// A reply that is not "True" or "False" leaves the slot unavailable.
				if (!bool.TryParse(result, out IsAvailable)) IsAvailable = false;
				code++;
				Name = stage.ParentControl.port.Command(stage.Number + ".string " + code.ToString() + " ?", "\r", 500, 0);
				// If this parse throws, false is returned, but IsAvailable and Name already hold
				// the new replies.
				Position = int.Parse(stage.ParentControl.port.Command(stage.Number + ".storedposition " + Index.ToString() + " ?", "\r", 500, 0));
				return true;
				}
			catch
				{
				return false;
				}
			}

		public bool ToController(LinearStage stage)
			{
			try
				{
				string result;
				int code = Index * 2 + 1;
				result = stage.ParentControl.port.Command(stage.Number + ".string " + code.ToString() + " " + IsAvailable.ToString(), "ok", 500, 0);
				result = stage.ParentControl.port.Command(stage.Number + ".string " + (code+1).ToString() + " " + Name, "ok", 500, 0);
				// Replies are discarded; an exception at any step returns false, and the writes
				// sent before it stay applied.
				result = stage.ParentControl.port.Command(stage.Number + ".storedposition " + Index.ToString() + " " + Position.ToString(), "ok", 500, 0);
				return true;
				}
			catch
				{
				return false;
				}
			}
		}
	}
