/*
 * Declares a void callback type that receives ObjectiveSelectionChangedEventArgs.
 */
using PeldaRa.PlugIns.Acquisition.StageControl.Control;

namespace PeldaRa.PlugIns.Acquisition.StageControl
{
	public delegate void ObjectiveSelectionChangedHandler(ObjectiveSelectionChangedEventArgs e);
}
