/*
 * Sends an error report by email when Send is clicked. The description must have at least three
 * space-separated words. The message text is then saved to a file, attached, and passed to a mail
 * popup with the description as body.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;

using PeldaRa;
using PeldaRa.Library.File;
using PeldaRa.Controls.General;

namespace PeldaRa
{
	/// <summary>
	/// Interaction logic for WindowExceptionSend.xaml
	/// </summary>
	public partial class WindowExceptionSend : PeldaRa.Controls.General.Windows.Window
	{
		public WindowExceptionSend()
		{
			this.InitializeComponent();
		}


		private void Send_Click(object sender, RoutedEventArgs e)
		{
            string[] tWords = this.ctrlDescription.Text.Split(' ');
            // Empty entries count as words, so "a  b" with a double space splits into three and
            // passes, while "it crashed" gives two and is rejected.
            if (tWords.Length < 3)
            {
                MessageBox.Show("The description should be more detailed!");
            }
            else
            {
                try
                {
                    MAPI tMessage = new MAPI();
                    // The next line attaches this same path, so the email carries whatever this
                    // call wrote to the file.
                    TextFile.SaveStringToFile(AppDomain.CurrentDomain.BaseDirectory + "Description.txt", this.ctrlMessage.Text);
                    tMessage.AddAttachment(AppDomain.CurrentDomain.BaseDirectory + "Description.txt");
                    tMessage.AddRecipientTo("support@vendor.example");
                    tMessage.SendMailPopup("Error Message VistaControl", this.ctrlDescription.Text);
                }
                catch (Exception tException)
                {
                    MessageBox.Show(tException.Message, "Error send email", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
		}
	}
}
