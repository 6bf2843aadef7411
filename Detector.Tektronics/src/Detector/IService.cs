/*
 * WCF service contract through which a caller opens an instrument resource by name, sends text
 * commands with or without a string reply, and closes it.
 */
using System.ServiceModel;

namespace Detector
{
    [ServiceContract]
    public interface IService
    {
        [OperationContract]
        bool Open(string resource);

        [OperationContract]
        bool Close();

        [OperationContract]
        bool SendCommand(string command);

        [OperationContract]
        string SendCommandWithResult(string command);
    }
}
