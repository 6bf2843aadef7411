/*
 * Holds the ZalteNix settings, which Calibration.SettingsString serializes to XML. Each factor is
 * a fractional correction applied as 1 + factor, either globally or for each wavelength item.
 */
using System.Collections.Generic;

namespace PeldaRa.Library.Math.Calibration.ZalteNix {
	public class ZalteNixSettings {

    public bool UseDetectorAngle = true;
    public bool UseAbsValueForDispersion = false;

    public bool UseMultipleItems = false;
    public bool MultiEditMode = false;
    public double FactorLeft = 0;
    public double FactorRight = 0;
    public List<FactorItem> Items = new List<FactorItem>();

    /// <summary>
    /// Scans linearly for the smallest absolute wavelength gap; ties keep the earlier item, so with
    /// items at 400 and 600 a wavelength of 500 returns 400. A null or empty list gives null.
    /// </summary>
    public FactorItem SearchNearestItem(double wavelength) {

      if (Items == null || Items.Count == 0) return (null);

      double distance = double.MaxValue;
      int index = 0;

      for (int i = 0; i < Items.Count; i++) {
        double d = System.Math.Abs(wavelength - Items[i].WavelengthNm);
        if (d < distance) {
          distance = d;
          index = i;
        }
      }

      return (Items[index]);
    }
  }
}
