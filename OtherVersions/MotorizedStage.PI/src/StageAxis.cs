/*
 * Drives one axis of the parent Stage through GCS2_64 calls, using the parent's controller id,
 * Settings factors and lock. The position setter adds the micron offset, multiplies by the axis
 * factor, clamps to 0–100, sends MOV and waits; StartMoveToPositionInMillimeter does the same
 * conversion but returns as soon as the move is sent. The getter asks the parent for all positions
 * and undoes the conversion for this axis. Axis names X, Y and Z map to controller axes 1, 2 and
 * 3, and in demo mode the axis only stores and returns the last target.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using PeldaRa.Library.Tools;
using wrapper;

namespace MotorizedStage.PI
{
    public class StageAxis : PeldaRa.Library.PlugInSystem.MotorizedStage.StageAxisBase
    {
        private double oldPosition = double.NaN;
        /// <summary>
        /// Set to 1.0 by Stage.InitController; not read in this class.
        /// </summary>
        public double resolution = 0.0;
        public uint useReference = 1;
        public uint vel = 255;
        public uint dist = 0;
        public uint mode = 1;
        public bool IsPositionChanged = false;
        /// <summary>
        /// Millimetre offset that Stage.GetPositions adds to this axis's reading; separate from the
        /// OffsetInMicrons used by the getter and setter here.
        /// </summary>
        public double offset = 0;

        /// <summary>
        /// Limits applied after the factor is multiplied in: a result of 121 is sent as 100, and a
        /// negative one as 0.
        /// </summary>
        private double minValue = 0;
        private double maxValue = 100;

        /// <summary>
        /// Last requested target, which the getter returns in demo mode; the setter stores it with
        /// the offset added but before the factor, and after a failure stores the raw value.
        /// </summary>
        internal double? position = 0;


        public StageAxis()
        {
        }

        public StageAxis(string name, string controllerName)
        {
            // Name decides the controller axis number and which factor in StageSettings applies,
            // so a real axis needs "X", "Y" or "Z".
            this.Name = name;
            this.ControllerName = controllerName;
            if (parent == null) return;

            switch (this.Name)
            {
                case "X":
                    break;
                case "Y":
                    break;
                case "Z":
                    break;
            }
        }

        /// <summary>
        /// Busy-polls with no delay and no timeout until the controller reports all axes
        /// stopped; a failed IsMoving call throws.
        /// </summary>
        private void WaitForEndOfMovement()
        {
            // All flags start at 1, so the loop queries at least once before it can end.
            int[] isMoving = new int[] { 1, 1, 1 };

            while (isMoving.Any(m => m == 1))
            {                
                if (GCS2_64.IsMoving(((Stage)parent).id, string.Empty, isMoving) == 0)
                {
                    // Error 
                    throw new Exception();
                }
                
            }
        }

        /// <summary>
        /// Computed from Name on every read: "1", "2" or "3", and "0" for any other name.
        /// </summary>
        public string AxisNumber
        {
            get { return GetAxisNumberByName(); }
        }

        #region Override
        public override bool CanSetToZero { get { return false; } }
        public override Nullable<double> PositionInMillimeter
        {
            get
            {


                // Without a parent the getter returns null.
                if (parent != null)
                {

                    if(parent.IsDemoMode)
                        return position;
                    else
                    {
                        // Holds the parent's lock while reading, so no other getter, setter or
                        // IsAxisMoving call on the same stage makes controller calls at the same
                        // time.
                        lock (((Stage)parent).lockObject)
                        {
                            StageSettings set = ((Stage)parent).Settings;

                            // All three axes are read even though only one is returned; a failed
                            // read gives (0,0,0) from GetPositions rather than an exception.
                            System.Windows.Media.Media3D.Point3D _pos = ((Stage)parent).GetPositions();
                            
                            switch (this.Name)
                            {
                                // Round trip for X with xFactor 2, OffsetInMicrons 500 and offset
                                // 0: the setter sent 81; if the controller reaches 81,
                                // GetPositions returns 0.081, and 0.081 * 1000 / 2 − 0.5 = 40, the
                                // value originally set.
                                case "X":
                                    // The controller position (GetPositions divides it by
                                    // 1000) is divided by the factor the setter multiplies by,
                                    // and the micron offset is removed in millimetres.
                                    return _pos.X * 1000 / set.xFactor - OffsetInMicrons / 1000d;
                                case "Y":
                                    return _pos.Y * 1000 / set.yFactor - OffsetInMicrons / 1000d;
                                case "Z":
                                    return _pos.Z * 1000 / set.zFactor - OffsetInMicrons / 1000d;
                                default:
                                    break;
                            }
                        }

                        // An unrecognised Name returns null.
                        return null;
                        
                    }
                
                }
                return null;
            }
            set
            {
                // Demo mode only records the value; no lock, offset, factor or clamp applies.
                if (parent.IsDemoMode)
                {
                    position = value;
                    return;
                }

                lock (((Stage)parent).lockObject)
                {
                    try
                    {
                        StageSettings set = ((Stage)parent).Settings;

                        // Casting a null value throws; the catch below reports it and stores null
                        // in position.
                        double _value = (double)value;
                        // OffsetInMicrons is converted to millimetres, so 500 adds 0.5.
                        _value += OffsetInMicrons/1000d;

                        position = _value;

                        switch (this.Name)
                        {
                            case "X":
                                _value = _value * set.xFactor;
                                break;
                            case "Y":
                                _value = _value * set.yFactor;
                                break;
                            case "Z":
                                _value = _value * set.zFactor;
                                break;
                            default:
                                break;
                        }

                        // Example: value 40 with a 500 µm offset and xFactor 2 gives 40.5 * 2 =
                        // 81, which is sent unchanged; value 60 gives 121, which is clamped to
                        // 100.
                        _value = Math.Max(minValue, _value);
                        _value = Math.Min(maxValue, _value);


                        System.Text.StringBuilder stpStage = new System.Text.StringBuilder(1024);
                        GCS2_64.qSAI(((Stage)parent).id, stpStage, 1024);

                        double[] pdValarray = new double[3];
                        DateTime start = DateTime.Now;

                        // Only this axis is commanded, by its number from AxisNumber; a zero
                        // return is turned into an exception carrying the translated error text.
                        if (GCS2_64.MOV(((Stage)parent).id, this.AxisNumber, new double[1] { _value }) == 0)
                        {
                            // Error
                            int _error = GCS2_64.GetError(((Stage)parent).id);

                            StringBuilder _errorStr = new StringBuilder(1024);
                            GCS2_64.TranslateError(_error, _errorStr, _errorStr.Capacity);

                            throw new Exception("Set Position(): " + _errorStr.ToString());
                        }

                      

                        // The setter therefore returns only after the move has finished, which
                        // SetPositions relies on to move the axes one at a time.
                        WaitForEndOfMovement();

                        // Statistics count only X and Y moves: one move, plus the milliseconds
                        // from just before MOV to the end of the wait, are added to the parent's
                        // settings and saved with them.
                        if (this.Name != "Z")
                        {
                            TimeSpan ts = DateTime.Now - start;
                            ((Stage)parent).Settings.statNumOfMoves++;
                            ((Stage)parent).Settings.statMovesCompleteMilliseconds += (long)ts.TotalMilliseconds;
                        }



                        IsPositionChanged = true;
                    }
                    catch (Exception _e)
                    {
                        // On failure the requested value, without offset, is kept as position, and
                        // the error is reported instead of thrown.
                        parent.SetErrorMessage(_e.Message);
                        position = value;
                    }
                }
            }
        }
        public override bool IsLimitSwitchAvailable
        {
            get { return true; }
        }
        #endregion

        #region Public
        public string GetAxisNumberByName()
        {
            // Any name other than X, Y or Z yields "0".
            string retVal = "0";

            switch (this.Name)
            {
                case "X":
                    retVal = "1";
                    break;
                case "Y":
                    retVal = "2";
                    break;
                case "Z":
                    retVal = "3";
                    break;
            }

            return retVal;
        }
        #endregion

        #region Overrides
        public override bool Home()
        {
            try
            {
                // Stop halts all three axes, so homing one axis also interrupts motion on the
                // others.
                Stop();

                switch (this.Name)
                {
                    case "X":
                        break;
                    case "Y":
                        break;
                    case "Z":
                        break;
                }

                // Homing is a move to 0 through the position setter, so offset, factor and clamp
                // all apply; the same move is issued again after the message.
                PositionInMillimeter = 0;

                parent.SetMessage("Axis " + this.Name + " finished homing!");

                PositionInMillimeter = 0;

                return true;
            }
            catch (Exception _e)
            {
                parent.SetErrorMessage(_e.Message);
                return false;
            }
        }
        public override bool Stop()
        {
            try
            {
                // Halts all three axes, not only this one, then waits for all axes to stop.
                if (GCS2_64.HLT(((Stage)parent).id, "1 2 3") == 0)
                {
                    // Error
                    int _error = GCS2_64.GetError(((Stage)parent).id);

                    StringBuilder _errorStr = new StringBuilder(1024);
                    GCS2_64.TranslateError(_error, _errorStr, _errorStr.Capacity);

                    throw new Exception("Stop(): " + _errorStr.ToString());
                }

                WaitForEndOfMovement();
            }
            catch (Exception _e)
            {
                parent.SetErrorMessage(_e.Message);
            }
            // Returns true even when halting failed; the error is only reported.
            return true;
        }
        public override bool Here(double position = 0)
        {
            try
            {
               
                // Unlike Stop, only this axis is halted, and there is no wait before the setter
                // moves it to 0.
                if (GCS2_64.HLT(((Stage)parent).id, this.AxisNumber) == 0)
                {
                    // Error
                    int _error = GCS2_64.GetError(((Stage)parent).id);

                    StringBuilder _errorStr = new StringBuilder(1024);
                    GCS2_64.TranslateError(_error, _errorStr, _errorStr.Capacity);

                    throw new Exception("Here(): " + _errorStr.ToString());
                }

                PositionInMillimeter = 0;
                              
            }
            catch (Exception _e)
            {
                parent.SetErrorMessage(_e.Message);
            }
            return true;
        }
        public override bool StartMoveToPositionInMillimeter(double value)
        {


            // Demo mode stores the raw value without the offset.
            if (parent.IsDemoMode)
            {
                position = value;
                return true;
            }
            else
            {
                try
                {
                    double _value = (double)value;
                    _value += OffsetInMicrons / 1000d;

                    position = _value;
                    // As in the setter, the target is multiplied by the axis factor before
                    // clamping to 0–100.
                    StageSettings set = ((Stage)parent).Settings;
                    _value = _value * (this.Name == "X" ? set.xFactor : this.Name == "Y" ? set.yFactor : this.Name == "Z" ? set.zFactor : 1);

                    _value = Math.Max(minValue, _value);
                    _value = Math.Min(maxValue, _value);

                    System.Text.StringBuilder stpStage = new System.Text.StringBuilder(1024);
                    GCS2_64.qSAI(((Stage)parent).id, stpStage, 1024);

                    double[] pdValarray = new double[3];
                    DateTime start = DateTime.Now;

                    // Returns right after MOV succeeds, with no wait for the move, no statistics
                    // and no IsPositionChanged update; callers can poll IsAxisMoving or
                    // CheckPosition.
                    if (GCS2_64.MOV(((Stage)parent).id, this.AxisNumber, new double[1] { _value }) == 0)
                    {
                        // Error
                        int _error = GCS2_64.GetError(((Stage)parent).id);

                        StringBuilder _errorStr = new StringBuilder(1024);
                        GCS2_64.TranslateError(_error, _errorStr, _errorStr.Capacity);

                        throw new Exception("Set Position(): " + _errorStr.ToString());
                    }

                    
                    return true;
                }
                catch (Exception _e)
                {
                    parent.SetErrorMessage(_e.Message);
                    position = value;
                    return false;
                }
            }
        }
        /// <summary>
        /// Reports the state of this axis; an unknown axis name reports the first axis.
        /// </summary>
        public override bool IsAxisMoving
        {
            get
            {
                lock (((Stage)parent).lockObject)
                {
                    try
                    {
                        // The query passes an empty axis string and a three-element array; this
                        // axis's flag is picked by its number minus one, so Z ("3") reads index 2.
                        int[] isMoving = new int[3];
                        if (GCS2_64.IsMoving(((Stage)parent).id, "", isMoving) == 0)
                        {
                            // Error
                            int _error = GCS2_64.GetError(((Stage)parent).id);

                            StringBuilder _errorStr = new StringBuilder(1024);
                            GCS2_64.TranslateError(_error, _errorStr, _errorStr.Capacity);

                            throw new Exception("IsAxisMoving: " + _errorStr.ToString());
                        }

                        return isMoving[Math.Max(0, int.Parse(this.AxisNumber) - 1)] == 1;
                    }
                    catch (Exception _e)
                    {
                        parent.SetErrorMessage(_e.Message);
                        // A failed query is reported and counts as not moving.
                        return false;
                    }
                }
            }
        }
        public override bool CheckPosition(double position)
        {
            // Polls the getter with no delay for up to 2 seconds, and each pass reads all axes
            // from the controller.
            DateTime now = DateTime.Now.AddSeconds(2);
            while (DateTime.Now < now)
            {
                // A null position ends the check at once with false.
                if (!PositionInMillimeter.HasValue) return false;

                // The tolerance is 0.01 in the getter's units: with target 12.5, a reading of
                // 12.495 passes and 12.52 does not.
                if (Math.Abs((double)PositionInMillimeter - position) < 0.01)
                    return true;
            }

            return false;
        }
        #endregion
    }
}
