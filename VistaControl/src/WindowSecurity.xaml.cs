/*
 * Asks for a password and turns it into a user level. Clicking OK or pressing Return calls Check,
 * which hashes the password box's text and compares it with a fixed set of hashes. A match stores
 * the matching level and closes the window. A miss shows an error and keeps the dialog open.
 * Callers read Level after the window closes.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa
{
    // Interaction logic for WindowSecurity.xaml.
    public partial class WindowSecurity : PeldaRa.Controls.General.Windows.Window
    {
        /// <summary>
        /// Stays User unless Check finds a match, so closing the window without one leaves User.
        /// </summary>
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
        /// Returns the Base64 PBKDF2 (SHA-256) hash of a password; each level's password is known by its hash.
        /// </summary>
        static string PasswordHash(string password)
        {
            // The same password and salt always yield the same 32 bytes, which Base64 encodes as
            // 44 characters ending in one '='. That lets the string be matched against constant
            // case labels.
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes("PeldaRa.WindowSecurity"), 10000, HashAlgorithmName.SHA256))
                return Convert.ToBase64String(kdf.GetBytes(32));
        }

        void Check()
        {
            // Only an exact string match selects a level; anything else falls to default.
            switch (PasswordHash(TextPassword.Password))
            {
                case "ns3XowACGiaF9szhkvzEoykJdeUzwR7zY40IYJwV3dQ=":
                    this.level = UserLevels.System;
                    // The level is set before Close so that it is ready when the caller reads
                    // Level.
                    this.Close();
                    break;

                case "yggvH9YnOSYFrqJEnYeLGZSOqcTCKBUbIApd3frdx9Q=":
                    this.level = UserLevels.SuperAdmin;
                    this.Close();
                    break;


                case "0UBOf/R/KHVMNcsgMmDEBt2Xm2zukhsTRAHu2mQotCg=":
                    this.level = UserLevels.Admin;
                    this.Close();
                    break;

                case "QvLpBVThTwUxD4eUy98WW+l4XyScAYBsq0lXw1jGCY0=":
                    this.level = UserLevels.Installer;
                    this.Close();
                    break;

                case "h1HWm0Y+FrTJIY2jLT03gbUzWC8/PT2jtRhBEHlIAjc=":
                    this.level = UserLevels.Developer;
                    this.Close();
                    break;

                default:
                    // The window stays open, so the user can retry any number of times.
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
            // Any key clears the message, Return included, before Check may set it again.
            this.labelInfo.Content = "";
            if (e.Key == Key.Return)
                Check();
        }
    }
}
