// The connection to the adaptive focus control service (VistaControl.Remoting.AFC) that Stage calls through pipeProxy.
using VistaControl.Remoting.AFC;

namespace MotorizedStage.Custom
{
    internal class Client
    {
        public IService pipeProxy = null;
    }
}
