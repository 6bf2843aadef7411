/*
 * Registers the background subtraction and cosmic ray removal plug-ins with the host's online
 * correction registry, each as a new instance, when main is called.
 */
namespace PeldaRa
{
    namespace OnlineCorrection
    {
        /// <summary>
        /// This class is a astarter test
        /// </summary>
        public class TestClass : Library.PlugInSystem.PlugInBaseRegister
        {
            public void main()
            {
                Library.PlugInSystem.OnlineCorrection.Register(new PeldaRa.OnlineCorrection.BackgroundSubtraction.Class());
                Library.PlugInSystem.OnlineCorrection.Register(new PeldaRa.OnlineCorrection.CosmicRayRemoval.Class());
            }
        }
    }
}
