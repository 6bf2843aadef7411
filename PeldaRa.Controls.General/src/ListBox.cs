/*
 * Declares the handler type for list-box drag-drop events and their arguments.
 */
using System.Windows;

namespace PeldaRa.Controls.General
{
  public delegate void DragDropListBoxEventHandler(object sender, DragDropListBoxEventArgs e);
}
