using TorleTo.Interop.Arc.Monochromator;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// The filter wheel built into a monochromator, addressed through the monochromator's handle.
    /// </summary>
    internal class InternalFilter : IExternalFilter
    {
        Filter filter = new Filter();
        Communication ComPort = new Communication();

        public bool validateFilter(int monoEnum, out int errorCode)
        {
            return ComPort.ValidEnum(monoEnum, out errorCode);
        }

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
