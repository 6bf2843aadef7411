/*
 * Wraps a popup button together with a separate change-value button and republishes their clicks
 * and the popup opening as its own events. A click on the change-value button also reaches the
 * popup button's click handler. To handle that, the first handler sets a flag that makes the
 * second skip OnMoveButtonClick and then clear the flag. All events are raised with null arguments
 * and are suppressed at design time.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PeldaRa.Controls.General
{
    public partial class PopupMoveButtons : UserControl
    {
        /// <summary>
        /// Relies on ChangeValueButton_Click running before PopupButton_Click for the same click.
        /// </summary>
        private bool changeValueClicked = false; //PopupButton also receives a click event on the change value

        public PopupMoveButtons()
        {
            InitializeComponent();

            
        }

        #region Public Properties
        public Image ButtonImage { get { return buttonImage; } }

        public bool IsPopupOpen
        {
            get { return ctrlPopup.IsPopupOpen; }
            set { ctrlPopup.IsPopupOpen = value; }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Enables or disables the button panel as a whole and does not touch the popup's open
        /// state.
        /// </summary>
        public void SetEnabled(bool enable)
        {
            stackButtons.IsEnabled = enable;
        }
        #endregion

        #region Events
        private void ChangeValueButton_Click(object sender, RoutedEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            //Handle change value event
            changeValueClicked = true;
            if (OnChangeValueButtonClick != null)
                OnChangeValueButtonClick(sender, null);
        }

        private void PopupButton_Click(object sender, RoutedEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            //Handle move button event
            if (OnMoveButtonClick != null && !changeValueClicked)
                OnMoveButtonClick(sender, null);

            // Cleared on every popup click so the next plain click raises OnMoveButtonClick again.
            changeValueClicked = false;
        }

        private void PopupButton_PopupOpening(object sender, ActiproSoftware.Windows.CancelRoutedEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            // Passes this control as sender, whereas the click events forward the clicked button.
            if (OnPopupOpening != null)
                OnPopupOpening(this, null);
        }
        #endregion

        #region Public Events
        public event RoutedEventHandler OnMoveButtonClick;
        public event RoutedEventHandler OnChangeValueButtonClick;        
        public event RoutedEventHandler OnPopupOpening;        
        #endregion

    }
}
