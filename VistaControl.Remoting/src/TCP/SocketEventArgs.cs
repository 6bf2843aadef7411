using System;
using System.Net.Sockets;

namespace VistaControl.Remoting.TCP
{
    /// <summary>
    /// A client connection and the text line received from it or sent to it (on connect: its address).
    /// </summary>
    public class SocketDataEventArgs : EventArgs
    {
        public Socket Client { get; private set; }
        public string Message { get; private set; }

        public SocketDataEventArgs(Socket client, string message)
        {
            Client = client;
            Message = message;
        }
    }

    /// <summary>
    /// A socket error: the exception's message and the step it happened in.
    /// </summary>
    public class SocketErrorEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public string Description { get; private set; }

        public SocketErrorEventArgs(string message, string description)
        {
            Message = message;
            Description = description;
        }
    }
}
