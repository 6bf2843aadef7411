/*
 * Drives a network power board with seven switchable channels, laser1 to laser4 and ips1 to ips3,
 * over one TCP text connection. Init first lays out the rows from the configured labels, then
 * opens the connection and checks the greeting, and only if that succeeds does it query each
 * channel's state. A row index ties the name, status and panel arrays to the query list, and each
 * button's Tag indexes the on/off list. Every command is an ASCII line followed by one read of the
 * reply, all over the same client and stream.
 */
using System;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;

namespace PowerBoard;

/// <summary>
/// Interaction logic for MainControl.xaml
/// </summary>
public partial class MainControl : UserControl
{
    private TextBlock[] laserNameControls;
    private StackPanel[] stackPanels;
    private TextBlock[] laserStatusControls;

    /// <summary>
    /// Holds one query per row in display order, so index i must match the i-th entry of each
    /// control array filled in the constructor.
    /// </summary>
    private string[] laserStatusCommands = new string[] 
    { 
        "laser1 ?state",
        "laser2 ?state",
        "laser3 ?state",
        "laser4 ?state",
        "ips1 ?state",
        "ips2 ?state",
        "ips3 ?state",
    };

    /// <summary>
    /// Holds two entries per channel, on then off, so Tag 2*row switches a channel on and 2*row+1
    /// switches it off; Tag 3 sends "laser2 off".
    /// </summary>
    private string[] laserOnOffCommands = new string[]
    {
        "laser1 on",
        "laser1 off",

        "laser2 on",
        "laser2 off",

        "laser3 on",
        "laser3 off",

        "laser4 on",
        "laser4 off",

        "ips1 on",
        "ips1 off",

        "ips2 on",
        "ips2 off",

        "ips3 on",
        "ips3 off",
    };


    private TcpClient server = new TcpClient();
    /// <summary>
    /// Stays null until a connection succeeds, which makes the receive methods return an empty
    /// string and SendLine return false.
    /// </summary>
    private NetworkStream? stream = null;

    public MainControl()
    {
        InitializeComponent();

        laserNameControls = new TextBlock[] { ctrlLaser1Name, ctrlLaser2Name, ctrlLaser3Name, ctrlLaser4Name, ctrlIPS1Name, ctrlIPS2Name, ctrlIPS3Name  };
        laserStatusControls = new TextBlock[] { ctrlLaser1Status, ctrlLaser2Status, ctrlLaser3Status, ctrlLaser4Status, ctrlIPS1Status, ctrlIPS2Status, ctrlIPS3Status };

        stackPanels = new StackPanel[] { stackLaser1, stackLaser2, stackLaser3, stackLaser4, stackIPS1, stackIPS2, stackIPS3 };
    }
    
    public void UpdateControls()
    {
        try
        {
            for (int i = 0; i < stackPanels.Length; i++)
            {
                // An empty label hides the row; a Labels array shorter than seven ends the loop in
                // the catch, leaving later rows as they were.
                if (string.IsNullOrEmpty(Global.Settings.Labels[i]))
                    stackPanels[i].Visibility = Visibility.Collapsed;
                else
                {
                    stackPanels[i].Visibility = Visibility.Visible;
                    laserNameControls[i].Text = Global.Settings.Labels[i];
                }
            }
        }
        catch (Exception ex)
        {
        }

    }

    public void UpdateStatus()
    {
        if (!Global.Settings.CheckState)
            return;

        for (int i = 0; i < stackPanels.Length; i++)
        {
            try
            {
                laserStatusControls[i].Visibility = Visibility.Visible;

                var res = SendLine(laserStatusCommands[i]);
                if (res)
                {
                    var val = ReceiveLine();
                    // Any reply containing "on", in any case, counts as on; an empty reply after a
                    // timeout shows off rather than failed.
                    if (val.ToLower().Contains("on"))
                        laserStatusControls[i].Text = "on";
                    else
                        laserStatusControls[i].Text = "off";
                }
                else
                    laserStatusControls[i].Text = "failed";
            }
            catch (Exception ex)
            {
                // Failures are handled per row, so one bad query does not stop the remaining rows.
                laserStatusControls[i].Text = "failed";

            }
        }
    }

    public void Init(string ip)
    {
        UpdateControls();
        // Status is queried only when the greeting contained "ok".
        if (Open(ip, BRARARIO.Hardware.PowerBoard.Board.DefaultPort))
        {
            UpdateStatus();
        }
    }

