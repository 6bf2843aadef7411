using System.ServiceModel;


namespace PeldaRa
{
    /// <summary>
    /// WCF contract with one request-reply operation: each text sent returns one text reply.
    /// </summary>
    [ServiceContract]
    public interface IService
    {
        [OperationContract]
        string SendReceive(string text);
    }
}
