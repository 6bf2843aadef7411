using System;
using System.IO;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices {
    /// <summary>
    /// ReadWrite Double class
    /// </summary>
    internal class ReadWriteDoubleStrategy<T> : IReadWriteStrategy<T> {
        private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();
        private long hcam;
        private ParameterName paramId;

        public ReadWriteDoubleStrategy( long _hcam, ParameterName _paramId ) {
            hcam = _hcam;
            paramId = _paramId;
        }

        #region IReadWrite members
        /// <summary>
        /// Gets the default double value of the parameter
        /// </summary>
        /// <returns>
        /// Return the double value which is parameter's default value
        /// </returns>
        public T GetDefaultValue() {
            double retVal;
            PicamError ret;
            // The native call always works in double, and boxing lets the cast succeed only when T
            // is double. Any other T throws InvalidCastException here.
            if( ( ret = InteropCamSetting.GetParameterFloatingPointDefaultValue( hcam, paramId, out retVal ) ) != PicamError.None ) {
                string errStr = string.Format( "ReadWriteStrategy GetDefaultValue {0}", paramId.ToString() );
                handleError( errStr, ret );
            }
            object aValue = retVal;
            return (T)aValue;
        }

        /// <summary>
        /// Gets the double value
        /// </summary>
        /// <returns>
        /// Return the double value which is parameter's current value
        /// </returns>
        public T GetRWTypedValue() {
            double retVal;
            PicamError ret;
            // The error text says SetRWTypedValue although this is the read path; search logs for
            // that text when tracing read failures.
            if( (ret = InteropCamSetting.GetDoubleParameter(hcam,paramId,out retVal))!=PicamError.None ) {
                string errStr = string.Format( "ReadWriteStrategy SetRWTypedValue {0}", paramId.ToString() );
                handleError( errStr, ret );
            }
            object aValue = retVal;
            return (T)aValue;           
        }
        /// <summary>
        /// Sets value of a Double instance
        /// </summary>
        /// <remarks>
        /// Valid value is a double type
        /// </remarks>
        public void SetRWTypedValue( T input ) {
            PicamError ret;
            double aVal = Convert.ToDouble( input );
            if( (ret = InteropCamSetting.SetParameterDouble( hcam, paramId, aVal ))!=PicamError.None ) {
                string errStr = string.Format( "ReadWriteStrategy SetRWTypedValue={0} ID={1}", input.ToString(), paramId.ToString() );
                handleError( errStr, ret );
            }
        }

        /// <summary>
        /// Validates value of a Double instance
        /// CanSet
        /// </summary>
        /// <remarks>
        /// Valid value is a double type
        /// </remarks>
        public bool CanSetRWTypedValue( T input ) {
            PicamError ret;
            int canSet;
            double aVal = Convert.ToDouble( input );
            if( ( ret = InteropCamSetting.CanSetParameterDouble( hcam, paramId, aVal, out canSet ) ) != PicamError.None ) {
                string errStr = string.Format( "ReadWriteStrategy CanSetRWTypedValue={0} ID={1}", input.ToString(), paramId.ToString() );
                handleError( errStr, ret );
            }
            // Any non-zero native result means the value can be set. Failures throw, so false only
            // ever means the camera refused the value.
            return !( canSet == 0 );
        }
        #endregion
        private static void handleError( string errStr, PicamError retCode ) {
            string completeMessage = string.Format( "{0} Error {1}", errStr, retCode.ToString() );
            // The exception type is chosen from the error name. Names containing "Invalid" map to
            // ArgumentException, UnexpectedNullPointer to ArgumentNullException, and everything else to
            // IOException.
            if( retCode.ToString().Contains( "Invalid" ) ) {
                throw new ArgumentException( completeMessage );
            } else if( ( int ) PicamError.UnexpectedNullPointer == ( int ) retCode ) {
                throw new ArgumentNullException( completeMessage );
            } else {
                throw new IOException( completeMessage );
            }
        }
    }
}
