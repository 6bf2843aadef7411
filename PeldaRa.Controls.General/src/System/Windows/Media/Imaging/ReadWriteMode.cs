/*
 * Declares a two-value read-only or read-write mode enum in the imaging namespace.
 */
namespace System.Windows.Media.Imaging {
  public enum ReadWriteMode {
    ReadOnly,
    ReadWrite,
  }
}
