using VistaControl.Remoting.AFC;

namespace MotorizedStage.Custom
{
    /// <summary>
    /// Holds the proxy of the adaptive focus control service (VistaControl.Remoting.AFC) that Stage's
    /// AFC members call; nothing creates it.
    /// </summary>
    internal class Client
    {
        public IService pipeProxy = null;
    }
}
