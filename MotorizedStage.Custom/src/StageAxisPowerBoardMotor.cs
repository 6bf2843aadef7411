/*
 * Exposes one power-board linear-stage motor as a millimetre-based stage axis. Positions are
 * converted between millimetres and motor steps using StepsPerMillimeter and the software zero
 * ZeroPositionOffset. Hardware reads and writes go through the parent Stage's lockObject. In demo
 * mode, or when the axis is unavailable, the axis keeps only a cached position.
 * StartMoveToPositionInMillimeter runs an incremental move on a background task, tracked by
 * isAxisMoving and isFinishedMoving.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using Hardware = BRARARIO.Hardware;
using Devices = BRARARIO.Hardware.PowerBoard.Devices;
using Classes = BRARARIO.Hardware.PowerBoard.Classes;

namespace MotorizedStage.Custom
{
    public class StageAxisPowerBoardMotor : StageAxisBase
    {
        public Devices.MotorLinearStage linearStageMotor = null;
        private double oldPosition = double.NaN;
        public double resolution = 0;
        public uint useReference = 1;
        public uint vel = 255;
        public uint dist = 0;
        public uint mode = 1;
        public bool IsPositionChanged = false;

        public double offset = 0.0;

        /// <summary>
        /// Conversion factor between millimetres and motor steps, used both when reading the
        /// position and when commanding a move.
        /// </summary>
        public int StepsPerMillimeter = 1000;
        /// <summary>
        /// Step count that reads as 0 mm. Here adds to it and Home clears it.
        /// </summary>
        public int ZeroPositionOffset = 0;

        /// <summary>
        /// Cached position in millimetres. It is returned in demo mode and written when the axis is
        /// unavailable or a hardware move throws.
        /// </summary>
        internal double? position = 0;

        private bool isAxisMoving = false;
        private bool isFinishedMoving = false;

        public StageAxisPowerBoardMotor() : base()
        {
        }

        public StageAxisPowerBoardMotor(string name, Devices.MotorLinearStage motor) : base()
        {
            Name = name;
            linearStageMotor = motor;
        }

        public override MicroscopeAxisUnit UsedUnit { get { return MicroscopeAxisUnit.mm; } }

        public override bool CanSetToZero { get { return true; } }

        public override double? PositionInMillimeter
        {
            get
            {
                // An unavailable axis reports NaN rather than null. Callers that test only for
                // null will treat NaN as a real reading.
                if (!this.IsAvailable) return Double.NaN;
                if (this.parent == null) return null;

                // Debug mode
                if (parent.IsDemoMode) return this.position;

                // Normal stage
                lock (((Stage)this.parent).lockObject)
                {
                    // The position comes back as a nullable step count. Example: 3500 steps with
                    // offset 500 and 1000 steps/mm gives (3500-500)/1000 = 3.0 mm.
                    double? steps = this.linearStageMotor.GetPosition();
                    if (steps != null)
                        return (steps - ZeroPositionOffset) / StepsPerMillimeter;
                    return null;
                }
            }
            set
            {
                // In demo mode, or when the axis is unavailable, no hardware is touched and only
                // the cached value changes.
                if (this.parent.IsDemoMode || !this.IsAvailable)
                {
                    this.position = value;
                    return;
                }
                else
                {
                    isAxisMoving = true;
                    try
                    {
                        lock (((Stage)this.parent).lockObject)
                        {
                            double position = (double)value;
                            IsPositionChanged = true;
                            // Millimetres are converted back to steps by adding the offset.
                            // Example: 3.0 mm with offset 500 gives 3000+500 = 3500 steps, the
                            // inverse of the getter.
                            this.linearStageMotor.MoveToDouble(position * StepsPerMillimeter+ ZeroPositionOffset, true);
                        }
                    }
                    catch {
                        // If the hardware move throws, the requested value is kept in the cache
                        // instead.
                        this.position = value;
                    }
                    isAxisMoving = false;
                }
            }
        }

        public override bool IsLimitSwitchAvailable { get { return true; } }

        public override bool Home()
        {
            try
            {
                this.linearStageMotor.Home(true);
                this.parent.SetMessage("Axis " + Name + " finished homing!");
                // This assignment uses the offset as it stands before the next line clears it.
                PositionInMillimeter = 0.0;
                ZeroPositionOffset = 0;
                return true;
            }
            catch (Exception ex)
            {
                this.parent.SetMessage(ex.Message);
                return false;
            }
        }

        public override bool Stop()
        {
            this.linearStageMotor.Stop();
            isAxisMoving = false;
            return true;
        }

        public override bool Here(double position = 0)
        {
            // Folds the current reading into the offset so the current spot reads as 0 mm.
            // Example: a reading of 2.5 mm at 1000 steps/mm adds 2500 to the offset.
            ZeroPositionOffset = ZeroPositionOffset + (int)(PositionInMillimeter.Value * StepsPerMillimeter);

            return true;
        }

        public override bool CheckPosition(double position)
        {
            // Polls without sleeping for up to two seconds. It returns true once the reading is
            // within 0.01 mm of the target, and false on a null reading or a timeout.
            DateTime checktime = DateTime.Now.AddSeconds(2);
            while(DateTime.Now< checktime)
            {
                if (PositionInMillimeter == null) return false;
               
                if (Math.Abs((double)PositionInMillimeter - position) < 0.01)
                    return true;
            }
            return false;
        }

        public override bool StartMoveToPositionInMillimeter(double position)
        {
            // Refuses to start while another move is flagged as running.
            if (isAxisMoving) return false;
            isFinishedMoving = false;
            Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                double startPos = (double)PositionInMillimeter;
                double traveldist = position - startPos;
                // Splits the travel into tenths. Example: from 2 mm to 7 mm, each step is 0.5 mm.
                double step = traveldist / 10;
                isAxisMoving = true;
                while (isAxisMoving)
                {
                  
                    // Steps upward until the target is reached or passed. A zero step ends the
                    // loop at once.
                    if (step > 0) { 
                        PositionInMillimeter += step; 
                        if ((double)PositionInMillimeter >= position) isAxisMoving = false;
                    }
                    else if (step < 0)
                    {
                        PositionInMillimeter += step;
                        if ((double)PositionInMillimeter <= position) isAxisMoving = false;
                    }
                    else isAxisMoving = false;
                        Thread.Sleep(10);
                }
                // The final assignment places the axis exactly on the target, whatever the last
                // increment left.
                PositionInMillimeter = position;
                isAxisMoving = false;
                isFinishedMoving = true;
            });
            return true;
        }

        public override bool IsAxisMoving
        {
            get    {                return isAxisMoving; }
        }

    }
}
