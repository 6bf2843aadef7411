using System;
using System.Linq;

using TorleTo.Interop.PI;


namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Categories of sensor parameters that are available from the camera.
    /// </summary>
    public class SensorInformation
    {
        #region internal properties

        readonly ReadOnlySetting<SensorType> sensorType;
        readonly ReadOnlySetting<CcdCharacteristics> ccdCharacteristics;
        readonly ReadOnlySetting<int> activeAreaWidth;
        readonly ReadOnlySetting<int> activeAreaHeight;
        readonly ReadOnlySetting<int> activeAreaExtendedHeight;
        readonly ReadOnlySetting<int> activeAreaLeftMargin;
        readonly ReadOnlySetting<int> activeAreaTopMargin;
        readonly ReadOnlySetting<int> activeAreaRightMargin;
        readonly ReadOnlySetting<int> activeAreaBottomMargin;
        readonly ReadOnlySetting<int> maskedAreaHeight;
        readonly ReadOnlySetting<int> maskedAreaTopMargin;
        readonly ReadOnlySetting<int> maskedAreaBottomMargin;
        readonly ReadOnlySetting<int> secondaryMaskedAreaHeight;
        readonly ReadOnlySetting<int> secondaryActiveAreaHeight;
        readonly ReadOnlySetting<double> pixelWidth;
        readonly ReadOnlySetting<double> pixelHeight;
        readonly ReadOnlySetting<double> serialGapSize;
        readonly ReadOnlySetting<double> pixelGapHeight;  
        #endregion /* internal */

        #region public interface

        /// <summary>
        /// Type of sensor used in the camera such as full frame or frame transfer. 
        /// </summary>
        public ReadOnlySetting<SensorType> Type { get { return sensorType; } }

        /// <summary>
        ///  The operations that are supported by a camera's CCD right now.
        /// </summary>
        public ReadOnlySetting<CcdCharacteristics> CcdCharacteristics { get { return ccdCharacteristics; } }

        /// <summary>
        /// The width of the active area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> ActiveAreaWidth { get { return activeAreaWidth; } }

        /// <summary>
        /// The height of the side of the active area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> ActiveAreaHeight { get { return activeAreaHeight; } }

        /// <summary>
        /// The total height of the image including the "extended height" which is the hidden CCD pixels not seen in the image.
        /// </summary>
        public ReadOnlySetting<int> ActiveAreaExtendedHeight { get { return activeAreaExtendedHeight; } }

        /// <summary>
        /// The left margin for the active area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> ActiveAreaLeftMargin { get { return activeAreaLeftMargin; } }

        /// <summary>
        /// The top margin for the active area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> ActiveAreaTopMargin { get { return activeAreaTopMargin; } }

        /// <summary>
        /// The right margin for the active area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> ActiveAreaRightMargin { get { return activeAreaRightMargin; } }

        /// <summary>
        /// The bottom margin for the active area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> ActiveAreaBottomMargin { get { return activeAreaBottomMargin; } }
        
        /// <summary>
        /// The height of the side of the masked image area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> MaskedAreaHeight { get { return maskedAreaHeight; } }

        /// <summary>
        /// The number of rows in the mask area at the top of the CCD.
        /// <para>(Whether this is the side of the top of the CCD is a matter of defining the CCD based on how it's being read out.)</para>
        /// </summary>
        public ReadOnlySetting<int> MaskedAreaTopMargin { get { return maskedAreaTopMargin; } }

        /// <summary>
        /// The number of rows in the mask area at the bottom of the CCD.
        /// <para>(Whether this is the side of the bottom of the CCD is a matter of defining the CCD based on how it's being read out.)</para>
        /// </summary>
        public ReadOnlySetting<int> MaskedAreaBottomMargin { get { return maskedAreaBottomMargin; } }

        /// <summary>
        /// The height of the secondary masked image area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> SecondaryMaskedAreaHeight { get { return secondaryMaskedAreaHeight; } }

        /// <summary>
        /// The height of the secondary active image area of the CCD.
        /// </summary>
        public ReadOnlySetting<int> SecondaryActiveAreaHeight { get { return secondaryActiveAreaHeight; } }

        /// <summary>
        /// The width of an individual pixel on this CCD.
        /// </summary>
        public ReadOnlySetting<double> PixelWidth { get { return pixelWidth; } }

        /// <summary>
        /// The height of an individual pixel on this CCD.
        /// </summary>
        public ReadOnlySetting<double> PixelHeight { get { return pixelHeight; } }

        /// <summary>
        ///  The size of a the serial read dimensional gap on this CCD.
        /// </summary>
        public ReadOnlySetting<double> PixelGapWidth { get { return serialGapSize; } }

        /// <summary>
        /// The size of a the parallel read dimensional gap on this CCD.
        /// </summary>
        public ReadOnlySetting<double> PixelGapHeight { get { return pixelGapHeight; } }

        #endregion /* public */

        #region internal

        /// <summary>
        /// All eighteen settings are created here and never reassigned; a failure in creator leaves
        /// the object unbuilt.
        /// </summary>
        internal SensorInformation(CameraComponentFactory creator)
        {
            // The string is the setting's dotted name and the last type picks the read strategy:
            // integer for enums and counts, double for sizes.
            sensorType = (ReadOnlySetting<SensorType>)creator.CreateObject(ParameterName.SensorType, "Camera.Sensor.Information.Type",
                typeof(SensorType), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            // Characteristics are an enum read through the integer strategy, like the sensor type.
            ccdCharacteristics = (ReadOnlySetting<CcdCharacteristics>)creator.CreateObject(ParameterName.CcdCharacteristics, "Camera.Sensor.Information.CcdCharacteristics",
            typeof(CcdCharacteristics), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));

            // Width and heights are read-only integers, so they reflect the sensor and not the
            // current region of interest.
            activeAreaWidth = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.ActiveWidth, "Camera.Sensor.Information.ActiveArea.Width",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            activeAreaHeight = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.ActiveHeight, "Camera.Sensor.Information.ActiveArea.Height",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            activeAreaExtendedHeight = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.ActiveExtendedHeight, "Camera.Sensor.Information.ActiveArea.ExtendedHeight",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));

            // The four margins use the same integer strategy as the active area.
            activeAreaLeftMargin = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.ActiveLeftMargin, "Camera.Sensor.Information.ActiveArea.LeftMargin",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            activeAreaTopMargin = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.ActiveTopMargin, "Camera.Sensor.Information.ActiveArea.TopMargin",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            activeAreaRightMargin = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.ActiveRightMargin, "Camera.Sensor.Information.ActiveArea.RightMargin",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            activeAreaBottomMargin = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.ActiveBottomMargin, "Camera.Sensor.Information.ActiveArea.BottomMargin",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));

            // masked area
            maskedAreaHeight = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.MaskedHeight, "Camera.Sensor.Information.MaskedArea.Height",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            // Top and bottom masked margins follow the masked height with the same integer
            // reading.
            maskedAreaTopMargin = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.MaskedTopMargin, "Camera.Sensor.Information.MaskedArea.TopMargin",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            maskedAreaBottomMargin = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.MaskedBottomMargin, "Camera.Sensor.Information.MaskedArea.BottomMargin",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));

            // secondary
            secondaryMaskedAreaHeight = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.SecondaryMaskedHeight, "Camera.Sensor.Information.Secondary.MaskedArea.Height",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            secondaryActiveAreaHeight = (ReadOnlySetting<int>)creator.CreateObject(ParameterName.SecondaryActiveHeight, "Camera.Sensor.Information.Secondary.ActiveArea.Height",
                typeof(int), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));

            // pixels
            pixelWidth = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.PixelWidth, "Camera.Sensor.Information.Pixel.Width",
                typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
            pixelHeight = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.PixelHeight, "Camera.Sensor.Information.Pixel.Height",
                typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
            // The ParameterName.PixelGapWidth value is exposed publicly as PixelGapWidth although
            // the field is named serialGapSize.
            serialGapSize = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.PixelGapWidth, "Camera.Sensor.Information.Pixel.GapWidth",
                typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
            pixelGapHeight = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.PixelGapHeight, "Camera.Sensor.Information.Pixel.GapHeight",
                typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));

        }

        #endregion /* internal */

    }
}
