/*
 * Thin adapter over the external filter wheel interop. Every position, presence, homing and timing
 * call goes straight to the FilterWheel instance, and the Communication instance is used only to
 * check an instrument enum and to close its port.
 */
using System.Xml.XPath;

using TorleTo.Interop.Arc.ExternalFilterWheel;

namespace TorleTo.SpectralDevices 
{
    /// <summary>
    /// External Filter Objects. This is a handle for connection to the external filter. 
    /// Although it is not as complex as the spectrometer or camera, the same thinking could apply
    /// </summary>
    internal class ExternalFilter : IExternalFilter
    {
        TorleTo.Interop.Arc.ExternalFilterWheel.FilterWheel filter = new TorleTo.Interop.Arc.ExternalFilterWheel.FilterWheel();
        Communication ComPort = new Communication();

        internal void close(int monoEnum, out int errorCode)
        {
           
            // When ValidEnum fails, Close is skipped and errorCode keeps the value ValidEnum set.
            // Otherwise Close overwrites it.
            if(ComPort.ValidEnum(monoEnum, out errorCode))
            {
                ComPort.Close(monoEnum, out errorCode);
            }
            
        }

        public bool validateFilter(int monoEnum, out int errorCode)
        {
           
            return ComPort.ValidEnum(monoEnum, out errorCode);
        }

        /// <summary>
        /// Each wrapper returns the wheel call's success flag and passes its out values through
        /// unchanged, with no range or enum check at this level.
        /// </summary>
        public bool GetMaxPosition(int monoEnum, out int position, out int errorCode)
        {
            return filter.GetMaxPosition(monoEnum, out position, out errorCode);
        }
        public bool GetMinPosition(int monoEnum, out int position, out int errorCode)
        {
            return filter.GetMinPosition(monoEnum, out position, out errorCode);
        }
        public bool GetPosition(int monoEnum, out int position, out int errorCode)
        {
            return filter.GetPosition(monoEnum, out position, out errorCode);
        }
        public bool GetPresent(int monoEnum, out int errorCode)
        {
            return filter.GetPresent(monoEnum, out errorCode);
        }
        public bool Home(int monoEnum, out int errorCode)
        {
            return filter.Home(monoEnum, out errorCode);
        }
        public bool SetPosition(int monoEnum, int position, out int errorCode)
        {
            return filter.SetPosition(monoEnum, position, out errorCode);
        }

        public bool GetPositionProcessTime(int monoEnum, int position, out int processTime, out int errorCode)
        {
            return filter.GetPositionProcessTime(monoEnum, position, out processTime, out errorCode);
        }
    }
}
