namespace TorleTo.DataProcessing
{
    /// <summary>Enumeration of intensity calibration data normilazation methods.</summary>
    public enum IntensityCalibrationNormalization
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Attenuate wavelengths that are outside the bounds of the intensity calibration data.</summary>
        Attenuate=1,
        /// <summary>Scale data so that peak response equals one.</summary>
        ScaleToUnity=2,
        /// <summary>Scale data so that peak response matches the maximum frame data value.</summary>
        ScaleToMaximum=3
    };
    /// <summary>Enumeration of pointwise binary operations.</summary>
    public enum PointwiseBinaryOperation
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Adding</summary>
        Addition=1,
        /// <summary>Subtracting</summary>
        Subtraction=2,
        /// <summary>Multiplying</summary>
        Multiplication=3,
        /// <summary>Dividing</summary>
        Division=4,
        /// <summary>Minimum</summary>
        Minimum=5,
        /// <summary>Maximum</summary>
        Maximum=6
    };
    /// <summary>Enumeration of pointwise unary operations.</summary>
    public enum PointwiseUnaryOperation
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Inverse</summary>
        Inverse=1,
        /// <summary>Square root</summary>
        SquareRoot=2,
        /// <summary>Power</summary>
        Power=3,
        /// <summary>Exponential</summary>
        Exponential=4,
        /// <summary>Natural logarithm</summary>
        Logarithm=5
    };
    /// <summary>Enumeration of reduction operations.</summary>
    public enum ReductionOperation
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Finding minimum</summary>
        Minimum=1,
        /// <summary>Finding maximum</summary>
        Maximum=2,
        /// <summary>Computing average</summary>
        Average=3,
        /// <summary>Computing sum</summary>
        Sum=4,
        /// <summary>Computing standard deviation</summary>
        StandardDeviation=5
    };
}