    public bool Open(string ip, int port)
    {
        Close();

        server = new TcpClient();
        server.ReceiveBufferSize = 65536;
        // Reads wait at most 1000 milliseconds, so a silent board costs about a second per read.
        server.ReceiveTimeout = 1000;

        try
        {
            server.Connect(ip, port);

            if (server.Connected)
            {
                stream = server.GetStream();

                if (stream != null)
                {
                    // The board is expected to greet on connect; a connect error, a read timeout
                    // or a greeting without "ok" all return false.
                    var val = ReceiveLine();

                    if (val.ToLower().Contains("ok"))
                        return true;
                }
            }
            else
                stream = null;
        }
        catch
        {
        }

        return false;
    }


    public void Close()
    {
        if (server != null && server.Connected)
            server.Close();
    }
    public bool SendLine(string text)
    {
        try
        {
            var encoding = new System.Text.ASCIIEncoding();

            // Each command goes out as ASCII terminated by CRLF.
            var bytes = encoding.GetBytes(text + "\r\n");

            stream.Write(bytes, 0, bytes.Length);

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public string ReceiveLine()
    {
        if (stream == null)
            return "";

        try
        {
            byte[] bytes = new byte[server.ReceiveBufferSize];
            // A single Read returns whatever has arrived so far, so a reply split across packets
            // is cut at that point.
            int res = stream.Read(bytes, 0, bytes.Length);

            if (res > 0)
            {
                // convert byte array to string
                string content = GetStringFromByteArray(bytes);

                return content;
            }
            else
            {
                return "";
            }
        }
        catch (Exception ex)
        {
            return "";
        }

    }

    /// <summary>
    /// Sleeps half a second before reading and cuts at endString instead of CRLF; a plain
    /// ReceiveLine() call binds to the parameterless overload, so this one runs only when a string
    /// is passed.
    /// </summary>
    public string ReceiveLine(string endString = "\0")
    {
        if (stream == null)
            return "";

        try
        {
            System.Threading.Thread.Sleep(500);
            byte[] bytes = new byte[server.ReceiveBufferSize];
            int res = stream.Read(bytes, 0, bytes.Length);

            if (res > 0)
            {
                // convert byte array to string
                string content = GetStringFromByteArray(bytes, endString);

                return content;
            }
            else
            {
                return "";
            }
        }
        catch (Exception ex)
        {
            return "";
        }

    }

    public string ReceiveLine(int timeout)
    {
        // The new timeout stays on this client for all later reads until Open creates another.
        server.ReceiveTimeout = timeout;
        return ReceiveLine();
    }

    private string GetStringFromByteArray(byte[] data)
    {
        return GetStringFromByteArray(data, "\r\n");
    }

    private string GetStringFromByteArray(byte[] data, string endString = "\0")
    {
        // The whole buffer is decoded, but bytes past the received count are still zero, so "\0"
        // marks the end of the data; "OK\r\n" followed by zeros yields "OK".
        string content = System.Text.Encoding.Default.GetString(data);
        var end = content.IndexOf(endString, StringComparison.Ordinal);
        if (end < 0)
        { 
            end = content.IndexOf("\0", StringComparison.Ordinal);
        }

        content = content.Substring(0, end);
            
        return content;
    }

    public bool CheckConnection(Socket s)
    {
        // Poll takes microseconds, so this waits one millisecond; readable with nothing available
        // means the peer has closed the socket.
        bool part1 = s.Poll(1000, SelectMode.SelectRead);
        bool part2 = (s.Available == 0);

        if (part1 & part2)//connection is closed
            return false;
        else
            return true;

    }


    private void button_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var btn = sender as Button;
            // The Tag must be a numeric string indexing laserOnOffCommands; otherwise the catch
            // skips sending.
            int index = int.Parse(btn.Tag as string);

            var cmd = laserOnOffCommands[index];

            var res = SendLine(cmd);
            if (res)
            {
                // Reading the reply keeps it from mixing into the next status read; its content is
                // not acted on.
                var result = ReceiveLine();
                if (result.ToLower().Contains("ok"))
                {
                }
            }
        }
        catch (Exception ex)
        {
        }
        // Runs even after a failed send, refreshing every row from the board.
        UpdateStatus();
    }
}
