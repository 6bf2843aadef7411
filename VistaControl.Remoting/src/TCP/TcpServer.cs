using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VistaControl.Remoting.TCP
{
    /// <summary>
    /// Text command server: listens on a TCP port of this machine, serves each client on its own
    /// thread and raises every received line (UTF-8, ended by "\n" or "\r\n") to OnDataReceived on
    /// that thread. A handler may read further lines of the same client with ReceiveLine and
    /// answers with SendLine.
    /// </summary>
    public class TcpServer
    {
        public event SocketDataEventHandler OnClientConnected;
        public event SocketDataEventHandler OnDataReceived;
        public event SocketDataEventHandler OnDataSend;
        public event SocketErrorEventHandler OnErrorOccured;

        private readonly int port;
        private Socket listener = null;
        // bytes received from each connected client and not yet returned as a line
        private readonly Dictionary<Socket, List<byte>> received = new Dictionary<Socket, List<byte>>();

        public TcpServer(int port)
        {
            this.port = port;
        }

        /// <summary>
        /// Binds the port on all interfaces (throws when it is in use) and accepts clients in the background.
        /// </summary>
        public void StartListening()
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Bind(new IPEndPoint(IPAddress.Any, port));
                socket.Listen(10);
            }
            catch (Exception)
            {
                socket.Close();
                throw;
            }
            listener = socket;
            new Thread(() => AcceptClients(socket)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops accepting and closes every client connection.
        /// </summary>
        public void StopListening()
        {
            Socket socket = listener;
            listener = null;
            if (socket != null)
                socket.Close();
            List<Socket> clients;
            lock (received)
            {
                clients = new List<Socket>(received.Keys);
                received.Clear();
            }
            foreach (Socket client in clients)
                client.Close();
        }

        /// <summary>
        /// Sends the text and a line end to the client; a failure is raised to OnErrorOccured.
        /// </summary>
        public void SendLine(Socket client, string text)
        {
            try
            {
                client.Send(Encoding.UTF8.GetBytes(text + "\r\n"));
            }
            catch (Exception e)
            {
                OnErrorOccured?.Invoke(new SocketErrorEventArgs(e.Message, "SendLine"));
                return;
            }
            OnDataSend?.Invoke(new SocketDataEventArgs(client, text));
        }

        /// <summary>
        /// The client's next line without its line end; null when the client has closed the
        /// connection. Throws a SocketException when no full line arrives within the timeout.
        /// </summary>
        public string ReceiveLine(Socket client, int timeoutMilliseconds = Timeout.Infinite)
        {
            List<byte> bytes;
            lock (received)
                if (!received.TryGetValue(client, out bytes))
                    return null;
            byte[] buffer = new byte[4096];
            client.ReceiveTimeout = timeoutMilliseconds == Timeout.Infinite ? 0 : timeoutMilliseconds;
            while (true)
            {
                int end = bytes.IndexOf((byte)'\n');
                if (end >= 0)
                {
                    string line = Encoding.UTF8.GetString(bytes.ToArray(), 0, end).TrimEnd('\r');
                    bytes.RemoveRange(0, end + 1);
                    return line;
                }
                int count = client.Receive(buffer);
                if (count == 0)
                {
                    // connection closed: the text after the last line end is the last line
                    string last = bytes.Count > 0 ? Encoding.UTF8.GetString(bytes.ToArray()) : null;
                    bytes.Clear();
                    return last;
                }
                bytes.AddRange(new ArraySegment<byte>(buffer, 0, count));
            }
        }

        private void AcceptClients(Socket socket)
        {
            while (true)
            {
                Socket client;
                try
                {
                    client = socket.Accept();
                }
                catch (Exception e)
                {
                    if (listener == socket)
                        OnErrorOccured?.Invoke(new SocketErrorEventArgs(e.Message, "Accept"));
                    return;
                }
                lock (received)
                    received[client] = new List<byte>();
                new Thread(() => ServeClient(client)) { IsBackground = true }.Start();
            }
        }

        private void ServeClient(Socket client)
        {
            try
            {
                OnClientConnected?.Invoke(new SocketDataEventArgs(client, client.RemoteEndPoint.ToString()));
                string line;
                while ((line = ReceiveLine(client)) != null)
                {
                    try
                    {
                        OnDataReceived?.Invoke(new SocketDataEventArgs(client, line));
                    }
                    catch (Exception e)
                    {
                        OnErrorOccured?.Invoke(new SocketErrorEventArgs(e.Message, "OnDataReceived: " + line));
                    }
                }
            }
            catch (Exception e)
            {
                bool open;
                lock (received)
                    open = received.ContainsKey(client);
                // closing by StopListening is no error
                if (open)
                    OnErrorOccured?.Invoke(new SocketErrorEventArgs(e.Message, "Receive"));
            }
            lock (received)
                received.Remove(client);
            client.Close();
        }
    }
}
