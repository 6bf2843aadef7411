using System;
using System.ServiceModel;
using System.Xml;

namespace VistaControl.Remoting
{
    /// <summary>
    /// WCF server base: Open hosts the deriving service class with a ServiceHost at
    /// net.tcp://localhost:port/name, with one endpoint for each service contract the class
    /// implements. WCF creates the service instances itself (the class needs a parameterless
    /// constructor); the instance Open is called on only holds the host.
    /// </summary>
    public class Server
    {
        private ServiceHost host = null;

        public void Open(string name, int port)
        {
            Close();
            // the binding the program's clients use; frames need large messages and arrays, and an
            // idle session waiting for callbacks is kept for twenty days
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            binding.ReceiveTimeout = TimeSpan.FromDays(20);
            ServiceHost serviceHost = new ServiceHost(GetType(), new Uri("net.tcp://localhost:" + port.ToString() + "/" + name));
            foreach (Type contract in GetType().GetInterfaces())
                if (contract.IsDefined(typeof(ServiceContractAttribute), false))
                    serviceHost.AddServiceEndpoint(contract, binding, "");
            serviceHost.Open();
            host = serviceHost;
        }

        public void Close()
        {
            if (host == null)
                return;
            try
            {
                host.Close();
            }
            catch (Exception)
            {
                host.Abort();
            }
            host = null;
        }
    }
}
