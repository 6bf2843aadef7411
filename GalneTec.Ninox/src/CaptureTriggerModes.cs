/*
 * Names the three capture start sources: internal, or an external falling or rising signal edge.
 */
namespace GalneTec.Ninox
{
    public enum CaptureTriggerModes { Internal, ExternalFallingEdge, ExternalRisingEdge }
}
