/*
 * A ribbon button that never takes keyboard focus and swaps its small image on hover. It shows
 * ImageEnter when the mouse enters and ImageLeave when it leaves.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Themes;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PeldaRa.Controls.General.Buttons {
  public class TransparentButton : ActiproSoftware.Windows.Controls.Ribbon.Controls.Button {
    private ImageSource imageEnter = null;
    private ImageSource imageLeave = null;


    public TransparentButton() : base() {
      // The style is only checked for presence, and FindResource throws when the key is missing.
      // When the style exists, content is centred vertically and left-aligned, and the style
      // itself is not applied.
      Style style = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.EmbeddedButtonBaseStyleKey) as Style;
      if (style != null) {
        this.VerticalContentAlignment = VerticalAlignment.Center;
        this.HorizontalContentAlignment = HorizontalAlignment.Left;
      }
      this.Focusable = false;
      MouseEnter += TransparentButton_MouseEnter;
      MouseLeave += TransparentButton_MouseLeave;
    }

    public ImageSource ImageEnter {
      get { return imageEnter; }
      set { imageEnter = value; }
    }

    public ImageSource ImageLeave {
      get { return imageLeave; }
      set { imageLeave = value; }
    }


    private void TransparentButton_MouseEnter(object sender, MouseEventArgs e) {
      // Nothing swaps unless both images are set, so setting only one leaves the image unchanged.
      if (imageEnter != null && imageLeave != null)
        ImageSourceSmall = imageEnter;
    }

    private void TransparentButton_MouseLeave(object sender, MouseEventArgs e) {
      if (imageEnter != null && imageLeave != null)
        ImageSourceSmall = imageLeave;
    }
  }
}
