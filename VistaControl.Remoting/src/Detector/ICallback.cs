using System.ServiceModel;
using System.Windows;

namespace VistaControl.Remoting.Detector
{
    /// <summary>
    /// Interface for callbacks from service to client.
    /// </summary>
    [ServiceContract]
    public interface ICallback
    {
        /// <summary>
        /// Display a messagebox.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="image"></param>
        [OperationContract(IsOneWay = true)]
        void ShowMessageBox(string text, string caption, MessageBoxImage image);
    }
}
