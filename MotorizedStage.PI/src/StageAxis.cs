/*
 * One axis of a Stage, mapping the name X, Y or Z to controller axis "1", "2" or "3". It converts
 * between the millimetres used by the program and controller units. The conversion adds the
 * settings offset, multiplies by 1000, divides by the axis factor and clamps to 0..100; the getter
 * reverses this through Stage.GetPositions. Every hardware call uses the parent's id, and moves
 * and state queries also hold the parent's lockObject. In demo mode, values live in the position
 * field instead. The parent must be set, as the Stage constructor does, before any hardware member
 * is used.
 */
using System;
using System.Linq;
using System.Text;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using System.Windows.Media.Media3D;
using wrapper;

namespace MotorizedStage.PI
{
    public class StageAxis : StageAxisBase
    {

        #region Members
        double oldPosition = double.NaN;
        public double resolution = 0;
        public uint useReference = 1, vel = 255, dist = 0, mode = 1;
        public bool IsPositionChanged = false;
        /// <summary>
        /// Added to this axis's coordinate in Stage.GetPositions, separately from the per-axis
        /// offsets in StageSettings.
        /// </summary>
        public double offset = 0;
        /// <summary>
        /// The clamp limits are in controller units and are applied after conversion. For example,
        /// 0.15 mm with factor 1 gives 150, which is clamped to 100; a negative result becomes 0.
        /// </summary>
        double minValue = 0, maxValue = 100;
        /// <summary>
        /// Holds the demo-mode position, or the last requested target including the settings
        /// offset.
        /// </summary>
        internal double? position = 0;


        #endregion 

        #region Constructor

        public StageAxis()
        {
        }

        public StageAxis(String name, String controllerName)
        {
            Name = name;
            ControllerName = controllerName;
            if (parent == null)
            {

            }
        }
        #endregion
        
        #region Private methods

        /// <summary>
        /// Polls IsMoving for this axis and leaves when its entry reads 0. The array
        /// starts at 1 so the loop runs at least once; a failed query throws, and there is no
        /// timeout or pause.
        /// </summary>
        private void WaitForEndOfMovement()
        {
            int[] isMoving = new int[] { 1, 1, 1 };
            while (isMoving[0] == 1)
            {
                // AxisNumber restricts the query to this axis, whose state comes back in
                // isMoving[0].
                if (GCS2_64.IsMoving(((Stage)parent).id, AxisNumber, isMoving) == 0)
                {
                    throw new Exception();
                }
            }
        }

        /// <summary>
        /// An unknown axis name falls back to a factor of 1.
        /// </summary>
        private double GetFactor(StageSettings settings)
        {
            switch (Name)
            {
                case "X":
                    return settings.xFactor;
                case "Y":
                    return settings.yFactor;
                case "Z":
                    return settings.zFactor;
            }
            return 1;
        }

        #endregion 
        
        #region Properties
        public override bool CanSetToZero
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Demo mode returns the stored value without locking. Otherwise the lock is held while
        /// GetPositions queries the controller, and this axis's coordinate is taken. For example,
        /// controller value 25 gives 0.025 mm; with factor 1 and settings offset 0.005, the result
        /// is 0.02. A missing parent or a name other than X, Y or Z gives null.
        /// </summary>
        public override Double? PositionInMillimeter
        {
            get
            {
                if (parent != null)
                {
                    if (parent.IsDemoMode)
                        return position;

                    lock (((Stage)parent).lockObject)
                    {
                        StageSettings settings = ((Stage)parent).Settings;
                        Point3D position = ((Stage)parent).GetPositions();
                        switch (Name)
                        {
                            case "X":
                                return position.X * settings.xFactor - settings.xOffset;
                            case "Y":
                                return position.Y * settings.yFactor - settings.yOffset;
                            case "Z":
                                return position.Z * settings.zFactor - settings.zOffset;
                        }
                    }
                }
                return null;
            }
            // Blocking move: adds the offset, clamps to the limits, sends MOV and waits for the
            // end of movement while holding the stage lock, so other locked calls on the stage
            // wait. The offset is added and the result taken back to controller units (times 1000,
            // divided by the axis factor, the inverse of the getter) before MOV.
            set
            {
                if (parent.IsDemoMode)
                {
                    position = value;
                    return;
                }
                lock (((Stage)parent).lockObject)
                {
                    try
                    {
                        // A null value throws here; the catch records it and sets position to
                        // null.
                        Double position = value.Value;
                        StageSettings settings = ((Stage)parent).Settings;
                        switch (Name)
                        {
                            case "X":
                                position += settings.xOffset;
                                break;
                            case "Y":
                                position += settings.yOffset;
                                break;
                            case "Z":
                                position += settings.zOffset;
                                break;
                        }
                        // The target is stored after the offset is added, before conversion and
                        // clamping.
                        this.position = position;
                        // Example: a value of 0.02 with offset 0.005 and factor 1 gives 0.025 ×
                        // 1000 / 1 = 25 controller units. The getter turns that back into 0.02.
                        position = Math.Max(minValue, position * 1000 / GetFactor(settings));
                        position = Math.Min(maxValue, position);
                        StringBuilder sb = new StringBuilder(1024);
                        wrapper.GCS2_64.qSAI(((Stage)parent).id, sb, 1024);
                        double[] currentPos = new double[3];
                        if (GCS2_64.MOV(((Stage)parent).id, AxisNumber, new double[] { position }) == 0)
                        {
                            Int32 bufferSize = 1024;
                            Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                            StringBuilder buffer = new StringBuilder(bufferSize);
                            GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                            throw new Exception("Set Position(): " + buffer.ToString());
                        }
                        WaitForEndOfMovement();

                        IsPositionChanged = true;
                    }
                    catch (Exception ex)
                    {
                        // On failure the requested value without offset is stored, and
                        // IsPositionChanged is not set.
                        parent.SetErrorMessage(ex.Message);
                        this.position = value;
                    }
                }
            }
        }


