/*
 * Names two ordering choices: image before text, or text before image.
 */
namespace PeldaRa.Controls.General {
  public enum ButtonAdvancedStyle {
    ImageFirst,
    TextFirst,
  }
}
