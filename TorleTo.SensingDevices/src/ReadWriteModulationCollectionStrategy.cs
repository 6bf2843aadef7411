/*
 * Translates between ModulationCollection values and the InteropPicamModulation arrays that the
 * interop layer exchanges for one camera parameter. Reads fetch an array, either current or
 * default, then copy each element's duration, frequency, phase and output signal frequency into a
 * new Modulation. Writes and write checks copy the collection the other way into a fresh array
 * before calling the interop layer. Errors go through ErrorHandler.handleError, which throws for
 * every code.
 */
using System;
using System.Collections.ObjectModel;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Provides a ReadWriteStrategy for parameters stored as a
    /// <see cref="ModulationCollection"/>.
    /// </summary>
    internal class ReadWriteModulationCollectionStrategy : IReadWriteStrategy<ModulationCollection>
    {
        private long hcam = 0;
        private ParameterName paramId;
        private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();

        public ReadWriteModulationCollectionStrategy(long _hcam, ParameterName _paramId)
        {
            this.hcam = _hcam;
            this.paramId = _paramId;
        }

        public ModulationCollection GetDefaultValue()
        {
			Collection<Modulation> ModCollection
				= new Collection<Modulation>();
			PicamError retcode = InteropCamSetting.
				GetDefaultModulations(this.hcam, this.paramId, out InteropPicamModulation[] modv);

			if (retcode != PicamError.None)
			{
				string s = String.Format("{0} {1} {2}",
					"ReadWriteModulationCollectionStrategy",
					"ReadWriteStrategy GetDefaultValue",
					this.paramId.ToString());

				ErrorHandler.handleError(s, retcode);
			}

			// Reached only when the call succeeded, since handleError always throws; the
			// collection keeps the element order of the interop array.
			foreach (InteropPicamModulation mod in modv)
			{
				ModCollection.Add(new Modulation(mod.duration,
					mod.frequency, mod.phase, mod.output_signal_frequency));
			}
			return new ModulationCollection(ModCollection);
        }

        public ModulationCollection GetRWTypedValue()
        {
            Collection<Modulation> ModCollection
                = new Collection<Modulation>();
            // Identical to GetDefaultValue except that it reads the parameter's current
            // modulations instead of its default.
            PicamError retcode = InteropCamSetting.GetModulationsValue(this.hcam, this.paramId,
                out InteropPicamModulation[] modv);

            if (retcode != PicamError.None)
            {
                string s = string.Format("{0} {1} {2}",
                    "ReadWriteModulationCollectionStrategy",
                    "ReadWriteStrategy GetRWTypedValue",
                    this.paramId.ToString());

                ErrorHandler.handleError(s, retcode);
            }

            foreach (InteropPicamModulation mod in modv)
            {
                ModCollection.Add(new Modulation(mod.duration,
                    mod.frequency, mod.phase, mod.output_signal_frequency));
            }

            return new ModulationCollection(ModCollection);
        }

		/// <summary>
		/// Writes the modulations to the camera parameter.
		/// </summary> 
		/// <param name="modulations"></param>
        public void SetRWTypedValue(ModulationCollection modulations)
        {
			PicamError retcode;

            // The array length equals modulations.Count, so an empty collection sends a
            // zero-length array.
            InteropPicamModulation[] modv = new InteropPicamModulation[modulations.Count];
            for (int i = 0; i < modulations.Count; i++)
            {
                modv[i].duration = modulations[i].Duration;
                modv[i].frequency = modulations[i].Frequency;
                modv[i].phase = modulations[i].Phase;
                modv[i].output_signal_frequency = modulations[i].OutputFrequency;
            }

			// The whole list is sent in one call, so the camera receives every modulation at once
			// rather than element by element.
			retcode = InteropCamSetting.SetModulationsValue(this.hcam,
				this.paramId, modv);

			if (retcode != PicamError.None)
			{
				string s = string.Format("{0} {1} {2}",
					"ReadWriteModulationCollectionStrategy",
					"ReadWriteStrategy SetRWTypedValue",
					this.paramId.ToString());

				ErrorHandler.handleError(s, retcode);
			}
        }

		public bool CanSetRWTypedValue(ModulationCollection modulations)
        {
			PicamError retcode;

            // Builds the same array as SetRWTypedValue, so the check sees exactly what a write
            // would send.
            InteropPicamModulation[] modv = new InteropPicamModulation[modulations.Count];
            for (int i = 0; i < modulations.Count; i++)
            {
                modv[i].duration = modulations[i].Duration;
                modv[i].frequency = modulations[i].Frequency;
                modv[i].phase = modulations[i].Phase;
                modv[i].output_signal_frequency = modulations[i].OutputFrequency;
            }

			retcode = InteropCamSetting.CanSetParameterModulationsValue(this.hcam, this.paramId,
                modv, out bool result);							   
							   
			if (retcode != PicamError.None)
			{
				string s = string.Format("{0} {1} {2}",
					"ReadWriteModulationCollectionStrategy",
					"ReadWriteStrategy SetRWTypedValue",
					this.paramId.ToString());

				ErrorHandler.handleError(s, retcode);
			}

			// Unlike the integer strategies, the interop layer returns a bool here, and it is
			// passed back unchanged.
			return result;
        }
    }
}
