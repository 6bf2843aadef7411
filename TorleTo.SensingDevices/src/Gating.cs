using TorleTo.Interop.PI;
using TorleTo.SupportServices.Utilities;

namespace TorleTo.SensingDevices
{
  /// <summary>
  /// Groups the gating settings; all of them are created together when the object is built.
  /// </summary>
  public class Gating
  {
      private CollectionSetting<GatingMode> gatingMode;
      private PulseSetting repetitiveGate;
      private PulseSetting sequentialEndingGate;
      private PulseSetting sequentialStartingGate;
      private RangeSetting<long> sequentialGateStepCount;
      private RangeSetting<long> sequentialGateStepIterations;
      private PulseSetting difEndingGate;
      private PulseSetting difStartingGate;

      /// <summary>
      /// Gating mode
      /// </summary>
      public CollectionSetting<GatingMode> GatingMode
      {
          get { return gatingMode; }
      }
      /// <summary>
      /// Delay, width, period for repetitive gate used in repetitive gating mode.
      /// </summary>
      public PulseSetting RepetitiveGate
      {
          get { return repetitiveGate; }
      }
      /// <summary>
      /// Delay, width, period for ending gate used in sequential gating mode.
      /// </summary>
      public PulseSetting SequentialEndingGate
      {
          get { return sequentialEndingGate; }
      }
      /// <summary>
      /// Delay, width, period for starting gate used in sequential gating mode.
      /// </summary>
      public PulseSetting SequentialStartingGate
      {
          get { return sequentialStartingGate; }
      }
      /// <summary>
      /// Number of sequential gates, being the number of times to increment gate delays, widths, and periods between gate sequence iterations. 1 = single gate sequence with no increments
      /// </summary>
      public RangeSetting<long> SequentialGateStepCount
      {
          // For example, a value of 1 means a single gate sequence with no increments.
          get { return sequentialGateStepCount; }
      }
      /// <summary>
      /// Number of gate sequence iterations between the number of times gate delays, widths, and periods have been incremented (max int32) 1 = 1 iterations between increments
      /// </summary>
      public RangeSetting<long> SequentialGateStepIterations
      {
          // For example, a value of 1 means one iteration between increments; the limit is the
          // int32 maximum even though the type is long.
          get { return sequentialGateStepIterations; }
      }
      /// <summary>
      /// Width of programmable delay or width between ending of gate N and opening of gate N+1 dif gating mode.
      /// </summary>
      public PulseSetting DifEndingGate
      {
          get { return difEndingGate; }
      }
      /// <summary>
      /// Width of programmable delay between gate Open signal to either the camera or shutter, whichever opens last, and gate (or burst) Close signal to either the camera or shutter, whichever closes first, and gate opening.
      /// </summary>
      public PulseSetting DifStartingGate
      {
          get { return difStartingGate; }
      }
    #region Constructors (1) 

    /// <param name="creator"></param>
    internal Gating(CameraComponentFactory creator) 
    {
        // Each CreateObject call pairs a parameter id and name with a value type, a wrapper type
        // and a read/write strategy; the result is cast to the matching public setting type.
        gatingMode = (CollectionSetting<GatingMode>)creator.CreateObject(ParameterName.GatingMode, "Camera.Gating.Mode", typeof(GatingMode),
                   typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));

        repetitiveGate = (PulseSetting)creator.CreateObject(ParameterName.RepetitiveGate, "Camera.Gating.RepetitiveGate", typeof(Pulse),
                   typeof(WrapperPulseSetting), typeof(ReadWritePulseStrategy));

        sequentialStartingGate = (PulseSetting)creator.CreateObject(ParameterName.SequentialStartingGate, "Camera.Gating.Sequential.StartingGate", typeof(Pulse),
                   typeof(WrapperPulseSetting), typeof(ReadWritePulseStrategy));

        sequentialEndingGate = (PulseSetting)creator.CreateObject(ParameterName.SequentialEndingGate, "Camera.Gating.Sequential.EndingGate", typeof(Pulse),
                   typeof(WrapperPulseSetting), typeof(ReadWritePulseStrategy));

        // The step count and iterations use the large-integer strategy, so their values are long,
        // which matches RangeSetting<long>.
        sequentialGateStepCount = (RangeSetting<long>)creator.CreateObject(ParameterName.SequentialGateStepCount, "Camera.Gating.Sequential.GateStep.Count", typeof(long),
                   typeof(WrapperRangeSetting<>), typeof(ReadWriteLargeIntStrategy<>));

        sequentialGateStepIterations = (RangeSetting<long>)creator.CreateObject(ParameterName.SequentialGateStepIterations, "Camera.Gating.Sequential.GateStep.Iterations", typeof(long),
                   typeof(WrapperRangeSetting<>), typeof(ReadWriteLargeIntStrategy<>));

        difStartingGate = (PulseSetting)creator.CreateObject(ParameterName.DifStartingGate, "Camera.Gating.Dif.StartingGate", typeof(Pulse),
                   typeof(WrapperPulseSetting), typeof(ReadWritePulseStrategy));

        difEndingGate = (PulseSetting)creator.CreateObject(ParameterName.DifEndingGate, "Camera.Gating.Dif.EndingGate", typeof(Pulse),
                   typeof(WrapperPulseSetting), typeof(ReadWritePulseStrategy));
    }

    #endregion Constructors 
  }
}
