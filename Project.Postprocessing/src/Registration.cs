/*
 * Creates one instance of each of nine post-processing classes in main and passes each to
 * Postprocessing.Register.
 */
using PeldaRa.Library.PlugInSystem;

namespace Project
{
    /// <summary>
    /// Registers the post-processing functions of this plug-in with the host.
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            Postprocessing.Register(new Arithmetic.Processing());
            Postprocessing.Register(new ArithmeticFile.Processing());
            // The constructor of this processing declares its four reference and calibration
            // parameters.
            Postprocessing.Register(new NormalizeByFile.Processing());
            Postprocessing.Register(new BackgroundSubtraction.Processing());
            Postprocessing.Register(new Flip.Vertical());
            Postprocessing.Register(new Flip.HorizontalWithoutAxis());
            // Merge.Merge is the Merge class inside the Project.Merge namespace.
            Postprocessing.Register(new Merge.Merge());
            Postprocessing.Register(new Remove.RemoveFrame());
            Postprocessing.Register(new Convolution.Processing());
        }
    }
}
