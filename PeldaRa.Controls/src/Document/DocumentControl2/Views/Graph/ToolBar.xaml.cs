/*
 * A WPF toolbar that loads its XAML and then applies the Actipro shared toolbar style when the
 * application resources hold one; otherwise it keeps its default style.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Controls.Document.DocumentControl2.Views.Graph
{

      /// <summary>
      /// Interaction logic for ToolBar.xaml
      /// </summary>
      public partial class ToolBar : System.Windows.Controls.ToolBar
      {

            #region Constructor/Destructor/Creator

            public ToolBar() : base()
            {
                  // This runs before the style lookup, so the themed style set afterwards
                  // overrides any Style assigned in the XAML.
                  InitializeComponent();

                  // Set default style of toolbar.
                  if (Application.Current.TryFindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarStyleKey) is Style style)
                        this.Style = style;

            }

            #endregion

      }

}
