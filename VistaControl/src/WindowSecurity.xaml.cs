using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa
{
    // Interaction logic for WindowSecurity.xaml.
    public partial class WindowSecurity : PeldaRa.Controls.General.Windows.Window
    {
        private UserLevels level = UserLevels.User;
        public UserLevels Level
        {
            get
            {
                return this.level;
            }
        }

        public WindowSecurity()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TextPassword.Focus();
        }

        /// <summary>
        /// The level is changed only on a match. If the window is closed without one, Level stays
        /// User.
        /// </summary>
        void Check()
        {
            switch (TextPassword.Password)
            {
                case "system":
                    this.level = UserLevels.System;
                    this.Close();
                    break;

                case "si_admin":
                    this.level = UserLevels.SuperAdmin;
                    this.Close();
                    break;


                case "admin":
                    this.level = UserLevels.Admin;
                    this.Close();
                    break;

                case "installation":
                    this.level = UserLevels.Installer;
                    this.Close();
                    break;

                case "developer":
                    this.level = UserLevels.Developer;
                    this.Close();
                    break;

                default:
                    // On a wrong entry the window stays open and focus returns to the box so the
                    // user can retry.
                    this.labelInfo.Content = "Wrong Password";
                    TextPassword.Focus();
                    break;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Check();
        }

        private void TextPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key press clears the previous error message.
            this.labelInfo.Content = "";
            if (e.Key == Key.Return)
                Check();
        }
    }
}
