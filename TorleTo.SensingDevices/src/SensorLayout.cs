namespace TorleTo.SensingDevices
{
    using TorleTo.Interop.PI;

    /// <summary>
    /// The class which represents a collection of settings used by a camera.
    /// </summary>
    public class SensorLayout
    {
        #region Fields

        /// <summary>
        /// The active area width.
        /// </summary>
        private RangeSetting<int> activeAreaWidth;

        /// <summary>
        /// The active area height.
        /// </summary>
        private RangeSetting<int> activeAreaHeight;

        /// <summary>
        /// The active area extended height.
        /// </summary>
        private RangeSetting<int> activeAreaExtendedHeight;

        /// <summary>
        /// The left margin.
        /// </summary>
        private RangeSetting<int> leftMargin;

        /// <summary>
        /// The top margin.
        /// </summary>
        private RangeSetting<int> topMargin;

        /// <summary>
        /// The right margin.
        /// </summary>
        private RangeSetting<int> rightMargin;

        /// <summary>
        /// The bottom margin.
        /// </summary>
        private RangeSetting<int> bottomMargin;

        /// <summary>
        /// The masked area height.
        /// </summary>
        private RangeSetting<int> maskedAreaHeight;

        /// <summary>
        /// The masked area top margin.
        /// </summary>
        private RangeSetting<int> maskedAreaTopMargin;

        /// <summary>
        /// The masked area bottom margin.
        /// </summary>
        private RangeSetting<int> maskedAreaBottomMargin;

        /// <summary>
        /// The secondary masked area height.
        /// </summary>
        private RangeSetting<int> secondaryMaskedAreaHeight;

        /// <summary>
        /// The secondary active area height.
        /// </summary>
        private RangeSetting<int> secondaryActiveAreaHeight;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorLayout"/> class.
        /// </summary>
        /// <param name="creator">
        /// The creator.
        /// </param>
        internal SensorLayout(CameraComponentFactory creator)
        {
            // Every field follows the same pattern: a parameter id, a dotted setting path, int as
            // the value type, a range wrapper and a read-write int strategy. The cast fails if the
            // factory returns any other type.
            this.activeAreaWidth = (RangeSetting<int>)creator.CreateObject(
                ParameterName.ActiveWidth,
                "Camera.Sensor.Layout.ActiveArea.Width",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            this.activeAreaHeight = (RangeSetting<int>)creator.CreateObject(
                ParameterName.ActiveHeight,
                "Camera.Sensor.Layout.ActiveArea.Height",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            // Extended height is a separate parameter from active height, with its own setting
            // path.
            this.activeAreaExtendedHeight = (RangeSetting<int>)creator.CreateObject(
                ParameterName.ActiveExtendedHeight,
                "Camera.Sensor.Layout.ActiveArea.ExtendedHeight",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            // The four active-area margins each map to their own ActiveXMargin parameter, under
            // the ActiveArea path.
            this.leftMargin = (RangeSetting<int>)creator.CreateObject(
                ParameterName.ActiveLeftMargin,
                "Camera.Sensor.Layout.ActiveArea.LeftMargin",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            this.topMargin = (RangeSetting<int>)creator.CreateObject(
                ParameterName.ActiveTopMargin,
                "Camera.Sensor.Layout.ActiveArea.TopMargin",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            this.rightMargin = (RangeSetting<int>)creator.CreateObject(
                ParameterName.ActiveRightMargin,
                "Camera.Sensor.Layout.ActiveArea.RightMargin",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            this.bottomMargin = (RangeSetting<int>)creator.CreateObject(
                ParameterName.ActiveBottomMargin,
                "Camera.Sensor.Layout.ActiveArea.BottomMargin",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            // The masked area has its own height and top and bottom margins, but no left or right
            // margin.
            this.maskedAreaHeight = (RangeSetting<int>)creator.CreateObject(
                ParameterName.MaskedHeight,
                "Camera.Sensor.Layout.MaskedArea.Height",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            this.maskedAreaTopMargin = (RangeSetting<int>)creator.CreateObject(
                ParameterName.MaskedTopMargin,
                "Camera.Sensor.Layout.MaskedArea.TopMargin",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            this.maskedAreaBottomMargin = (RangeSetting<int>)creator.CreateObject(
                ParameterName.MaskedBottomMargin,
                "Camera.Sensor.Layout.MaskedArea.BottomMargin",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            // The secondary areas have only a height each, set under the Secondary path.
            this.secondaryMaskedAreaHeight = (RangeSetting<int>)creator.CreateObject(
                ParameterName.SecondaryMaskedHeight,
                "Camera.Sensor.Layout.Secondary.MaskedArea.Height",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));

            this.secondaryActiveAreaHeight = (RangeSetting<int>)creator.CreateObject(
                ParameterName.SecondaryActiveHeight,
                "Camera.Sensor.Layout.Secondary.ActiveArea.Height",
                typeof(int),
                typeof(WrapperRangeSetting<>),
                typeof(ReadWriteIntStrategy<>));
        }

        #endregion Constructors and Destructors

        #region Properties

        /// <summary>
        /// Gets the _active area width.
        /// </summary>
        public RangeSetting<int> ActiveAreaWidth
        {
            // Every getter returns the instance that the constructor created; nothing is built
            // again when a getter is called.
            get
            {
                return this.activeAreaWidth;
            }
        }

        /// <summary>
        /// Gets the _active area height.
        /// </summary>
        public RangeSetting<int> ActiveAreaHeight
        {
            get
            {
                return this.activeAreaHeight;
            }
        }

        /// <summary>
        /// Gets the _active area extended height.
        /// </summary>
        public RangeSetting<int> ActiveAreaExtendedHeight
        {
            get
            {
                return this.activeAreaExtendedHeight;
            }
        }

        /// <summary>
        /// Gets the _left margin.
        /// </summary>
        public RangeSetting<int> LeftMargin
        {
            get
            {
                return this.leftMargin;
            }
        }

        /// <summary>
        /// Gets the _top margin.
        /// </summary>
        public RangeSetting<int> TopMargin
        {
            get
            {
                return this.topMargin;
            }
        }

        /// <summary>
        /// Gets the _right margin.
        /// </summary>
        public RangeSetting<int> RightMargin
        {
            get
            {
                return this.rightMargin;
            }
        }

        /// <summary>
        /// Gets the _bottom margin.
        /// </summary>
        public RangeSetting<int> BottomMargin
        {
            get
            {
                return this.bottomMargin;
            }
        }

        /// <summary>
        /// Gets the _masked area height.
        /// </summary>
        public RangeSetting<int> MaskedAreaHeight
        {
            get
            {
                return this.maskedAreaHeight;
            }
        }

        /// <summary>
        /// Gets the _masked area top margin.
        /// </summary>
        public RangeSetting<int> MaskedAreaTopMargin
        {
            get
            {
                return this.maskedAreaTopMargin;
            }
        }

        /// <summary>
        /// Gets the _masked area bottom margin.
        /// </summary>
        public RangeSetting<int> MaskedAreaBottomMargin
        {
            get
            {
                return this.maskedAreaBottomMargin;
            }
        }

        /// <summary>
        /// Gets the _secondary masked area height.
        /// </summary>
        public RangeSetting<int> SecondaryMaskedAreaHeight
        {
            get
            {
                return this.secondaryMaskedAreaHeight;
            }
        }

        /// <summary>
        /// Gets the _secondary active area height.
        /// </summary>
        public RangeSetting<int> SecondaryActiveAreaHeight
        {
            get
            {
                return this.secondaryActiveAreaHeight;
            }
        }
        #endregion Properties
    }
}
