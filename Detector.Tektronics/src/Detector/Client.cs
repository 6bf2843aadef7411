using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Detector
{
    public class Client
    {
        public bool IsConnected
        {
            get
            {
                if (pipeProxy == null) return false;
                CommunicationState state = ((ICommunicationObject)pipeProxy).State;
                // Created counts as connected because CreateChannel returns an unopened channel,
                // which WCF opens on its first call.
                return state == CommunicationState.Opened || state == CommunicationState.Created;
            }
        }

        public IService pipeProxy = null;

        public bool Connect(object instanceContext, string ip, int port, string connectionName)
        {
            try
            {
                // SecurityMode.None turns off both transport and message security for this
                // binding.
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                binding.Security.Message.ClientCredentialType = MessageCredentialType.None;
                binding.MaxBufferPoolSize = 0;
                binding.MaxBufferSize = int.MaxValue;
                binding.MaxReceivedMessageSize = int.MaxValue;
                // An idle channel is kept for up to 20 days, while each send may take up to 10
                // minutes.
                binding.ReceiveTimeout = new TimeSpan(20, 0, 0, 0);
                binding.SendTimeout = new TimeSpan(0, 0, 10, 0);
                ChannelFactory<IService> pipeFactory =
                 new ChannelFactory<IService>(
                    binding,
                    new EndpointAddress("net.tcp://" + ip + ":" + port.ToString() + "/" + connectionName));
                // CreateChannel does not contact the server, so true means only that the proxy was
                // built.
                pipeProxy = pipeFactory.CreateChannel();
                return true;
            }
            catch (Exception)                
            {
            }
            // Any exception while building the binding or factory ends here, leaving pipeProxy as
            // it was.
            return false;
        }

        /// <summary>
        /// Abort ends the channel at once; a null pipeProxy throws inside the try, and that
        /// exception is swallowed.
        /// </summary>
        public void Close()
        {
            try
            {
                ((ICommunicationObject)pipeProxy).Abort();
            }
            catch (Exception)
            { }
        }
    }
}
