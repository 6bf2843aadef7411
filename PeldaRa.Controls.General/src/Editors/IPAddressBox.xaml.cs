namespace PeldaRa.Controls.General.Editors;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for IPAddressBox.xaml
/// </summary>
public partial class IPAddressBox : UserControl
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="IPAddressBox" /> class.
    /// </summary>
    public IPAddressBox()
    {
        this.InitializeComponent();
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// The text passes through unchanged. Nothing here parses or checks it as an address.
    /// </summary>
    public string Address
    {
        get => this.control.Text;
        set => this.control.Text = value;
    }
    #endregion Properties
}
