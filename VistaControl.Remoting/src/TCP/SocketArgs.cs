/*
 * Declares the handler signatures for socket data and socket error events, each taking its event
 * arguments object.
 */
namespace VistaControl.Remoting.TCP
{
    public delegate void SocketDataEventHandler(SocketDataEventArgs e);
    public delegate void SocketErrorEventHandler(SocketErrorEventArgs e);
}
