/*
 * Builds a RangeSetting<T> once, in the constructor, from the camera handle, parameter id, name,
 * read-write strategy and dispatcher. GetInstance hands it back untyped as object, so the caller
 * must cast it back to RangeSetting<T>.
 */
using System;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;


namespace TorleTo.SensingDevices
{
  /// <typeparam name="T"></typeparam>
  internal class WrapperRangeSetting<T> : WrapperBase
  {

    /// <param name="cameraHwnd"></param>
    /// <param name="parameter"></param>
    /// <param name="name"></param>
    /// <param name="readWriteObj"></param>
    /// <param name="threadDispatcher"></param>
    public WrapperRangeSetting(Int64 cameraHwnd, ParameterName parameter, string name,  IReadWriteStrategy<T> readWriteObj, SynchronizingDispatcher threadDispatcher)
    {
      instance = new RangeSetting<T>(cameraHwnd, parameter, name, readWriteObj, threadDispatcher);
    }

    /// <returns></returns>
    public override object GetInstance()
    {
      return instance;
    }

    private RangeSetting<T> instance;
  }
}
