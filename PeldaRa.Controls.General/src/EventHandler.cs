/*
 * Declares a drag-drop handler, a parameterless callback type, and a before/after placement enum.
 */
using System.Windows;

namespace PeldaRa.Controls.General {
  public delegate void DragDropEventHandler(object sender, DragDropEventArgs e);


  public delegate void VoidDelegate();


  public enum eMoveDestination {
    Before,
    After,
  }
}
