/*
 * Keeps the chosen color as the background brush of an inner label; setting SelectedColor or
 * picking in the color picker replaces that brush, and picker changes also raise SelectionChanged.
 */
namespace PeldaRa.Controls.General.Selection;

using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Interaction logic for ColorSelection.xaml
/// </summary>
public partial class ColorSelection : UserControl
{
    /// <summary>
    /// Raised only after a color picker change, with null event arguments; setting SelectedColor
    /// does not raise it.
    /// </summary>
    public event SelectionChangedEventHandler? SelectionChanged;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ColorSelection" /> class.
    /// </summary>
    public ColorSelection()
    {
        this.InitializeComponent();
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets or sets the label.
    /// </summary>
    public string Label
    {
        get => this.popupButton.Label;
        set => this.popupButton.Label = value;
    }

    public Color SelectedColor
    {
        // Reads the color back from the label's brush, so that background must hold a
        // SolidColorBrush.
        get => ((SolidColorBrush)this.label.Background).Color;
        set => this.label.Background = new SolidColorBrush(value);
    }
    #endregion Properties

    #region Event handlers

    private void ctrlColorPicker_SelectedItemChanged(object sender, ActiproSoftware.Windows.ObjectPropertyChangedRoutedEventArgs e)
    {
        SolidColorBrush newValue = e.NewValue as SolidColorBrush;
        // Copies only the color into a new brush instead of reusing the picker's brush.
        this.label.Background = new SolidColorBrush(newValue.Color);

        this.SelectionChanged?.Invoke(this, null);
    }
    #endregion Event handlers
}
