// wrapper base for pi generic setting class instantiation.

using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Lets differently typed settings be held behind one base type and retrieved as object.
	/// </summary>
	internal abstract class WrapperBase
	{
		protected WrapperBase(){}
        public abstract object GetInstance();
	}

	internal class WrapperModulationSetting : WrapperBase
	{
		private ModulationSetting instance;

        public WrapperModulationSetting(long cameraHwnd,
            ParameterName parameter, string name,
            IReadWriteStrategy<ModulationCollection> readWriteObj,
            SynchronizingDispatcher threadDispatcher)
		{
            // The setting is built once, at construction, so every GetInstance call returns that
            // same instance.
            this.instance = new ModulationSetting(cameraHwnd, parameter, name, readWriteObj, threadDispatcher);
		}
		
	    public override object GetInstance()
	    {
	        return this.instance;
	    }
	}
}
