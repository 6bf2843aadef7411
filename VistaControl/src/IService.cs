using System.ServiceModel;
using VistaControl.Remoting;


namespace PeldaRa
{
    /// <summary>
    /// WCF contract of the remote control: the text protocol (each text sent returns one text
    /// reply), the acquisition window, the acquisition and spectrometer parameters, the
    /// acquisition, its data and the setups. A client that calls InitEvent gets each new spectrum
    /// through ICallback.DataChanged.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ICallback))]
    public interface IService
    {
        [OperationContract]
        string SendReceive(string text);
        [OperationContract]
        bool OpenAcquisitionWindow();
        [OperationContract]
        bool InitEvent();
        [OperationContract]
        bool ClearEvent();
        [OperationContract]
        AcquisitionParameters GetAcquisitionParameters();
        [OperationContract]
        bool SetAcquisitionParameters(AcquisitionParameters parameters);
        [OperationContract]
        SpectrometerParameters GetSpectrometerParameters();
        [OperationContract]
        bool SetSpectrometerParameters(SpectrometerParameters parameters);
        [OperationContract]
        bool MoveToWavelength(double wavelengthInNanometer);
        [OperationContract]
        double GetCurrentWavelength();
        [OperationContract]
        bool StartSingleAcquisition();
        [OperationContract]
        bool StartContiniousAcquisition();
        [OperationContract]
        bool StopAcquisition();
        [OperationContract]
        VistaControl.Remoting.AcquisitionState GetAcquisitionState();
        [OperationContract]
        void ClearAcquisitionState();
        [OperationContract]
        Frame GetActualData();
        [OperationContract]
        string[] GetSetupStrings();
        [OperationContract]
        bool SelectSetupByString(string setupName);
        [OperationContract]
        bool SetSetup();
        [OperationContract]
        void DisplayEnabled(bool isEnabled);
    }
}
