/*
 * Provides the TCSPC plug-in panel. When it first loads, it takes the host's active document,
 * prepares a cleaned copy with CheckDocument and hands that copy to the inner ctrlMain view.
 * CheckDocument trims trailing zero bins from the first frame. It then subtracts a baseline and
 * caps the length at 2000 before subtracting a second baseline. The host's document itself is
 * never modified.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Analysis.TCSPC;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;

namespace Project
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PlugInBase
    {
        /// <summary>
        /// Holds the prepared clone from CheckDocument, not the host's document.
        /// </summary>
        private Document Document;

        /// <summary>
        /// Constructor of the user control.
        /// </summary>
        public Control()
        {
            InitializeComponent();
        }

        #region User Control Callbacks

        /// <summary>
        /// Any exception, such as having no active document window, is swallowed, so Document and
        /// ctrlMain stay unset.
        /// </summary>
        private void OnLoaded( object sender, RoutedEventArgs e )
        {
            try
            {
                this.Document = CheckDocument(this.Application.UserInterface.GetActiveDocumentWindow().Document);
                this.ctrlMain.Document = Document;
            }
            catch (Exception)
            {
            }

            this.Application.UserInterface.OnActiveDocumentChanged += this.UserInterface_OnActiveDocumentChanged;
            // Detaching makes this handler run only once, so the document-changed subscription is
            // not added twice.
            this.Loaded -= this.OnLoaded;
        }

        private void UserInterface_OnActiveDocumentChanged( object sender, RoutedEventArgs e )
        {
            try
            {                
            }
            catch (Exception)
            {
            }
        }

        private void OnUnloaded( object sender, RoutedEventArgs e )
        {
            this.Application.UserInterface.OnActiveDocumentChanged -= this.UserInterface_OnActiveDocumentChanged;
        }

        #endregion

        private Document CheckDocument(Document doc)
        {
            if (doc == null) return null;
            Document tmp = doc.Clone();

            // Trailing zero bins are trimmed only when the last value is zero. Example: xDim 10
            // with Data[7..9] zero and Data[6] nonzero gives index 7, so SkipRight receives 3.
            if (tmp.FirstFrame.Data.Last() == 0)
            {
                int index = -1;
                for (int i = tmp.xDim - 1; i >= 0; i--)
                {
                    if (tmp.FirstFrame.Data[i] == 0) index = i;
                    else break;
                }
                if (index > -1)
                {
                    tmp.SkipRight(tmp.xDim - index);
                }
            }
            // Smoothing is applied to a throwaway clone, so the baseline is estimated from
            // smoothed data while tmp keeps its raw values.
            var tmp2 = tmp.Clone();
            tmp2.FirstFrame.Smoothing(0, 3, 20);
            var minValue = tmp2.FirstFrame.MinValue;
            tmp.Subtract(minValue);
            // Traces longer than 2000 bins are passed to Linearize with 2000. Shorter traces skip
            // this step.
            if (tmp.xDim > 2000)
            {
                tmp.Linearize(2000, true);
            }
            // A second baseline pass runs after the length cap, using different smoothing
            // parameters, and subtracts the new minimum.
            var tmp3 = tmp.Clone();
            tmp3.FirstFrame.Smoothing(0, 5, 10);
            tmp.Subtract(tmp3.FirstFrame.MinValue);
            return tmp;
        }
    }
}
