/*
 * Edits rich text in the text control and turns its whole content into an RTF string and back
 * through a memory stream, using the system's default code page both ways. Toolbar handlers apply
 * a font family or size to the current selection and insert a picture file at the caret. A
 * mouse-up on a picture opens a modeless window with that picture's properties.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace PeldaRa.RTFEditor
{
    /// <summary>
    /// The report editor: rich text with font, size, bold, italic, underline and pictures, held as
    /// an RTF string. Save raises OnSaveDocument; a click on a picture opens its size properties.
    /// </summary>
    public partial class RTFBox : UserControl
    {
        public event RoutedEventHandler OnSaveDocument;

        public RTFBox()
        {
            InitializeComponent();
        }

        public string GetRTF()
        {
            TextRange range = new TextRange(ctrlText.Document.ContentStart, ctrlText.Document.ContentEnd);
            using (MemoryStream stream = new MemoryStream())
            {
                range.Save(stream, DataFormats.Rtf);
                // GetRTF and SetRTF both use Encoding.Default, so a string from GetRTF loads back
                // into the same content.
                return Encoding.Default.GetString(stream.ToArray());
            }
        }

        public void SetRTF(string rtf)
        {
            TextRange range = new TextRange(ctrlText.Document.ContentStart, ctrlText.Document.ContentEnd);
            // Load replaces the whole content, since the range spans the document from start to
            // end.
            using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(rtf)))
                range.Load(stream, DataFormats.Rtf);
        }

        private void OnSave(object sender, RoutedEventArgs e)
        {
            OnSaveDocument?.Invoke(this, e);
        }

        private void OnFontFamily(object sender, SelectionChangedEventArgs e)
        {
            if (ctrlFontFamily.SelectedItem != null)
                ctrlText.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, ctrlFontFamily.SelectedItem.ToString());
        }

        private void OnFontHeight(object sender, SelectionChangedEventArgs e)
        {
            if (ctrlFontHeight.SelectedItem != null)
                ctrlText.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, double.Parse((string)ctrlFontHeight.SelectedItem));
        }

        private void OnInsertPicture(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Pictures|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
            if (dlg.ShowDialog() != true)
                return;
            Image image = new Image();
            image.Source = new BitmapImage(new Uri(dlg.FileName));
            // Constructing the container with an insertion position puts it into the document
            // there; no further add is needed.
            new InlineUIContainer(image, ctrlText.CaretPosition.GetInsertionPosition(LogicalDirection.Forward));
        }

        private void OnTextMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // OriginalSource is an Image only when the click was on a picture; any other click is
            // ignored.
            Image image = e.OriginalSource as Image;
            if (image == null)
                return;
            Window window = new Window();
            window.Title = "Picture";
            window.Owner = Window.GetWindow(this);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Content = new ControlImageProperties() { Image = image };
            // Show, not ShowDialog, so the text can still be edited while the properties window is
            // open.
            window.Show();
        }
    }
}
