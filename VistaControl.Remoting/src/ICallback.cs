using System.ServiceModel;

namespace VistaControl.Remoting
{
    /// <summary>
    /// Callbacks from the application to a remote client. The callback channel is also the
    /// communication object, so the service can check its State before calling.
    /// </summary>
    [ServiceContract]
    public interface ICallback : ICommunicationObject
    {
        /// <summary>
        /// The newest spectrum after an acquisition ended (null when there is none).
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DataChanged(Frame frame);
    }
}
