/*
 * Declares the handler type for list-view drag-drop events and their arguments.
 */
using System.Windows;

namespace PeldaRa.Controls.General {
  public delegate void DragDropListViewEventHandler(object sender, DragDropListViewEventArgs e);
}
