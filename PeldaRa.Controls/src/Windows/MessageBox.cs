using System.Windows;

namespace PeldaRa.Controls.Windows
{
    /// <summary>
    /// Message box of the program with an IconType symbol; shown as the system message box
    /// (one OK button), the window style is the system's.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return Show(text, IconType.None, WindowStyle.None);
        }

        public static MessageBoxResult Show(string text, IconType icon, WindowStyle style)
        {
            MessageBoxImage image = MessageBoxImage.None;
            switch (icon)
            {
                case IconType.Asterix:
                case IconType.Information: image = MessageBoxImage.Information; break;
                case IconType.Error:
                case IconType.Hand: image = MessageBoxImage.Error; break;
                case IconType.Exclamation:
                case IconType.Warning:
                case IconType.Shield: image = MessageBoxImage.Warning; break;
                case IconType.Question: image = MessageBoxImage.Question; break;
            }
            return System.Windows.MessageBox.Show(text, "PeldaRa", MessageBoxButton.OK, image);
        }
    }
}
