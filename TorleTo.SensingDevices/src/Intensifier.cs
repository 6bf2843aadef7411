/*
 * Groups camera parameters into typed setting objects for an image intensifier and for hardware
 * trigger and output signals. Each setting comes from a factory call that gets a parameter
 * identifier, a dotted object name, a value type, a wrapper type and a read/write strategy type.
 * The constructor then casts the untyped result to the expected setting class.
 * WrapperCollectionSetting shows the wrapper shape: it builds one setting in its constructor and
 * returns it from GetInstance. ModulationSetting passes its typed read, write, default and
 * validation calls to a strategy object and supplies its own constraint manager to its base class.
 */
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Bundles the intensifier's settings. All of them are created together when the object is
    /// constructed, and from then on they are only exposed through getters.
    /// </summary>
    public class Intensifier
    {	
        /// <summary>
        /// Each getter returns the field filled by the constructor, so repeated reads give the same
        /// setting object. Within this class only the constructor assigns the fields.
        /// </summary>
        public CollectionSetting<bool> GatingBracketed => gatingBracketed;
        public ReadOnlySetting<IntensifierOptions> Options => options;
        public CollectionSetting<bool> ModulationEnabled => modulationEnabled;
        public RangeSetting<double> ModulationDuration => modulationDuration;
        public RangeSetting<double> ModulationFrequency => modulationFrequency;
        public RangeSetting<double> ModulationRepetitivePhase => modulationRepetitivePhase;
        public RangeSetting<double> ModulationSequentialStartingPhase => modulationSequentialStartingPhase;
        public RangeSetting<double> ModulationSequentialEndingPhase => modulationSequentialEndingPhase;
        public ModulationSetting ModulationCustomSequence => modulationCustomSequence;
        public ReadOnlySetting<PhotocathodeSensitivity> PhotocathodeSensitivity => photocathodeSensitivity;
        public ReadOnlySetting<GatingSpeed> GatingSpeed => gatingSpeed;
        public ReadOnlySetting<PhosphorType> PhosphorType => phosphorType;
        public ReadOnlySetting<double> IntensifierDiameter => intensifierDiameter;
        public CollectionSetting<bool> Enabled => enabled;
        public ReadOnlySetting<IntensifierStatus> Status => status;
        public RangeSetting<int> Gain => gain;
        public CollectionSetting<EMIccdGainControlMode> EMIccdGainControlMode => emIccdGainControlMode;
        public RangeSetting<int> EMIccdGain => emIccdGain;
        public RangeSetting<double> PhosphorDecayDelay => phosphorDecayDelay;
        public CollectionSetting<double> PhosphorDecayDelayResolution => phosphorDecayDelayResolution;

        /// <summary>
        /// Backing fields in a different order from the getters. Only the constructor writes them,
        /// so the order has no effect.
        /// </summary>
        private CollectionSetting<bool> enabled;
        private ReadOnlySetting<IntensifierStatus> status;
        private RangeSetting<int> gain;
        private CollectionSetting<EMIccdGainControlMode> emIccdGainControlMode;
        private RangeSetting<int> emIccdGain;
        private RangeSetting<double> phosphorDecayDelay;
        private CollectionSetting<double> phosphorDecayDelayResolution;
        private CollectionSetting<bool> gatingBracketed;
        private ReadOnlySetting<IntensifierOptions> options;
        private CollectionSetting<bool> modulationEnabled;
        private RangeSetting<double> modulationDuration;
        private RangeSetting<double> modulationFrequency;
        private RangeSetting<double> modulationRepetitivePhase;
        private RangeSetting<double> modulationSequentialStartingPhase;
        private RangeSetting<double> modulationSequentialEndingPhase;
        private ModulationSetting modulationCustomSequence;
        private ReadOnlySetting<PhotocathodeSensitivity> photocathodeSensitivity;
        private ReadOnlySetting<GatingSpeed> gatingSpeed;
        private ReadOnlySetting<PhosphorType> phosphorType;
        private ReadOnlySetting<double> intensifierDiameter;

        /// <summary>
        /// Internal, so only code in this assembly can build an Intensifier. The factory decides
        /// the concrete object behind each call. The casts here fix the class each result must be:
        /// a non-null result of another class throws InvalidCastException, while a null result is
        /// stored as null.
        /// </summary>
        internal Intensifier(CameraComponentFactory creator)
        {
            // A bool value paired with ReadWriteIntStrategy. Boolean switches in this class go
            // through the int-based strategy instead of a bool-specific one.
            gatingBracketed 		        = (CollectionSetting<bool>)creator.CreateObject(ParameterName.BracketGating, "Camera.Intensifier.Gating.Bracketed", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // Read-only information values pair WrapperReadOnlySetting with a Read strategy, which
            // gives no write path, unlike the ReadWrite strategies used for adjustable values.
            options 				        = (ReadOnlySetting<IntensifierOptions>)creator.CreateObject(ParameterName.IntensifierOptions, "Camera.Intensifier.Information.Options", typeof(IntensifierOptions), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            modulationEnabled 		        = (CollectionSetting<bool>)creator.CreateObject(ParameterName.EnableModulation, "Camera.Intensifier.Modulation.Enabled", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // Double-valued adjustable parameters pair WrapperRangeSetting with
            // ReadWriteDoubleStrategy. The result is cast to RangeSetting<double>, so the factory
            // must build a range setting for these.
            modulationDuration 		        = (RangeSetting<double>)creator.CreateObject(ParameterName.ModulationDuration, "Camera.Intensifier.Modulation.Duration", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            modulationFrequency 	        = (RangeSetting<double>)creator.CreateObject(ParameterName.ModulationFrequency, "Camera.Intensifier.Modulation.Frequency", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            modulationRepetitivePhase 	    = (RangeSetting<double>)creator.CreateObject(ParameterName.RepetitiveModulationPhase, "Camera.Intensifier.Modulation.RepetitivePhase", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            // The starting and ending sequential phases are two separate range settings. Nothing
            // in this class checks one against the other.
            modulationSequentialStartingPhase = (RangeSetting<double>)creator.CreateObject(ParameterName.SequentialStartingModulationPhase, "Camera.Intensifier.Modulation.Sequential.StartingPhase", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            modulationSequentialEndingPhase   = (RangeSetting<double>)creator.CreateObject(ParameterName.SequentialEndingModulationPhase, "Camera.Intensifier.Modulation.Sequential.EndingPhase", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            // Enum-typed information such as photocathode sensitivity is read through
            // ReadIntStrategy, the same int-based path used for the bool switches.
            photocathodeSensitivity		    = (ReadOnlySetting<PhotocathodeSensitivity>)creator.CreateObject(ParameterName.PhotocathodeSensitivity, "Camera.Intensifier.Information.PhotocathodeSensitivity", typeof(PhotocathodeSensitivity), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            gatingSpeed 			        = (ReadOnlySetting<GatingSpeed>)creator.CreateObject(ParameterName.GatingSpeed, "Camera.Intensifier.Information.GatingSpeed", typeof(GatingSpeed), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            phosphorType 			        = (ReadOnlySetting<PhosphorType>)creator.CreateObject(ParameterName.PhosphorType, "Camera.Intensifier.Information.PhosphorType", typeof(PhosphorType), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            // The only read-only double here, so it uses ReadDoubleStrategy rather than
            // ReadIntStrategy.
            intensifierDiameter 	        = (ReadOnlySetting<double>)creator.CreateObject(ParameterName.IntensifierDiameter, "Camera.Intensifier.Information.IntensifierDiameter", typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
            // The custom sequence uses non-generic wrapper and strategy types because its value is
            // a whole ModulationCollection. The result is cast to ModulationSetting rather than to
            // a generic setting class.
            modulationCustomSequence        = (ModulationSetting)creator.CreateObject(ParameterName.CustomModulationSequence, "Camera.Intensifier.Modulation.CustomSequence", typeof(ModulationCollection), typeof(WrapperModulationSetting), typeof(ReadWriteModulationCollectionStrategy));
            enabled			                = (CollectionSetting<bool>)creator.CreateObject(ParameterName.EnableIntensifier, "Camera.Intensifier.Enabled", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            status			                = (ReadOnlySetting<IntensifierStatus>)creator.CreateObject(ParameterName.IntensifierStatus, "Camera.Intensifier.Status", typeof(IntensifierStatus), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
            gain			                = (RangeSetting<int>)creator.CreateObject(ParameterName.IntensifierGain, "Camera.Intensifier.Gain", typeof(int), typeof(WrapperRangeSetting<>), typeof(ReadWriteIntStrategy<>));
            // An enum-valued mode carried through the int strategy, presented as a collection
            // setting like the bool switches.
            emIccdGainControlMode	        = (CollectionSetting<EMIccdGainControlMode>)creator.CreateObject(ParameterName.EMIccdGainControlMode, "Camera.Intensifier.EMIccd.GainControlMode", typeof(EMIccdGainControlMode), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // An int-valued range setting that uses ReadWriteIntStrategy directly, as does Gain
            // above.
            emIccdGain			            = (RangeSetting<int>)creator.CreateObject(ParameterName.EMIccdGain, "Camera.Intensifier.EMIccd.Gain", typeof(int), typeof(WrapperRangeSetting<>), typeof(ReadWriteIntStrategy<>));
            phosphorDecayDelay		        = (RangeSetting<double>)creator.CreateObject(ParameterName.PhosphorDecayDelay, "Camera.Intensifier.PhosphorDecayDelay", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            // A double value exposed as a CollectionSetting rather than a RangeSetting, unlike
            // PhosphorDecayDelay just above. Callers must treat its allowed values through the
            // collection setting's interface.
            phosphorDecayDelayResolution    = (CollectionSetting<double>)creator.CreateObject(ParameterName.PhosphorDecayDelayResolution, "Camera.Intensifier.PhosphorDecayDelayResolution", typeof(double), typeof(WrapperCollectionSetting<>), typeof(ReadWriteDoubleStrategy<>));
        }
    }

    /// <summary>
    /// Bundles the trigger, output-signal, sync and modulation-output settings of the camera's
    /// hardware inputs and outputs. It is built the same way as Intensifier: one factory call per
    /// setting, made in the constructor.
    /// </summary>
    public class HardwareIO
    {
        public CollectionSetting<bool> AuxOutputEnabled => auxOutputEnabled;
        /// <summary>
        /// The only pulse-valued setting in this class. Its object comes from a dedicated wrapper
        /// and strategy rather than a generic one.
        /// </summary>
        public PulseSetting AuxOutputGate => auxOutputGate;
        public CollectionSetting<TriggerSource> TriggerSource => triggerSource;
        public CollectionSetting<TriggerResponse> TriggerResponse => triggerResponse;
        public CollectionSetting<TriggerDetermination> TriggerDetermination => triggerDetermination;
        public RangeSetting<double> TriggerFrequency => triggerFrequency;
        public CollectionSetting<TriggerTermination> TriggerTermination => triggerTermination;
        public CollectionSetting<TriggerCoupling> TriggerCoupling => triggerCoupling;
        public RangeSetting<double> TriggerThreshold => triggerThreshold;
        public RangeSetting<double> TriggerDelay => triggerDelay;
        public CollectionSetting<OutputSignal> OutputSignal => outputSignal;
        public CollectionSetting<bool> InvertOutputSignal => invertOutputSignal;
        public CollectionSetting<OutputSignal> OutputSignal2 => outputSignal2;
        public CollectionSetting<bool> InvertOutputSignal2 => invertOutputSignal2;
        public CollectionSetting<bool> SyncMasterEnabled => syncMasterEnabled;
        public RangeSetting<double> SyncMaster2Delay => syncMaster2Delay;
        public CollectionSetting<bool> ModulationOutputSignalEnabled => modulationOutputSignalEnabled;
        public RangeSetting<double> ModulationOutputSignalFrequency => modulationOutputSignalFrequency;
        public RangeSetting<double> ModulationOutputSignalAmplitude => modulationOutputSignalAmplitude;
        public CollectionSetting<bool> AnticipateWithPreTrigger => anticipateWithPreTrigger;
        public RangeSetting<double> DelayFromPreTrigger => delayFromPreTrigger;

        /// <summary>
        /// Backing fields. Only the constructor below writes them, and the getters above expose
        /// them.
        /// </summary>
        private CollectionSetting<TriggerSource> triggerSource;

        private CollectionSetting<TriggerResponse> triggerResponse;

        private CollectionSetting<TriggerDetermination> triggerDetermination;

        private RangeSetting<double> triggerFrequency;

        private CollectionSetting<TriggerTermination> triggerTermination;

        private CollectionSetting<TriggerCoupling> triggerCoupling;

        private RangeSetting<double> triggerThreshold;

        private RangeSetting<double> triggerDelay;

        private CollectionSetting<OutputSignal> outputSignal;

        private CollectionSetting<bool> invertOutputSignal;

        private CollectionSetting<OutputSignal> outputSignal2;

        private CollectionSetting<bool> invertOutputSignal2;

        private CollectionSetting<bool> auxOutputEnabled;

        private PulseSetting auxOutputGate;
        
        private CollectionSetting<bool> syncMasterEnabled;

        private RangeSetting<double> syncMaster2Delay;

        private CollectionSetting<bool> modulationOutputSignalEnabled;

        private RangeSetting<double> modulationOutputSignalFrequency;
        private RangeSetting<double> modulationOutputSignalAmplitude;
        private CollectionSetting<bool> anticipateWithPreTrigger;
        private RangeSetting<double> delayFromPreTrigger;

        /// <summary>
        /// Internal constructor. As in Intensifier, each line casts the factory result to the
        /// declared setting class, so the wrapper and strategy types given must yield an object of
        /// that class.
        /// </summary>
        internal HardwareIO(CameraComponentFactory creator)
        {
            // Enum-valued trigger options (source, response, determination, termination, coupling)
            // all pair WrapperCollectionSetting with ReadWriteIntStrategy.
            triggerSource				= (CollectionSetting<TriggerSource>)creator.CreateObject(ParameterName.TriggerSource, "Camera.HardwareIO.Trigger.Source", typeof(TriggerSource), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            triggerResponse				= (CollectionSetting<TriggerResponse>)creator.CreateObject(ParameterName.TriggerResponse, "Camera.HardwareIO.Trigger.Response", typeof(TriggerResponse), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            triggerDetermination		= (CollectionSetting<TriggerDetermination>)creator.CreateObject(ParameterName.TriggerDetermination, "Camera.HardwareIO.Trigger.Determination", typeof(TriggerDetermination), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // Numeric trigger values (frequency, threshold, delay) pair WrapperRangeSetting with
            // ReadWriteDoubleStrategy and are cast to RangeSetting<double>.
            triggerFrequency			= (RangeSetting<double>)creator.CreateObject(ParameterName.TriggerFrequency, "Camera.HardwareIO.Trigger.Frequency", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            triggerTermination			= (CollectionSetting<TriggerTermination>)creator.CreateObject(ParameterName.TriggerTermination, "Camera.HardwareIO.Trigger.Termination", typeof(TriggerTermination), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            triggerCoupling				= (CollectionSetting<TriggerCoupling>)creator.CreateObject(ParameterName.TriggerCoupling, "Camera.HardwareIO.Trigger.Coupling", typeof(TriggerCoupling), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            triggerThreshold			= (RangeSetting<double>)creator.CreateObject(ParameterName.TriggerThreshold, "Camera.HardwareIO.Trigger.Threshold", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            triggerDelay				= (RangeSetting<double>)creator.CreateObject(ParameterName.TriggerDelay, "Camera.HardwareIO.Trigger.Delay", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            outputSignal				= (CollectionSetting<OutputSignal>)creator.CreateObject(ParameterName.OutputSignal, "Camera.HardwareIO.OutputSignal", typeof(OutputSignal), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            invertOutputSignal			= (CollectionSetting<bool>)creator.CreateObject(ParameterName.InvertOutputSignal, "Camera.HardwareIO.InvertOutputSignal", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // The second output signal repeats the first one's setup with its own parameter ids
            // and object names, so the two can be configured separately.
            outputSignal2				= (CollectionSetting<OutputSignal>)creator.CreateObject(ParameterName.OutputSignal2, "Camera.HardwareIO.OutputSignal2", typeof(OutputSignal), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            invertOutputSignal2			= (CollectionSetting<bool>)creator.CreateObject(ParameterName.InvertOutputSignal2, "Camera.HardwareIO.InvertOutputSignal2", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            auxOutputEnabled			= (CollectionSetting<bool>)creator.CreateObject(ParameterName.EnableAuxOutput, "Camera.HardwareIO.AuxOutput.Enabled", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // A Pulse value goes through WrapperPulseSetting and ReadWritePulseStrategy. Both are
            // non-generic, because the value type is fixed.
            auxOutputGate				= (PulseSetting)creator.CreateObject(ParameterName.AuxOutput, "Camera.HardwareIO.AuxOutput.Gate", typeof(Pulse), typeof(WrapperPulseSetting), typeof(ReadWritePulseStrategy));
            syncMasterEnabled			= (CollectionSetting<bool>)creator.CreateObject(ParameterName.EnableSyncMaster, "Camera.HardwareIO.SyncMaster.Enabled", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // The parameter id, object name and property all carry the 2 as they stand. It sits
            // under the SyncMaster branch next to the Enabled switch.
            syncMaster2Delay			= (RangeSetting<double>)creator.CreateObject(ParameterName.SyncMaster2Delay, "Camera.HardwareIO.SyncMaster.SyncMaster2Delay", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            modulationOutputSignalEnabled	= (CollectionSetting<bool>)creator.CreateObject(ParameterName.EnableModulationOutputSignal, "Camera.HardwareIO.Modulation.OutputSignal.Enabled", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            modulationOutputSignalFrequency = (RangeSetting<double>)creator.CreateObject(ParameterName.ModulationOutputSignalFrequency, "Camera.HardwareIO.Modulation.OutputSignal.Frequency", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            modulationOutputSignalAmplitude	= (RangeSetting<double>)creator.CreateObject(ParameterName.ModulationOutputSignalAmplitude, "Camera.HardwareIO.Modulation.OutputSignal.Amplitude", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            // Parameter id AnticipateTrigger backs the property AnticipateWithPreTrigger. Its
            // object name sits under the Trigger branch together with DelayFromPreTrigger below.
            anticipateWithPreTrigger		= (CollectionSetting<bool>)creator.CreateObject(ParameterName.AnticipateTrigger, "Camera.HardwareIO.Trigger.AnticipateWithPreTrigger", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            delayFromPreTrigger				= (RangeSetting<double>)creator.CreateObject(ParameterName.DelayFromPreTrigger, "Camera.HardwareIO.Trigger.DelayFromPreTrigger", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
        }
    }

    /// <summary>
    /// Wrapper that owns one CollectionSetting&lt;T&gt;. It is one of the wrapper types named in
    /// the factory calls above for collection settings.
    /// </summary>
    internal class WrapperCollectionSetting<T> : WrapperBase
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every GetInstance call returns
        /// this same object.
        /// </summary>
        private CollectionSetting<T> instance;

        /// <summary>
        /// Passes every argument straight to the CollectionSetting constructor. The strategy must
        /// implement IReadWriteStrategy&lt;T&gt; for the same T as the wrapper, or the call does
        /// not compile.
        /// </summary>
        public WrapperCollectionSetting(long cameraHandle, ParameterName parameterId, string objectName, IReadWriteStrategy<T> readWriteObj, TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            instance = new CollectionSetting<T>(cameraHandle, parameterId, objectName, readWriteObj, threadDispatcher);
        }

        /// <summary>
        /// Returns the setting typed as object, so callers must cast it. The casts in Intensifier
        /// and HardwareIO are that step for the objects their factory calls return.
        /// </summary>
        public override object GetInstance()
        {
            return instance;
        }
    }

    /// <summary>
    /// Read/write setting whose value is a whole ModulationCollection. It stores no value itself:
    /// reads, writes, defaults and write checks all go to the strategy it was given.
    /// </summary>
    public class ModulationSetting : ReadWriteSetting<ModulationCollection>
    {
        public ModulationConstraintManager ConstraintManager => constraintManager_;

        /// <summary>
        /// Stored by the constructor and used by each override below. A null strategy is not
        /// rejected here, so the first override call would throw NullReferenceException.
        /// </summary>
        IReadWriteStrategy<ModulationCollection> readWriteObj_;
        /// <summary>
        /// Built in the constructor. It serves both the public ConstraintManager getter and
        /// GetManager.
        /// </summary>
        ModulationConstraintManager constraintManager_;

        /// <summary>
        /// The base class receives the handle, id, object name and dispatcher. The strategy stays
        /// in this class.
        /// </summary>
        internal ModulationSetting(long cameraHandle, ParameterName parameterId, string objectName, IReadWriteStrategy<ModulationCollection> readWriteObj, TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
            : base(cameraHandle, parameterId, objectName, threadDispatcher)
        {
            readWriteObj_ = readWriteObj;
            // The constraint manager gets the same camera handle, parameter id and dispatcher as
            // the setting, so both refer to the same camera parameter.
            constraintManager_ = new ModulationConstraintManager(cameraHandle, parameterId, threadDispatcher);
        }

        /// <summary>
        /// Hands the base class the modulation-specific manager. This compiles only because
        /// ModulationConstraintManager is usable as a
        /// ConstraintManager&lt;ModulationCollection&gt;.
        /// </summary>
        protected override ConstraintManager<ModulationCollection> GetManager()
        {
            return this.ConstraintManager;
        }

        /// <summary>
        /// The default collection comes from the strategy, not from any value cached in this class.
        /// </summary>
        protected override ModulationCollection GetDefaultValue()
        {
            return readWriteObj_.GetDefaultValue();
        }

        /// <summary>
        /// Each read goes through the strategy, so the result reflects whatever the strategy reads
        /// at call time.
        /// </summary>
        protected override ModulationCollection GetRWTypedValue()
        {
            return readWriteObj_.GetRWTypedValue();
        }

        /// <summary>
        /// Writes go straight to the strategy. No validation happens here; CanSetRWTypedValue is a
        /// separate call that the base class may make.
        /// </summary>
        protected override void SetRWTypedValue(ModulationCollection value)
        {
            readWriteObj_.SetRWTypedValue(value);
        }

        /// <summary>
        /// Asks the strategy whether the value can be written, without writing it.
        /// </summary>
        protected override bool CanSetRWTypedValue(ModulationCollection value)
        {
            return readWriteObj_.CanSetRWTypedValue(value);
        }
    }
}
