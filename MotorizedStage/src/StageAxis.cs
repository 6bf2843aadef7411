/*
 * Drives one stage axis, named X, Y or Z, through the Tango controller library for a Stage parent,
 * converting millimetre positions and speeds to controller units. Controller calls are made under
 * the parent's lockObject with the parent's id, so axes sharing one controller don't interleave
 * calls. The name picks both the Tango axis enum and the per-axis settings (factor, limit switch,
 * closed-loop mode, unit) read from the parent's Settings. In demo mode most members skip the
 * hardware and work from the cached position field, which hardware reads also refresh.
 */
using System;
using System.Linq;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace MotorizedStage
{
    public class StageAxis : StageAxisBase
    {
        #region Constructors
        public StageAxis()
        {
        }

        /// <summary>
        /// Factor is copied from the settings only when parent is already non-null here. Otherwise,
        /// and for any name other than X, Y or Z, it stays 0 until assigned.
        /// </summary>
        public StageAxis(string name, string controllerName)
        {
            Name = name;
            ControllerName = controllerName;

            if (parent == null)
                return;

            switch (Name)
            {
                case "X":
                    Factor = StageParent.Settings.xFactor;
                    break;
                case "Y":
                    Factor = StageParent.Settings.yFactor;
                    break;
                case "Z":
                    Factor = StageParent.Settings.zFactor;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Properties
        private Stage StageParent
        {
            get
            {
                return (Stage)parent;
            }
        }

        /// <summary>
        /// Any name other than X, Y or Z maps to Tango.eAxis.X.
        /// </summary>
        private Tango.eAxis AxisFromName
        {
            get
            {
                switch (Name)
                {
                    case "X":
                        return Tango.eAxis.X;
                    case "Y":
                        return Tango.eAxis.Y;
                    case "Z":
                        return Tango.eAxis.Z;
                    default:
                        return Tango.eAxis.X;
                }
            }
        }

        /// <summary>
        /// Scale between millimetres and controller units: positions are multiplied by it when sent
        /// and divided by it when read back.
        /// </summary>
        public double Factor
        {
            get;
            set;
        }

        public double JoystickSpeed
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Divides the requested speed by the pitch the controller reports for this axis; for
        /// example, 5 with a pitch of 2.5 sends 2. The pitches start at 1, so the division has a
        /// value even if the read leaves them unchanged. A nonzero return code is posted through
        /// the parent's message, with the code appended in brackets.
        /// </summary>
        public override double Speed
        {
            set
            {
                if (parent.IsDemoMode == false && parent.IsOpen)
                {
                    int a = 0;

                    double x_e_pitch, y_e_pitch, z_e_pitch, t_e_pitch;
                    x_e_pitch = y_e_pitch = z_e_pitch = t_e_pitch = 1;
                    lock (StageParent.lockObject)
                    {
                        Tango.LSX_GetPitch(StageParent.id, ref x_e_pitch, ref y_e_pitch, ref z_e_pitch, ref t_e_pitch);
                    }

                    lock (StageParent.lockObject)
                    {
                        switch (Name)
                        {
                            case "X":
                                a = Tango.SetVelSingleAxis(StageParent.id, AxisFromName, value / x_e_pitch);
                                break;
                            case "Y":
                                a = Tango.SetVelSingleAxis(StageParent.id, AxisFromName, value / y_e_pitch);
                                break;
                            case "Z":
                                a = Tango.SetVelSingleAxis(StageParent.id, AxisFromName, value / z_e_pitch);
                                break;
                            default:
                                // An unrecognised name returns with no velocity call and no
                                // message.
                                return; // wrong name
                        }
                    }

                    if (a != 0)
                        parent.SetMessage(Tango.GetErrorMessage(a) + " (" + a.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// The default speed is whatever JoystickSpeed was set to.
        /// </summary>
        public override double DefaultSpeed
        {
            get
            {
                return JoystickSpeed;
            }
        }

        /// <summary>
        /// Cached position in millimetres, held before the offset is removed. Demo mode returns it
        /// as is. It is updated by successful hardware reads, by the setter in demo mode or when a
        /// move throws, and by Here.
        /// </summary>
        internal double? position = 0;
        /// <summary>
        /// Returns null when there is no parent or when the controller read returns a nonzero code.
        /// Otherwise the raw value is divided by Factor and the offset is subtracted after
        /// converting µm to mm and dividing by Factor.
        /// </summary>
        public override double? PositionInMillimeter
        {
            get
            {
                double a;

                if (parent != null)
                {
                    if (parent.IsDemoMode)
                    {
                        return position;
                    }

                    a = 0;
                    lock (StageParent.lockObject)
                    {
                        if (Tango.GetPosSingleAxis(StageParent.id, AxisFromName, ref a) == 0)
                        {
                            // Example: raw 20 with Factor 2 gives 10, which is cached. An offset
                            // of 500 µm then returns 9.75.
                            a = a / Factor;
                            position = a;
                            a = a - (OffsetInMicrons / 1000 / Factor);
                            return a;
                        }
                    }
                    return null;
                }
                return null;
            }

            // Inverse of the getter: millimetres times Factor plus offset/1000. For example, 10 mm
            // with Factor 2 and a 500 µm offset sends 20.5, which the getter reads back as 20.5/2
            // − 0.25 = 10.
            set
            {
                if (parent == null)
                    return;

                if (parent.IsDemoMode)
                {
                    position = value;
                }
                else
                {
                    try
                    {
                        lock (StageParent.lockObject)
                        {
                            double pos = (double)value;
                            pos = pos * Factor;
                            pos = pos + (OffsetInMicrons / 1000);

                            // With backlash on and a target below the last commanded one, the axis
                            // first moves to the target minus BacklashValue/1000, so the final
                            // move approaches from below. For example, last 20, target 15 and
                            // BacklashValue 100 give a first move to 14.9.
                            if (UseBacklash == true)
                            {
                                if (oldPosition != double.NaN)
                                {
                                    if (oldPosition > pos) // move in plus
                                    {
                                        Tango.MoveAbsSingleAxis(StageParent.id, AxisFromName, pos - ((double)StageParent.Settings.BacklashValue / 1000), true);
                                    }
                                }
                            }
                            // Stores the target in controller units (after Factor and offset), the
                            // form the next backlash comparison needs.
                            oldPosition = pos;

                            // Passes true as the last argument, where
                            // StartMoveToPositionInMillimeter passes false.
                            Tango.MoveAbsSingleAxis(StageParent.id, AxisFromName, pos, true);
                        }
                        // The base setter is reached only when the controller calls don't throw.
                        // If they throw, only the cache is updated.
                        base.PositionInMillimeter = value;
                    }
                    catch
                    {
                        position = value;
                    }
                }
            }
        }

        /// <summary>
        /// Last commanded target in controller units. While it is NaN, the &gt; comparison in the
        /// setter is false, so the first move after construction skips the backlash step.
        /// </summary>
        private double oldPosition = double.NaN;

        /// <summary>
        /// Applies the same Factor and offset conversion as the position setter, but with no
        /// backlash step. It still records oldPosition, so a later setter call compares against
        /// this target. It returns false only when a call throws.
        /// </summary>
        public override bool StartMoveToPositionInMillimeter(double position)
        {
            if (parent.IsDemoMode)
            {
                return true;
            }

            try
            {
                lock (StageParent.lockObject)
                {
                    double pos = position;
                    pos = pos * Factor;
                    pos = pos + (OffsetInMicrons / 1000);

                    oldPosition = pos;

                    Tango.MoveAbsSingleAxis(StageParent.id, AxisFromName, pos, false);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The axis counts as moving when the controller's status string for it contains "M". Any
        /// exception reads as not moving.
        /// </summary>
        public override bool IsAxisMoving
        {
            get
            {
                if (parent.IsDemoMode)
                {
                    return false;
                }

                try
                {
                    lock (StageParent.lockObject)
                    {
                        string s = Tango.GetStatusAxis(StageParent.id, AxisFromName);
                        return s.Contains("M");
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True only for the Available setting. Any other setting value, or an unknown name, gives
        /// false.
        /// </summary>
        public override bool IsLimitSwitchAvailable
        {
            get
            {
                switch (Name)
                {
                    case "X":
                        if (StageParent.Settings.xLimitSwitch == MicroscopeLimitSwitchType.Available)
                        {
                            return true;
                        }
                        break;
                    case "Y":
                        if (StageParent.Settings.yLimitSwitch == MicroscopeLimitSwitchType.Available)
                        {
                            return true;
                        }
                        break;
                    case "Z":
                        if (StageParent.Settings.zLimitSwitch == MicroscopeLimitSwitchType.Available)
                        {
                            return true;
                        }
                        break;
                    default:
                        break;
                }
                return false;
            }
        }

        public override bool IsServoModeAvailable
        {
            get
            {
                switch (Name)
                {
                    case "X":
                        return StageParent.Settings.xClosedLoopMode;
                    case "Y":
                        return StageParent.Settings.yClosedLoopMode;
                    case "Z":
                        return StageParent.Settings.zClosedLoopMode;
                    default:
                        break;
                }
                return false;
            }
        }

        public override MicroscopeAxisUnit UsedUnit
        {
            get
            {
                switch (Name)
                {
                    case "X":
                        return StageParent.Settings.xUnit;
                    case "Y":
                        return StageParent.Settings.yUnit;
                    case "Z":
                        return StageParent.Settings.zUnit;
                    default:
                        break;
                }
                // Unknown names fall back to the base class's unit.
                return base.UsedUnit;
            }
        }

        /// <summary>
        /// When the axis's limit-switch setting is None, posts a message and returns true without
        /// moving. Otherwise it calibrates and clears the position, passing 1, 2 or 4 for X, Y or
        /// Z. Tango return codes are not inspected; only an exception yields false, with its
        /// message posted.
        /// </summary>
        public override bool Home()
        {
            try
            {
                MicroscopeLimitSwitchType limitSwitch = MicroscopeLimitSwitchType.None;
                MicroscopeAxisUnit unit = 0;

                if (parent.IsDemoMode)
                    return true;

                lock (StageParent.lockObject)
                {
                    switch (Name)
                    {
                        case "X":
                            limitSwitch = StageParent.Settings.xLimitSwitch;
                            if (limitSwitch == MicroscopeLimitSwitchType.None)
                            {
                                parent.SetMessage("Axis " + Name + " homing not possible! No Limit-Switches defined!");
                                return true;
                            }
                            unit = StageParent.Settings.xUnit;

                            Tango.CalibrateEx(StageParent.id, 1);
                            Tango.ClearPos(StageParent.id, 1);
                            break;
                        case "Y":
                            limitSwitch = StageParent.Settings.yLimitSwitch;
                            if (limitSwitch == MicroscopeLimitSwitchType.None)
                            {
                                parent.SetMessage("Axis " + Name + " homing not possible! No Limit-Switches defined!");
                                return true;
                            }
                            unit = StageParent.Settings.yUnit;

                            Tango.CalibrateEx(StageParent.id, 2);
                            Tango.ClearPos(StageParent.id, 2);
                            break;
                        case "Z":
                            limitSwitch = StageParent.Settings.zLimitSwitch;
                            if (limitSwitch == MicroscopeLimitSwitchType.None)
                            {
                                parent.SetMessage("Axis " + Name + " homing not possible! No Limit-Switches defined!");
                                return true;
                            }
                            unit = StageParent.Settings.zUnit;

                            Tango.CalibrateEx(StageParent.id, 4);
                            Tango.ClearPos(StageParent.id, 4);
                            break;
                        default:
                            break;
                    }                    
                }
                // An unrecognised name also reaches this message, without any calibration.
                parent.SetMessage("Axis " + Name + " finished homing!");
                return true;
            }
            catch (Exception ex)
            {
                parent.SetMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Not gated by demo mode, so it calls the controller even then. StopAxes takes only the
        /// controller id, with no axis argument.
        /// </summary>
        public override bool Stop()
        {
            lock (StageParent.lockObject)
            {
                if (Tango.StopAxes(StageParent.id) == 0) 
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the cached position first, even in demo mode. It then calls the parent's Here with
        /// this axis's offset in mm and null for the other two axes. The position argument only
        /// feeds the cache, and the method returns true.
        /// </summary>
        public override bool Here(double position = 0)
        {
            this.position = position;
            if (parent.IsDemoMode)
                return true;

            lock (StageParent.lockObject)
            {
                switch (Name)
                {
                    case "X":
                        StageParent.Here(OffsetInMicrons / 1000, null, null);
                        break;
                    case "Y":
                        StageParent.Here(null, OffsetInMicrons / 1000, null);
                        break;
                    case "Z":
                        StageParent.Here(null, null, OffsetInMicrons / 1000);
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike the position setter, sends the value unchanged, with no Factor, offset or
        /// backlash applied.
        /// </summary>
        public override bool MoveToPosition(double position)
        {
            if (parent.IsDemoMode)
                return true;

            lock (StageParent.lockObject)
            {
                if (Tango.MoveAbsSingleAxis(StageParent.id, AxisFromName, position, true) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Polls the read-back with no delay for up to 2 seconds and succeeds when it lies within
        /// 0.01 of the target. A failed read ends the loop at once with false. The target is
        /// compared against the offset-corrected millimetre value.
        /// </summary>
        public override bool CheckPosition(double position)
        {
            DateTime end = DateTime.Now.AddSeconds(2);

            while (DateTime.Now < end)
            {
                if (!PositionInMillimeter.HasValue) return false;

                if (Math.Abs(PositionInMillimeter.Value - position) < 0.01)
                    return true;
            }
            return false;
        }

        public override bool StartTriggerMode(double distance)
        {
            try
            {
                if (parent.IsDemoMode)
                    return true;

                // Any active trigger is switched off before new parameters are set; the result of
                // that call is not checked.
                ClearTriggerMode();

                lock (StageParent.lockObject)
                {
                    // The trigger is configured for this axis with the parent's delay in
                    // microseconds and the given distance, then enabled.
                    Tango.SetTriggerPar(StageParent.id, AxisFromName, 0, parent.TriggerDelayTimeMicroseconds, distance);
                    Tango.SetTrigger(StageParent.id, true);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Disables triggering on the whole controller, since SetTrigger takes only the id. Only an
        /// exception gives false.
        /// </summary>
        public override bool ClearTriggerMode()
        {
            try
            {
                if (parent.IsDemoMode)
                    return true;

                lock (StageParent.lockObject)
                {
                    Tango.SetTrigger(StageParent.id, false);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
