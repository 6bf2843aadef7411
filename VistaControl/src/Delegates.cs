/*
 * Declares VoidDelegate, a parameterless void delegate passed to Dispatcher.BeginInvoke.
 */
using PeldaRa.Controls.Document;
using PeldaRa.Library;
using PeldaRa.Controls.General.Windows;
using PeldaRa.Resources;
using System.Windows;

namespace PeldaRa
{
    public delegate void VoidDelegate();
}
