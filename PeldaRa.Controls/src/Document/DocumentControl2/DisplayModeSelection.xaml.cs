/*
 * Hosts a display-mode selector for a DocumentControl. Its label starts collapsed and can be shown
 * through IsLabelVisible, which reads and writes the label's Visibility directly instead of
 * keeping its own field. Each assignment of DocumentControl, null included, stores the reference
 * and then calls UpdateItems.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Controls.Document.DocumentControl2
{
      /// <summary>
      /// Interaction logic for DisplayModeSelection.xaml
      /// </summary>
      public partial class DisplayModeSelection : UserControl
      {
            #region Construction/destruction/creation

            public DisplayModeSelection()
            {
                  // Set defaults
                  InitializeComponent();
                  // This must follow InitializeComponent, because the setter touches ctrlLabel,
                  // which only exists once the XAML is loaded.
                  IsLabelVisible = false;
            }

            #endregion

            #region Data members

            private DocumentControl documentControl;

            #endregion

            #region Properties

            /// <summary>
            /// Get/sets the document control of the displayed selection.
            /// </summary>
            public DocumentControl DocumentControl
            {
                  get => documentControl;
                  set
                  {
                        documentControl = value;
                        UpdateItems();
                  }
            }

            /// <summary>
            /// Gets/sets the visibility of the label.
            /// </summary>
            public Boolean IsLabelVisible
            {
                  // Only Visible counts as true, so a label set to Hidden elsewhere reads as
                  // false.
                  get => ctrlLabel.Visibility == Visibility.Visible;
                  set
                  {
                        // Collapsed rather than Hidden, so the hidden label takes no layout space.
                        if (value)
                              ctrlLabel.Visibility = Visibility.Visible;
                        else
                              ctrlLabel.Visibility = Visibility.Collapsed;
                  }
            }

            #endregion

            #region Methods

            public void UpdateItems()
            {
            }

            #endregion

      }

}
