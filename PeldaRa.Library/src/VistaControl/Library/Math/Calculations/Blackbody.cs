using PeldaRa.Document;
using VistaControl.Documents.Specials;

namespace VistaControl.Library.Math.Calculations
{
	public static class Blackbody
	{
		/// <summary>
		/// Calculates the Planck intensity of a black body for a given wavelength and temperature.
		/// </summary>
		/// <param name="lambda">Wavelength in nanometer</param>
		/// <param name="temperature">Temperature in Kelvin</param>
		/// <param name="emissivity">Emissivity</param>
		/// <returns>Intensity</returns>
		public static double CalcPlanckIntensity(double emissivity, double lambda, double temperature)
		{
			// Converts nanometres to metres before the SI constants are applied.
			lambda *= 1e-9; // in Meter umrechnen

			double epsilon = emissivity;// in [0...1]
			double T = temperature; // in Kelvin
			double h = Constants.PlancksConstant; // Plancksche Wirkungsquantum [W s^2] or [J s] 
			double k = Constants.Boltzmann; // Boltzmann-Konstante [J/K]
			double c = Constants.SpeedOfLight; // Lichtgeschwindigkeit
			double pi = System.Math.PI;


			double B0 = epsilon * ((2.0 * pi * h * c * c) / System.Math.Pow(lambda, 5));
			// Planck spectral exitance with emissivity: 2*pi*h*c^2/lambda^5 times
			// 1/(exp(hc/(lambda k T)) - 1).
			double exp = 1.0 / (System.Math.Exp((h * c) / (lambda * k * T)) - 1.0);
			double i = B0 * exp;
			return i;
		}

		/// <summary>
		/// wenn TemperaturKalibrierungsLampe größer 0 ist
		/// dann muss die Kalibrierungskurve gegeben sein
		/// wenn für eine Temperatur (z.B. Schwarzkörperstrahler) Daten gegeben sind,
		/// dann wird gegliched und für die Kalibrierungskomponente wid temeraturPlanck verwendet
		/// </summary>
		public static double CalcPlanckTemperature(Document docData, Document docCalibrationLamp, double temperatureCalibrationLamp)
		{
			try
			{
				// Works on clones so the caller's documents stay unchanged.
				Document doc = docData.Clone();

				CurveFitting curveFitting = new CurveFitting(doc);
				Frame frame = doc.FirstFrame;

				double origMax = frame.MaxValue;

				Frame frameCalibrationLamp = docCalibrationLamp.Clone().FirstFrame;
				Document docCalibrationCurve = docCalibrationLamp.Clone();
				// The ideal lamp curve, normalised to its peak below, turns the measured lamp into
				// a per-pixel response; dividing the data by it removes the instrument response.
				docCalibrationCurve.FirstFrame.Data = curveFitting.CalcPlanckCurveIntensities(1, temperatureCalibrationLamp);
				Frame frameCalibrationCurve = docCalibrationCurve.FirstFrame;
				frameCalibrationCurve.DivideValue(frameCalibrationCurve.MaxValue);
				frameCalibrationLamp.DivideFrame(frameCalibrationCurve);

				frame.DivideFrame(frameCalibrationLamp);

				// Rescale so the corrected spectrum keeps the original peak height for the fit.
				frame.DivideValue(frame.MaxValue);
				frame.MultiplyValue(origMax);

				var ret = curveFitting.FitPlanck(0.5, temperatureCalibrationLamp);
				if (!ret.HasValue)
					return double.NaN;
				return ret.Value.value;
				// das funktioniert nur wenn der Peak in Bildmitte (zur Zeit) ist!
			}
			catch (System.Exception)
			{
				// Any failure reports NaN instead of throwing.
				return double.NaN;
			}
		}
		public static double CalcWienIntensity(double emissivity, double lambda, double temperature)
		{
			lambda *= 1e-9; // in Meter umrechnen

			double epsilon = emissivity;// in [0...1]
			double T = temperature; // in Kelvin
			double h = Constants.PlancksConstant; // W s^2		or J 

			double k = Constants.Boltzmann; // J/K
			double c = Constants.SpeedOfLight;



			double B0 = epsilon * ((2.0 * System.Math.PI * h * c * c) / System.Math.Pow(lambda, 5));
			// The Wien approximation drops the -1 in the denominator, close to Planck when
			// hc/(lambda k T) is large.
			double exp = System.Math.Exp(-(h * c) / (lambda * k * T));
			double I = B0 * exp;
			return I;
		}

		public static double CalcWienTemperature(Document docData, Document docCalibrationLamp, double temperatureCalibrationLamp)
		{
			try
			{
				// This version works directly on the passed documents, so docData and the lamp
				// frame are changed in place.
				CurveFitting curveFitting = new CurveFitting(docData);
				Frame frame = docData.FirstFrame;
				double origMax = frame.MaxValue;

				Frame frameCalibrationLamp = docCalibrationLamp.FirstFrame;
				Document docCalibrationCurve = docCalibrationLamp.Clone();
				docCalibrationCurve.FirstFrame.Data = curveFitting.CalcWienCurveIntensities(1, temperatureCalibrationLamp);
				Frame frameCalibrationCurve = docCalibrationCurve.FirstFrame;
				frameCalibrationCurve.DivideValue(frameCalibrationCurve.MaxValue);
				frameCalibrationLamp.DivideFrame(frameCalibrationCurve);

				frame.DivideFrame(frameCalibrationLamp);

				frame.DivideValue(frame.MaxValue);
				frame.MultiplyValue(origMax);

				var ret = curveFitting.FitPlanck(0.5, temperatureCalibrationLamp);
				if (!ret.HasValue)
					return double.NaN;
				return ret.Value.value;
				// das funktioniert nur wenn der Peak in Bildmitte (zur Zeit) ist!
			}
			catch (System.Exception)
			{
				return double.NaN;
			}

		}


	}

}
