using System.ServiceModel;

namespace VistaControl.Remoting.AFC
{
    /// <summary>
    /// Interface for callbacks from service to client.
    /// </summary>
    [ServiceContract]
    public interface ICallback
    {
        /// <summary>
        /// Returns current stage z position.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        double GetZPosition();

        /// <summary>
        /// Set a new z position.
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        [OperationContract]
        bool SetZPosition(double pos);

        /// <summary>
        /// Move up by a certain amount.
        /// </summary>
        [OperationContract]
        double MoveUp(double value);

        /// <summary>
        /// Move down by a certain amount.
        /// </summary>
        [OperationContract]
        double MoveDown(double value);

        /// <summary>
        /// The service calls this to report each AFCState change to the client. It is a two-way
        /// operation, so the service waits for the client to return, even though the method returns
        /// nothing.
        /// </summary>
        [OperationContract]
        void SetAdFoConState(AFCState state);
    }
}
