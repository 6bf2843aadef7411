using System.ServiceModel;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace VistaControl.Remoting.AFC
{
    /// <summary>
    /// Service for the adaptive focus control.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ICallback))]
    public interface IService
    {
        /// <summary>
        /// Init for service calls the Init procedure for the adaptive focus control procedure with all its parameters.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool Init();

        /// <summary>
        /// Called from the client to enable the AFC procedure.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void EnableAFC(double currentZPosition, double laserWavelength, AFCMode mode, AFCFailureMode failureMode, double currentObjectiveMagnification);

        /// <summary>
        /// Stops the focusing procedure.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DisableAFC();

        /// <summary>
        /// Set the AFC wait mode.
        /// </summary>
        /// <param name="mode"></param>
        [OperationContract(IsOneWay = true)]
        void SetWaitMode(AFCWaitMode mode);

        /// <summary>
        /// Continue from wait external mode.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ContinueAfterExternal();

        /// <summary>
        /// Informs the service gui that the stage position might be changed by the user.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void StagePositionChanged();
    }
}