        public override bool IsLimitSwitchAvailable
        {
            get
            {
                return true;
            }
        }


        public String AxisNumber
        {
            get
            {
                // The id is recomputed from Name on every access.
                return GetAxisNumberByName();
            }
        }

        public double Velocity
        {
            get
            {
                try
                {
                    // Returns NaN when the query fails, so callers must check for NaN rather than
                    // catch an exception.
                    double[] Velocity = new double[1];
                    if (GCS2_64.qVEL(((Stage)parent).id, AxisNumber, Velocity) == 0)
                    {
                        Int32 bufferSize = 1024;
                        Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                        StringBuilder buffer = new StringBuilder(bufferSize);
                        GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);

                        throw new Exception("Velocity.get(): " + buffer.ToString());
                    }
                    return Velocity[0];
                }
                catch (Exception)
                {
                    return Double.NaN;
                }
            }
            set
            {
                // Failures are swallowed, so a rejected velocity leaves the previous value in
                // place without any message.
                try
                {
                    double[] Velocity = { value };
                    if (GCS2_64.VEL(((Stage)parent).id, AxisNumber, Velocity) == 0)
                    {
                        Int32 bufferSize = 1024;
                        Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                        StringBuilder buffer = new StringBuilder(bufferSize);
                        GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);

                        throw new Exception("Velocity.set(): " + buffer.ToString());
                    }
                }
                catch (Exception)
                {
                }

            }
        }
        #endregion 

        #region Public methods

        public String GetAxisNumberByName()
        {
            // Names other than X, Y and Z map to "0".
            String axId = "0";
            switch (Name)
            {
                case "X":
                    axId = "1";
                    break;
                case "Y":
                    axId = "2";
                    break;
                case "Z":
                    axId = "3";
                    break;
            }
            return axId;
        }


        public override bool Home()
        {
            try
            {
                // Stop halts the axis and waits until it stands still before the reference move
                // starts.
                Stop();
                // FRF starts the reference move, and the method returns without waiting for it to
                // finish. No stage lock is taken.
                if (GCS2_64.FRF(((Stage)parent).id, AxisNumber) == 0)
                {
                    Int32 bufferSize = 1024;
                    Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                    StringBuilder buffer = new StringBuilder(bufferSize);
                    GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                    throw new Exception("Home(): " + buffer.ToString());
                }
                return true;
            }
            catch (Exception ex)
            {
                parent.SetErrorMessage(ex.Message);
                return false;
            }
        }

        public override bool Stop()
        {
            try
            {
                // Halts this axis and waits for it to stop. Errors are recorded, but the method
                // still returns true.
                if (GCS2_64.HLT(((Stage)parent).id, AxisNumber) == 0)
                {
                    Int32 bufferSize = 1024;
                    Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                    StringBuilder buffer = new StringBuilder(bufferSize);
                    GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                    throw new Exception("Stop(): " + buffer.ToString());
                }
                WaitForEndOfMovement();
            }
            catch (Exception ex)
            {
                parent.SetErrorMessage(ex.Message);
            }
            return true;
        }

        public override bool Here(double position = 0)
        {
            try
            {
                // The new settings offset is the current reading plus the old offset, so the
                // current spot then reads 0. For example, a reading of 3 with offset 1 makes the
                // offset 4, and the next reading is 3 + 1 − 4 = 0. The argument is not read, and a
                // null reading throws and is recorded.
                switch (Name)
                {
                    case "X":
                        ((Stage)parent).Settings.xOffset = PositionInMillimeter.Value + ((Stage)parent).Settings.xOffset;
                        break;
                    case "Y":
                        ((Stage)parent).Settings.yOffset = PositionInMillimeter.Value + ((Stage)parent).Settings.yOffset;
                        break;
                    case "Z":
                        ((Stage)parent).Settings.zOffset = PositionInMillimeter.Value + ((Stage)parent).Settings.zOffset;
                        break;
                }
            }
            catch (Exception ex)
            {
                parent.SetErrorMessage(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Uses the same conversion and clamping as the PositionInMillimeter setter, but returns as
        /// soon as MOV is accepted. The lock is released without waiting, so IsAxisMoving or
        /// CheckPosition must be used to follow the move.
        /// </summary>
        public override Boolean StartMoveToPositionInMillimeter(Double posi)
        {
            if (parent.IsDemoMode)
            {
                position = posi;
                return true;
            }
            lock (((Stage)parent).lockObject)
            {
                try
                {
                    Double position = posi;
                    StageSettings settings = ((Stage)parent).Settings;
                    switch (Name)
                    {
                        case "X":
                            position += settings.xOffset;
                            break;
                        case "Y":
                            position += settings.yOffset;
                            break;
                        case "Z":
                            position += settings.zOffset;
                            break;
                    }
                    this.position = position;
                    position = Math.Max(minValue, position * 1000 / GetFactor(settings));
                    position = Math.Min(maxValue, position);
                    StringBuilder sb = new StringBuilder(1024);
                    wrapper.GCS2_64.qSAI(((Stage)parent).id, sb, 1024);
                    double[] currentPos = new double[3];
                    if (GCS2_64.MOV(((Stage)parent).id, AxisNumber, new double[] { position }) == 0)
                    {
                        Int32 bufferSize = 1024;
                        Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                        StringBuilder buffer = new StringBuilder(bufferSize);
                        GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                        throw new Exception("Set Position(): " + buffer.ToString());
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    parent.SetErrorMessage(ex.Message);
                    // On failure the value without offset is stored and false is returned.
                    this.position = posi;
                    return false;
                }
            }
        }

        /// <summary>
        /// Reports the moving state of this axis from the controller query; a failed
        /// query reports false.
        /// </summary>
        public override bool IsAxisMoving
        {
            get
            {
                // The lock makes this query wait while a blocking setter move on the same stage
                // finishes.
                lock (((Stage)parent).lockObject)
                {
                    try
                    {
                        int[] isMoving = new int[3];
                        if (GCS2_64.IsMoving(((Stage)parent).id, AxisNumber, isMoving) == 0)
                        {
                            Int32 bufferSize = 1024;
                            Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                            StringBuilder buffer = new StringBuilder(bufferSize);
                            GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                            throw new Exception("IsAxisMoving: " + buffer.ToString());
                        }
                        return isMoving[0] == 1;
                    }
                    catch (Exception ex)
                    {
                        parent.SetErrorMessage(ex.Message);
                        return false;
                    }
                }
            }
        }

        public override bool CheckPosition(double position)
        {
            // Reads the position in a tight loop for up to 2 seconds. It returns true as soon as
            // the reading is within 0.01 mm of the target, and false at once if the reading is
            // null. A difference of 0.01 or more keeps polling; for example, 1.01 against 1.0
            // gives a difference slightly above 0.01.
            DateTime timestamp = DateTime.Now.AddSeconds(2);
            while (DateTime.Now < timestamp)
            {
                if (!PositionInMillimeter.HasValue)
                    return false;
                if (Math.Abs(PositionInMillimeter.Value - position) < 0.01)
                    return true;
            }
            return false;

        }
        #endregion

        #region Joystick 
        public override bool CanHandleJoystick
        {
            get { return true; }
        }

        public override bool IsJoyStickEnabled
        {
            get
            {
                // AxisNumber "0" for an unknown name parses to axis 0, which is what gets queried.
                int axId = Int32.Parse(AxisNumber);
                Int32[] axIDArray = new Int32[] { axId };
                Int32[] axArray = new Int32[] { axId };
                Int32[] boolArray = new Int32[] { 1 };
                StringBuilder sb = new StringBuilder(1024);

                // A failed query returns false. On success, the preset 1 in boolArray is replaced
                // by the controller's reply.
                if (GCS2_64.qJON(((Stage)parent).id, axIDArray, boolArray, 1) == 0)
                {
                    Int32 bufferSize = 1024;
                    Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                    StringBuilder buffer = new StringBuilder(bufferSize);
                    GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                    return false;
                }
                return boolArray[0] == 1;
            }
            set
            {
                int axId = Int32.Parse(AxisNumber);
                int value1 = value ? 1 : 0;
                Int32[] axIDArray = new Int32[] { axId };
                Int32[] axArray = new Int32[] { axId };
                Int32[] boolArray = new Int32[] { value1 };
                StringBuilder sb = new StringBuilder(1024);

                // JON is sent with 1 to enable or 0 to disable. A failure is not reported to the
                // caller.
                if (GCS2_64.JON(((Stage)parent).id, axIDArray, boolArray, 1) == 0)
                {
                    Int32 bufferSize = 1024;
                    Int32 errorCode = GCS2_64.GetError(((Stage)parent).id);
                    StringBuilder buffer = new StringBuilder(bufferSize);
                    GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);

                }

            }
        }
        #endregion
    }
}
