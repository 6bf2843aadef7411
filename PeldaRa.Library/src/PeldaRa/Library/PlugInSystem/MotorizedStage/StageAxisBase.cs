/*
 * Provides the default behaviour of one stage axis, which concrete axes override. Motion, homing,
 * trigger and capability members return fixed success or not-available values, so an axis that
 * overrides nothing answers true to every command without moving. Each axis is linked to its
 * owning stage through parent, which StageBase.Init fills in. Setting PositionInMillimeter on the
 * base class only asks that stage to publish its current position.
 */
using Newtonsoft.Json;

namespace PeldaRa.Library.PlugInSystem.MotorizedStage
{
	public class StageAxisBase
	{
		/// <summary>
		/// Set by StageBase.Init for each axis the stage exposes. While it is null, the position
		/// setter does nothing.
		/// </summary>
		public StageBase parent = null;

		public double OffsetInMicrons = 0;
		public bool UseBacklash = false;

		public StageAxisBase()	{	IsAvailable = true;	}

		public StageAxisBase(string name, string controllerName)
		{
			Name = name;
			ControllerName = controllerName;
			IsAvailable = true;
		}

		public virtual bool IsAvailable { get; set; }

		public virtual bool CanSetToZero
		{
			get { return true; }
		}

		public string Name { get; set; }

		public string ControllerName { get; set; }

		public virtual double Speed
		{
			set { }
		}

		public virtual double DefaultSpeed
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Position of the device
		/// In millimeters
		/// </summary>
        [JsonIgnoreAttribute]
		public virtual double? PositionInMillimeter
		{
			// The base getter yields NaN inside a non-null double?, so HasValue is true even
			// though no position is known.
			get { return double.NaN; }
			set	{if (parent != null) parent.PositionChanged();}
		}


		public virtual bool IsServoModeAvailable { get { return false; } }
		public virtual bool ServoMode { set { } }

		public virtual bool IsLimitSwitchAvailable { get { return false; } }

		public virtual MicroscopeAxisUnit UsedUnit
		{
			get { return MicroscopeAxisUnit.microm; }
		}
		public virtual double StepValue1
		{
			get { return 0.050; }
		}

		public virtual double StepValue2
		{
			get { return 1; }
		}

		public virtual double StepValue3
		{
			get { return 10; }
		}
		public virtual bool Home()
		{
			return true;
		}


		public virtual bool Stop()
		{
			return true;
		}


		public virtual bool Here(double position = 0)
		{
			return true;
		}

		public virtual bool MoveToPosition(double position)
		{
			return true;
		}

		public virtual bool StartMoveToPositionInMillimeter(double position)
		{
			return true;
		}

		public virtual bool IsAxisMoving { get { return false; } }

		public virtual bool CheckPosition(double position)
		{
			return true;
		}

		public virtual bool StartTriggerMode(double distance)
		{
			return true;
		}


		public virtual bool ClearTriggerMode()
		{
			return true;
		}

		/// <summary>
		/// Axis can use a joystick?
		/// </summary>
		public virtual bool CanHandleJoystick { get { return false; } }
		/// <summary>
		/// set or get if this axis should listen for joystick events
		/// </summary>
		public virtual bool IsJoyStickEnabled { get; set; }
	}
}
