using System;
using System.Linq;

namespace PeldaRa.Library.Hardware
{
	/// <summary>
	/// This class makes usage easier with different motor - types like PeldaRa MotorDriver or Thorlabs motors
	/// </summary>
    public class MotorObject
    {
		internal PeldaRa.Hardware.ArduinoHardware.Motor arduinoMot = null;
		internal BRARARIO.Hardware.PowerBoard.Devices.Motor pbMot;


		/// <summary>
		/// Find a motor by name. For Thorlabs motors without a stage the name from Ctrl 1.x can be used. For Olympus motors or Rotary stages teh name from the Power-Board settings
		/// </summary>
		/// <param name="name">the device name</param>
		/// <returns>Returns a MotorObject or null</returns>
		public static MotorObject ByName(string name)
		{
			MotorObject mot = new MotorObject();
			mot.arduinoMot = Global.application.Hardware.GetMotorByName(name);
			if (mot.arduinoMot != null) return mot;

			// A motor from the first lookup wins; PowerBoard motors are searched only when no
			// motor with that name is found there, and the first one with a matching name is
			// taken.
			mot.pbMot = Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(motor => motor.Name == name);
			if (mot.pbMot != null) return mot;

			return null;
		}

		/// <summary>
		/// Find a motor by device name. For Thorlabs motors without a stage the name from Ctrl 1.x can be used. For Olympus motors or Rotary stages the name from the Power-Board settings
		/// </summary>
		/// <param name="arduinoName">the device name of the motor from Ctrl 1.x</param>
		/// <param name="powerboardName">the device name of the motor from Power Board</param>
		/// <param name="powerBoardMotorType">the type of the motor from Power Board</param>
		/// <returns>Returns a MotorObject or null</returns>
		public static MotorObject ByName(string arduinoName, string powerboardName, BRARARIO.Hardware.PowerBoard.Classes.MotorType powerBoardMotorType)
		{
			MotorObject mot = new MotorObject();
			mot.arduinoMot = Global.application.Hardware.GetMotorByName(arduinoName);
			if (mot.arduinoMot != null) return mot;

			// On the PowerBoard a motor must match both the name and the motor type.
			mot.pbMot = Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(motor => motor.Name == powerboardName && motor.GetMotorType() == powerBoardMotorType);
			if (mot.pbMot != null) return mot;

			return null;
		}

		public bool OpenConnection()
		{
			try
			{
				// Only the first kind of motor with a parent needs a connection opened; PowerBoard
				// motors, and motors without a parent, report success without any action.
				if ((arduinoMot != null) && (arduinoMot.parent != null))
				{
					return arduinoMot.parent.Open();
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public string GetHardwareID()
		{
			try
			{
			  	if (arduinoMot != null)
				{
					return arduinoMot.GetHardwareID();
				}
				if (pbMot != null)
				{
					return pbMot.GetCompleteID();
				}
			}
			catch (Exception)
			{

			}
			return "";
		}

		public bool MoveToHome()
		{
			try
			{ 
			   	if (arduinoMot != null)
				{
					arduinoMot.Home();
					return true;
				}
				if (pbMot != null)
				{
					pbMot.Home(true);
					return true;
				}
			}
			catch (Exception)
			{

			}
			return false;
		}

		public int? GetPosition()
		{
			try
			{ 
				if (arduinoMot != null)
				{
					return arduinoMot.ReadPosition();
				}
				if (pbMot != null)
				{
					double? val = pbMot.GetPosition();
					// The PowerBoard position is truncated toward zero to an int, e.g. 12.9
					// becomes 12.
					return (val != null) ? (int)val : (int?)null;
				}
			}
			catch (Exception)
			{

			}
			return null;
		}

		public bool MoveToPosition(int position)
		{
			try
			{
				if (arduinoMot != null)
				{
					return arduinoMot.SetPosition(position);
				}
				if (pbMot != null)
				{
					return pbMot.MoveTo(position, true);
				}
			}
			catch (Exception)
			{

			}
			return false;
		}

		public bool SavePosition(int index, int position)
		{
			try
			{
				// set specific rotary-cassette filter position
				if (arduinoMot != null)
				{				
					// Only indices 0 to 7 map to a stored position; any other index stores nothing
					// but still returns true.
					if(index == 0) arduinoMot.Position1 = position;
                    else if(index == 1) arduinoMot.Position2 = position;
                    else if(index == 2) arduinoMot.Position3 = position;
                    else if(index == 3) arduinoMot.Position4 = position;
                    else if(index == 4) arduinoMot.Position5 = position;
                    else if(index == 5) arduinoMot.Position6 = position;
                    else if(index == 6) arduinoMot.Position7 = position;
                    else if(index == 7) arduinoMot.Position8 = position;
					
					
				}
				else if (pbMot != null)
				{
					// On PowerBoard stages an index out of the positions array throws and returns
					// false; other PowerBoard motor types store nothing but still return true.
					if (pbMot is BRARARIO.Hardware.PowerBoard.Devices.MotorRotaryStage)
						((BRARARIO.Hardware.PowerBoard.Devices.MotorRotaryStage)pbMot).Settings.Positions[index] = position;
					else if (pbMot is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)
						((BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)pbMot).Settings.Positions[index] = position;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
