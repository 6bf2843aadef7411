/*
 * Holds a wavelength with a left and a right factor as a bindable item; each setter stores its
 * value, then raises PropertyChanged with that property's name.
 */
using System.ComponentModel;

namespace PeldaRa.Library.Math.Calibration.ZalteNix;

public class FactorItem : INotifyPropertyChanged
{
    private double wavelengthNM;

    private double factorLeft;

    private double factorRight;

    public double WavelengthNm
    {
        get => wavelengthNM;
        // The event fires even when the value is unchanged; the field is written first so handlers
        // read the new value.
        set
        {
            wavelengthNM = value;
            OnPropertyChanged("WavelengthNm");
        }
    }

    public double FactorLeft
    {
        get => factorLeft;
        set
        {
            factorLeft = value;
            OnPropertyChanged("FactorLeft");
        }
    }

    public double FactorRight
    {
        get => factorRight;
        set
        {
            factorRight = value;
            OnPropertyChanged("FactorRight");
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        // With no subscribers nothing is raised.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
