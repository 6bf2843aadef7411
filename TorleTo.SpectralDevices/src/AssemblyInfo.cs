using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyDescription("SpectralDevices is based on new MonochromatorDevice and LightSourceDevice classes, derived from the WinObjectSystem DeviceBase class. Details of DeviceBase API and it's use by Monochromator and LightSource may change before finalization, as well.")]
[assembly: Guid("4a71ad74-3675-4dfc-8f81-11e9a2db2746")]
