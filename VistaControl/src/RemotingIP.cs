/*
 * Runs a line-based TCP command server that lets a remote client read and change detector
 * settings, spectrometer slits, motors, setups and document frames in the running application.
 * StartServer creates a TcpServer and attaches the handlers. server_OnDataReceived splits each
 * incoming message into tokens, then handles it on the WPF dispatcher according to its first token
 * (get, set, acq.*, doc.*). Each reply is a single line sent with SendLine. The cached fields
 * settingsControl and usedStages are filled by "acq.open", SelectSetupByString and SetSetup, and
 * most detector and slit commands read them, so a client should send "acq.open" before those. The
 * helper methods reopen the acquisition window through OpenAcquisitionWindow on every call, which
 * reassigns acqControl and the static acqWindow, and they append caught exception messages to a
 * log file next to the executable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using System.Windows.Media.Media3D;
using VistaControl.Remoting.TCP;
using VistaControl.Remoting;
using BRARARIO.Hardware.PowerBoard.Classes;
using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.Hardware.Setup;
using PeldaRa.Controls.Document;
using ActiproSoftware.Windows.Controls.Docking;

namespace PeldaRa
{
    public class RemotingIP
    {
        /// <summary>
        /// Null until StartServer runs, and set back to null by StopServer; every handler replies
        /// through this instance.
        /// </summary>
        TcpServer server = null;
        /// <summary>
        /// Assigned only by OpenAcquisitionWindow, which first sets it to null, so it stays null
        /// after a failed open. Several handlers use its members without a null check and depend on
        /// their surrounding catch to turn the NullReferenceException into a reply.
        /// </summary>
        PeldaRa.Controls.Acquisition.AcquisitionControl acqControl = null;
        PeldaRa.Controls.Document.DocumentControl docControl = null;
        /// <summary>
        /// Detector settings cached from acqControl.SelectedDetector by "acq.open",
        /// SelectSetupByString and SetSetup. While it is null, "get detector.*" replies "error:
        /// detector not available" and "set detector.*" replies "- failed".
        /// </summary>
        PeldaRa.Hardware.Detector.SettingsUIBase settingsControl = null;
        /// <summary>
        /// Starts empty, so any "specN" command sent before a setup is cached fails with
        /// ArgumentOutOfRangeException and gets the "not available" reply. After caching, this
        /// field refers to the selected setup's own UsedStages list.
        /// </summary>
        List<PeldaRa.Hardware.Setup.Stage> usedStages = new List<PeldaRa.Hardware.Setup.Stage>();

        bool doLoop = false;

        /// <summary>
        /// Static, so it is shared by every instance. OpenAcquisitionWindow writes it, and the
        /// helper methods read its Content only after an open has succeeded.
        /// </summary>
        private static DockingWindow acqWindow = null;

        /// <summary>
        /// Returns true once the server is listening. An exception from construction or
        /// StartListening is caught, the handlers are detached and false is returned, so no
        /// exception reaches the caller.
        /// </summary>
        public bool StartServer(int port)
        {
            try
            {
                // A server created by an earlier call is not stopped here; call StopServer before
                // starting again on another port.
                server = new TcpServer(port);
                server.OnErrorOccured += server_OnErrorOccured;
                server.OnClientConnected += server_OnClientConnected;
                server.OnDataReceived += server_OnDataReceived;
                server.OnDataSend += server_OnDataSend;

                server.StartListening();
                return true;
            }
            catch (Exception)
            {
                // Detaching the handlers keeps a failed instance from calling back into this
                // object.
                server.OnErrorOccured -= server_OnErrorOccured;
                server.OnClientConnected -= server_OnClientConnected;
                server.OnDataReceived -= server_OnDataReceived;
                server.OnDataSend -= server_OnDataSend;

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                }));

                return false;
            }
        }

        /// <summary>
        /// Does nothing when no server exists. Otherwise it detaches the handlers before
        /// StopListening, so events raised during shutdown no longer reach this object, and it then
        /// clears the field so a later StartServer begins from a clean state.
        /// </summary>
        public void StopServer()
        {
            if (server == null)
                return;
            server.OnErrorOccured -= server_OnErrorOccured;
            server.OnClientConnected -= server_OnClientConnected;
            server.OnDataReceived -= server_OnDataReceived;
            server.OnDataSend -= server_OnDataSend;

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
            }));

            if (server != null)
                server.StopListening();
            server = null;
        }

        /// <summary>
        /// Socket errors reported by the server are ignored here, and the client gets no reply for
        /// them.
        /// </summary>
        private void server_OnErrorOccured(SocketErrorEventArgs e)
        {
        }

        /// <summary>
        /// Sends a fixed greeting to each new client.
        /// </summary>
        private void server_OnClientConnected(SocketDataEventArgs e)
        {
            // Dispatcher.Invoke is synchronous, so the thread that raised the event waits until
            // the greeting has been sent from the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                server.SendLine(e.Client, "VistaControl TCP/IP Server - ok");
            }));
        }

        /// <summary>
        /// Handles one received message in two steps: it turns the text into the token array cmd,
        /// then interprets cmd on the UI thread and sends one reply line, or none for unknown
        /// commands.
        /// </summary>
        private void server_OnDataReceived(SocketDataEventArgs e)
        {
            string[] cmd = null;

            // Data-block mode. A message containing '{' is read as command words followed by
            // exactly one braced block. For example, "set detector.roi {\"X\":1}" splits into
            // ["set detector.roi ", "\"X\":1", ""] and becomes cmd = ["set", "detector.roi",
            // "{\"X\":1}"].
            if (e.Message.Contains("{"))
            {
                try
                {
                    // With no closing brace, the message text becomes part of the error reply:
                    // "error: wrong number of parameters (Missing '}' of data block)".
                    if (!e.Message.Contains("}"))
                        throw new Exception("Missing '}' of data block");

                    // The split happens on every '{' and '}', so a JSON block that contains a
                    // nested object gives more than three parts and is rejected.
                    string[] part = e.Message.Split('{', '}');

                    // Three parts means exactly one '{' followed by one '}'. Any text after the
                    // closing brace ends up in part[2] and is dropped. A rejected message gets the
                    // reply "error: wrong number of parameters ()".
                    if (part.Length != 3)
                        throw new Exception("");

                    // Trimming the spaces before the brace stops the split from producing an empty
                    // last word. Doubled spaces between words still produce empty tokens.
                    string cmdstr = part[0].TrimEnd(' ');
                    cmd = cmdstr.Split(' ');
                    var list = cmd.ToList();
                    // Split removed the braces, so they are put back around the block to give the
                    // JSON readers a complete object.
                    list.Add("{" + part[1] + "}");
                    cmd = list.ToArray();
                }
                catch (Exception ex)
                {
                    server.SendLine(e.Client, "error: wrong number of parameters (" + ex.Message + ")");
                    return;
                }
            }
            else
            {
                // Plain mode splits on single spaces, and double quotes group text that contains
                // spaces into one token; the quote characters themselves are dropped. For example,
                // set setup "My Setup" gives ["set", "setup", "My Setup"].
                List<string> list = new List<string>();
                char[] c = e.Message.ToCharArray();
                string word = "";
                for (int i = 0; i < c.Length; i++)
                {
                    // A quoted run is appended to the current word and does not end it. Tracing
                    // a"b c"d gives the single token "ab cd", and a quote with no closing quote
                    // takes in the rest of the message.
                    if (c[i] == '\"')
                    {
                        i++;
                        while (i < c.Length && c[i] != '\"')
                        {
                            word += c[i].ToString();
                            i++;
                        }
                    }
                    else if (c[i] == ' ')
                    {
                        list.Add(word);
                        word = "";
                    }
                    else word += c[i].ToString();
                }
                // The last word is always added, even when empty. An empty message therefore gives
                // [""], which matches no command and gets no reply. A trailing space adds an empty
                // last token, so "acq.getframe 1 " has three tokens and reads frame 0.
                list.Add(word);
                cmd = list.ToArray();
            }

            // Declared outside the lambda and reset by each frame command. Because every message
            // starts a fresh call, it is still 0 when "doc.setundo" checks it.
            int frameNum = 0;

            // All command handling runs synchronously on the UI dispatcher because it reads and
            // writes WPF controls. The socket thread waits until the reply has been sent.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The command word is matched case-insensitively. Unknown commands, and unknown
                // properties under get or set, fall into default branches and send no reply, so a
                // client waiting for a line would keep waiting.
                switch (cmd[0].ToLower())
                {
                    case "get":
                        // "get" needs at least a property name. Tokens after it are ignored except
                        // by "motor.position".
                        if (cmd.Length < 2)
                        {
                            server.SendLine(e.Client, "error: wrong number of parameters");
                            break;
                        }

                        switch (cmd[1].ToLower())
                        {
                            // These values come from the cached settingsControl, so they describe
                            // the detector that was selected at the last "acq.open" or setup
                            // change.
                            case "detector.exposuretime":
                                if (settingsControl == null) server.SendLine(e.Client, "error: detector not available");
                                else server.SendLine(e.Client, Library.Tools.XML.DoubleToString(settingsControl.ExposureTimeInMilliseconds, false));
                                break;
                            // Boolean settings are returned as "1" or "0". The matching set
                            // commands treat "1" as true and every other value as false.
                            case "detector.closedshutter":
                                if (settingsControl == null) server.SendLine(e.Client, "error: detector not available");
                                else if (settingsControl.UseClosedShutter) server.SendLine(e.Client, "1");
                                else server.SendLine(e.Client, "0");
                                break;
                            case "detector.triggermode":
                                if (settingsControl == null) server.SendLine(e.Client, "error: detector not available");
                                else if (settingsControl.UseTriggerMode) server.SendLine(e.Client, "1");
                                else server.SendLine(e.Client, "0");
                                break;
                            // Reads acqControl directly instead of the cache. If acqControl or its
                            // SelectedDetector is null, the resulting exception is reported as
                            // "error: detector not available".
                            case "detector.triggermodeavailable":
                                try
                                {
                                    if (acqControl.SelectedDetector.IsTriggerModeAvailable) server.SendLine(e.Client, "1");
                                    else server.SendLine(e.Client, "0");
                                }
                                catch (Exception) { server.SendLine(e.Client, "error: detector not available"); };
                                break;
                            // Integer settings are sent with plain ToString, while doubles go
                            // through Library.Tools.XML.DoubleToString.
                            case "detector.numframes":
                                if (settingsControl == null) server.SendLine(e.Client, "error: detector not available");
                                else server.SendLine(e.Client, settingsControl.NoOfFrames.ToString());
                                break;

                            case "detector.numframesdelay":
                                if (settingsControl == null) server.SendLine(e.Client, "error: detector not available");
                                else server.SendLine(e.Client, Library.Tools.XML.DoubleToString(settingsControl.NoOfFramesTime, false));
                                break;

                            case "detector.numaccumulations":
                                if (settingsControl == null) server.SendLine(e.Client, "error: detector not available");
                                else server.SendLine(e.Client, settingsControl.NoOfAccumulations.ToString());
                                break;
                            case "detector.accumulationsinbackground":
                                if (settingsControl == null) server.SendLine(e.Client, "error: detector not available");
                                else if (settingsControl.AccumulationsInBackground) server.SendLine(e.Client, "1");
                                else server.SendLine(e.Client, "0");
                                break;
                            case "detector.accumulationscalcaverage":
                                if (settingsControl == null) server.SendLine(e.Client, "error: detector not available");
                                else if (settingsControl.AccumulationsCalcAverage) server.SendLine(e.Client, "1");
                                else server.SendLine(e.Client, "0");
                                break;

                            // This case has no null check; a missing settingsControl or any
                            // failure while reading the value ends in the reply "get temperature:
                            // failed".
                            case "detector.temperature":
                                try
                                {
                                    server.SendLine(e.Client, Library.Tools.XML.DoubleToString(settingsControl.Temperature, false));
                                }
                                catch (Exception)
                                {
                                    server.SendLine(e.Client, "get temperature: failed");
                                };
                                break;

                            // Serializes the region of interest to JSON with Newtonsoft.Json. "set
                            // detector.roi" reads that same JSON back as a RegionDefinition.
                            case "detector.roi":
                                try
                                {
                                    TextWriter stringWriter = new StringWriter();
                                    Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                                    Newtonsoft.Json.JsonWriter writer = new Newtonsoft.Json.JsonTextWriter(stringWriter);

                                    serializer.Serialize(writer, settingsControl.RegionOfInterest);
                                    // Closing the JsonTextWriter flushes its buffered text into
                                    // the StringWriter, and StringWriter.ToString still returns
                                    // the text after the writer has been closed.
                                    writer.Close();
                                    server.SendLine(e.Client, stringWriter.ToString());
                                }
                                catch (Exception)
                                {
                                    server.SendLine(e.Client, "get roi: failed");
                                }
                                break;

                            // GetCurrentSetup opens the acquisition window first, which also
                            // reassigns acqControl.
                            case "setup":
                                Setup setup = GetCurrentSetup();
                                if (setup == null) server.SendLine(e.Client, "error: no setup selected");
                                else server.SendLine(e.Client, setup.Name);
                                break;

                            // Replies with a JSON array of setup names. GetSetups returns an empty
                            // list on failure, so a failure shows up as "[]".
                            case "setups":
                                List<string> setups = GetSetups();

                                TextWriter textWriter = new StringWriter();
                                Newtonsoft.Json.JsonSerializer jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                                Newtonsoft.Json.JsonWriter jsonWriter = new Newtonsoft.Json.JsonTextWriter(textWriter);

                                jsonSerializer.Serialize(jsonWriter, setups);
                                jsonWriter.Close();
                                server.SendLine(e.Client, textWriter.ToString());
                                break;

                            // GetCurrentWavelength signals failure with NaN, or with 0 when the
                            // window content is not an AcquisitionControl, instead of sending an
                            // error line.
                            case "wavelength":
                                server.SendLine(e.Client, Library.Tools.XML.DoubleToString(GetCurrentWavelength(), false));
                                break;

                            // Only the Stages list is serialized, so the reply is a JSON array of
                            // per-stage slit descriptions. GetJSONStringFromObject returns "" on
                            // failure, which would be sent as an empty line.
                            case "specs.params":
                                SpectrometerParameters spec_params = GetSpectrometerParameters();

                                string json = spec_params == null ? "error: spectrometer parameters not available" : GetJSONStringFromObject(spec_params.Stages);

                                server.SendLine(e.Client, json);
                                break;

                            // Stages are addressed by a fixed index (spec0 to spec2) into the
                            // cached usedStages. An index past the list raises
                            // ArgumentOutOfRangeException, and a null slit value raises
                            // InvalidOperationException on .Value; both produce the "not
                            // available" reply.
                            case "spec0.entranceslit":
                                try
                                {
                                    server.SendLine(e.Client, usedStages[0].GetEntranceSlitValue().Value.ToString());
                                }
                                catch (Exception)
                                {
                                    server.SendLine(e.Client, "error: spec0 not available");
                                };
                                break;

                            // Same as the spec0 entrance slit, but reads the exit slit.
                            case "spec0.exitslit":
                                try
                                {
                                    server.SendLine(e.Client, usedStages[0].GetExitSlitValue().Value.ToString());
                                }
                                catch (Exception)
                                {
                                    server.SendLine(e.Client, "error: spec0 not available");
                                };
                                break;

                            // The stage at index 1; errors are reported as spec1.
                            case "spec1.entranceslit":
                                try
                                {
                                    server.SendLine(e.Client, usedStages[1].GetEntranceSlitValue().Value.ToString());
                                }
                                catch (Exception)
                                {
                                    server.SendLine(e.Client, "error: spec1 not available");
                                };
                                break;

                            // Exit slit of the stage at index 1.
                            case "spec1.exitslit":
                                try
                                {
                                    server.SendLine(e.Client, usedStages[1].GetExitSlitValue().Value.ToString());
                                }
                                catch (Exception)
                                {
                                    server.SendLine(e.Client, "error: spec1 not available");
                                };
                                break;

                            // The stage at index 2; errors are reported as spec2.
                            case "spec2.entranceslit":
                                try
                                {
                                    server.SendLine(e.Client, usedStages[2].GetEntranceSlitValue().Value.ToString());
                                }
                                catch (Exception)
                                {
                                    server.SendLine(e.Client, "error: spec2 not available");
                                };
                                break;

                            // Exit slit of the stage at index 2.
                            case "spec2.exitslit":
                                try
                                {
                                    server.SendLine(e.Client, usedStages[2].GetExitSlitValue().Value.ToString());
                                }
                                catch (Exception)
                                {
                                    server.SendLine(e.Client, "error: spec2 not available");
                                };
                                break;

                            // Each missing link in the chain throws an exception whose message is
                            // sent back as "error: ...". The checks run in order: acquisition
                            // control, then setup, then motorized stage.
                            case "motorizedstage.positions":
                                try
                                {
                                    if (acqControl == null)
                                        throw new Exception("no acquisition control");
                                    if (acqControl.acquireSetup == null)
                                        throw new Exception("no setup");
                                    PeldaRa.Library.PlugInSystem.MotorizedStage.StageBase motorStage = acqControl.acquireSetup.GetUsedMotorizedStage();
                                    if (motorStage == null)
                                        throw new Exception("no stage found");
                                    Point3D p = motorStage.GetPositions();
                                    // Replies "x;y;z;" with three decimals and a trailing
                                    // semicolon, for example "1.500;-2.000;0.000;". The format
                                    // uses the current culture, so the decimal separator follows
                                    // the machine's settings.
                                    server.SendLine(e.Client, p.X.ToString("#0.000") + ";" + p.Y.ToString("#0.000") + ";" + p.Z.ToString("#0.000") + ";");
                                }
                                catch (Exception ex)
                                {
                                    server.SendLine(e.Client, "error: " + ex.Message);
                                };
                                break;

                            // Needs exactly three tokens: get motor.position <name>. A motor name
                            // that contains spaces must be quoted. In plain mode the tokenizer has
                            // already removed the quotes, so this Replace only matters for quotes
                            // that are still in the token.
                            case "motor.position":
                                try
                                {
                                    if (cmd.Length != 3)
                                        throw new Exception("wrong number of parameters");
                                    string m1 = cmd[2].Replace('"'.ToString(), "");

                                    // When several motors share the name, only the first one
                                    // returned is used.
                                    List<BRARARIO.Hardware.PowerBoard.Devices.Motor> motors = PeldaRa.Library.Global.application.Hardware.PowerBoards.GetMotorsByName(m1);
                                    if (motors.Count < 1)
                                        throw new Exception("no motor found with that name");
                                    double position = 0;
                                    // The motor type decides how the position is read. Filter
                                    // wheels return a nullable ND value, turrets return a double
                                    // that is NaN on failure, and all other motors return their
                                    // raw position.
                                    switch (motors.First().GetMotorType())
                                    {
                                        case MotorType.ND_Filterwheel:
                                            MotorFilterwheel mm4 = motors.First() as MotorFilterwheel;
                                            if (mm4 == null)
                                                throw new Exception("no motor found with that name");
                                            double? position1 = mm4.GetCurrentNDvalue();
                                            // Failure replies repeat the original message with its
                                            // case kept, while most "set" replies repeat the
                                            // message in lower case.
                                            if (position1 == null)
                                                server.SendLine(e.Client, e.Message + " - failed");
                                            else server.SendLine(e.Client, Library.Tools.XML.DoubleToString(position1.Value, false));
                                            break;
                                        case MotorType.GratingTurret:
                                        case MotorType.Move3to1Turret:
                                            MotorND_Linear mm1 = motors.First() as MotorND_Linear;
                                            if (mm1 == null)
                                                throw new Exception("no motor found with that name");

                                            position = mm1.GetCurrentNDvalue();
                                            if (double.IsNaN(position))
                                                server.SendLine(e.Client, e.Message + " - failed");
                                            else server.SendLine(e.Client, Library.Tools.XML.DoubleToString(position, false));
                                            break;
                                        default:
                                            // The raw position is sent through the same double
                                            // formatter as the ND values.
                                            long? positionl = (long?)motors.First().GetPosition();
                                            if (positionl == null)
                                                server.SendLine(e.Client, e.Message + " - failed");
                                            else server.SendLine(e.Client, Library.Tools.XML.DoubleToString(positionl.Value, false));
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    server.SendLine(e.Client, "error: " + ex.Message);
                                };
                                break;

                            // Unknown "get" properties send nothing back.
                            default:
                                break;
                        }

                        break;


                    // Needs at least: set <property> <value>. Only "motor.position" uses a fourth
                    // token. The whole block is wrapped in a try, so parse errors and a null
                    // settingsControl in cases without their own catch produce "<message in lower
                    // case> - failed".
                    case "set":
                        try
                        {
                            if (cmd.Length < 3)
                            {
                                server.SendLine(e.Client, "error: wrong number of parameters");
                                break;
                            }

                            string value = cmd[2];

                            switch (cmd[1].ToLower())
                            {
                                case "detector.exposuretime":
                                    // Parsed with Library.Tools.XML.StringToDouble. Success is
                                    // confirmed by repeating the lowercased message followed by "
                                    // - ok".
                                    settingsControl.ExposureTimeInMilliseconds = Library.Tools.XML.StringToDouble(value);
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;

                                case "detector.closedshutter":
                                    // Only the exact string "1" turns the setting on; "true" or
                                    // "01" turn it off.
                                    if (value == "1") settingsControl.UseClosedShutter = true;
                                    else settingsControl.UseClosedShutter = false;
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;

                                case "detector.triggermode":
                                    if (value == "1") settingsControl.UseTriggerMode = true;
                                    else settingsControl.UseTriggerMode = false;
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;

                                case "detector.numframes":
                                    // Int32.Parse throws FormatException on non-numeric input,
                                    // which the outer catch reports as "- failed".
                                    settingsControl.NoOfFrames = Int32.Parse(value);
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;
                                case "detector.numframesdelay":
                                    settingsControl.NoOfFramesTime = Library.Tools.XML.StringToDouble(value);
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;

                                case "detector.numaccumulations":
                                    settingsControl.NoOfAccumulations = Int32.Parse(value);
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;

                                case "detector.accumulationsinbackground":
                                    if (value == "1") settingsControl.AccumulationsInBackground = true;
                                    else settingsControl.AccumulationsInBackground = false;
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;
                                case "detector.accumulationscalcaverage":
                                    if (value == "1") settingsControl.AccumulationsCalcAverage = true;
                                    else settingsControl.AccumulationsCalcAverage = false;
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;

                                case "detector.temperature":
                                    settingsControl.Temperature = Library.Tools.XML.StringToDouble(value);
                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;

                                // Expects a message in data-block mode, so cmd[2] holds the braced
                                // JSON. Deserialization errors fall to the outer catch.
                                case "detector.roi":
                                    TextReader stringReader = new StringReader(cmd[2]);
                                    Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                                    Newtonsoft.Json.JsonReader reader = new Newtonsoft.Json.JsonTextReader(stringReader);
                                    PeldaRa.Hardware.Detector.RegionDefinition roi = (PeldaRa.Hardware.Detector.RegionDefinition)serializer.Deserialize(reader, typeof(PeldaRa.Hardware.Detector.RegionDefinition));
                                    settingsControl.RegionOfInterest = roi;

                                    server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    break;

                                // The value is parsed separately for each of the two slit calls. A
                                // bad number therefore fails at the first call and changes
                                // nothing. Any error in the sequence, including a bad number, is
                                // reported as "error: spec0 not available".
                                case "spec0.entranceslit":
                                    try
                                    {
                                        usedStages[0].SetEntranceSlitValue(Int32.Parse(value));
                                        // The spectrometer settings view is refreshed after the
                                        // stage value has been written and before the slit's
                                        // Position is set.
                                        acqControl.SettingsControl.UpdateSpectrometers();
                                        usedStages[0].GetEntranceSlit().Position = Int32.Parse(value);
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception)
                                    {
                                        server.SendLine(e.Client, "error: spec0 not available");
                                    };
                                    break;

                                // Same sequence as the entrance slit, using the exit slit methods.
                                case "spec0.exitslit":
                                    try
                                    {
                                        usedStages[0].SetExitSlitValue(Int32.Parse(value));
                                        acqControl.SettingsControl.UpdateSpectrometers();
                                        usedStages[0].GetExitSlit().Position = Int32.Parse(value);
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception)
                                    {
                                        server.SendLine(e.Client, "error: spec0 not available");
                                    };
                                    break;

                                // Same sequence on the stage at index 1.
                                case "spec1.entranceslit":
                                    try
                                    {
                                        usedStages[1].SetEntranceSlitValue(Int32.Parse(value));
                                        acqControl.SettingsControl.UpdateSpectrometers();
                                        usedStages[1].GetEntranceSlit().Position = Int32.Parse(value);
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception)
                                    {
                                        server.SendLine(e.Client, "error: spec1 not available");
                                    };
                                    break;

                                // Exit slit of the stage at index 1.
                                case "spec1.exitslit":
                                    try
                                    {
                                        usedStages[1].SetExitSlitValue(Int32.Parse(value));
                                        acqControl.SettingsControl.UpdateSpectrometers();
                                        usedStages[1].GetExitSlit().Position = Int32.Parse(value);
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception)
                                    {
                                        server.SendLine(e.Client, "error: spec1 not available");
                                    };
                                    break;

                                // Same sequence on the stage at index 2.
                                case "spec2.entranceslit":
                                    try
                                    {
                                        usedStages[2].SetEntranceSlitValue(Int32.Parse(value));
                                        acqControl.SettingsControl.UpdateSpectrometers();
                                        usedStages[2].GetEntranceSlit().Position = Int32.Parse(value);
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception)
                                    {
                                        server.SendLine(e.Client, "error: spec2 not available");
                                    };
                                    break;

                                // Exit slit of the stage at index 2.
                                case "spec2.exitslit":
                                    try
                                    {
                                        usedStages[2].SetExitSlitValue(Int32.Parse(value));
                                        acqControl.SettingsControl.UpdateSpectrometers();
                                        usedStages[2].GetExitSlit().Position = Int32.Parse(value);
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception)
                                    {
                                        server.SendLine(e.Client, "error: spec2 not available");
                                    };
                                    break;

                                // A successful selection also refreshes the cached settingsControl
                                // and usedStages.
                                case "setup":
                                    if (SelectSetupByString(value)) server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    else server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                                    break;

                                case "wavelength":
                                    // MoveToWavelength returns false when the acquisition window
                                    // cannot be opened or an exception was logged.
                                    if (MoveToWavelength(Library.Tools.XML.StringToDouble(value))) server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    else server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                                    break;

                                // Writes into the currently selected setup and then calls
                                // UpdateLaserWavelength. A missing control or setup is reported as
                                // "error: set laserwavelength".
                                case "laserwavelength":
                                    try
                                    {
                                        double wl = Library.Tools.XML.StringToDouble(value);
                                        acqControl.SettingsControl.SelectedSetup.LaserWavelength = wl;
                                        acqControl.SettingsControl.UpdateLaserWavelength();
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception)
                                    {
                                        server.SendLine(e.Client, "error: set laserwavelength");
                                    };
                                    break;

                                case "motorizedstage.positions":
                                    try
                                    {
                                        if (acqControl == null)
                                            throw new Exception("no acquisition control");
                                        if (acqControl.acquireSetup == null)
                                            throw new Exception("no setup");
                                        PeldaRa.Library.PlugInSystem.MotorizedStage.StageBase motorStage = acqControl.acquireSetup.GetUsedMotorizedStage();
                                        if (motorStage == null)
                                            throw new Exception("no stage found");
                                        // The value is converted by Point3DFromString, and the
                                        // resulting point is passed to SetPositions.
                                        Point3D p = Library.Tools.XML.Point3DFromString(value);
                                        motorStage.SetPositions(p, true);
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception ex)
                                    {
                                        server.SendLine(e.Client, "error: " + ex.Message);
                                    };
                                    break;

                                // The value is read as a point where each component equal to
                                // exactly 1 marks an axis. For example, X=1, Y=0, Z=1 calls
                                // Here(0) on the x and z axes only; any other value leaves an axis
                                // alone.
                                case "motorizedstage.zero":
                                    try
                                    {
                                        if (acqControl == null)
                                            throw new Exception("no acquisition control");
                                        if (acqControl.acquireSetup == null)
                                            throw new Exception("no setup");
                                        PeldaRa.Library.PlugInSystem.MotorizedStage.StageBase motorStage = acqControl.acquireSetup.GetUsedMotorizedStage();
                                        if (motorStage == null)
                                            throw new Exception("no stage found");
                                        Point3D p = Library.Tools.XML.Point3DFromString(value);
                                        if (p.X == 1) motorStage.xAxis.Here(0);
                                        if (p.Y == 1) motorStage.yAxis.Here(0);
                                        if (p.Z == 1) motorStage.zAxis.Here(0);
                                        server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                                    }
                                    catch (Exception ex)
                                    {
                                        server.SendLine(e.Client, "error: " + ex.Message);
                                    };
                                    break;

                                // Needs exactly four tokens: set motor.position <name> <value>.
                                // The value is parsed as a double before the motor type is
                                // checked.
                                case "motor.position":
                                    try
                                    {
                                        if (cmd.Length != 4)
                                            throw new Exception("wrong number of parameters");
                                        string m1 = cmd[2].Replace('"'.ToString(), "");
                                        string m3 = cmd[3].Replace('"'.ToString(), "");

                                        List<BRARARIO.Hardware.PowerBoard.Devices.Motor> motors = PeldaRa.Library.Global.application.Hardware.PowerBoards.GetMotorsByName(m1);
                                        if (motors.Count < 1)
                                            throw new Exception("no motor found with that name");
                                        double position = Library.Tools.XML.StringToDouble(m3);
                                        switch (motors.First().GetMotorType())
                                        {
                                            case MotorType.ND_Filterwheel:
                                                MotorFilterwheel mm4 = motors.First() as MotorFilterwheel;
                                                if (mm4 == null)
                                                    throw new Exception("no motor found with that name");
                                                if (mm4.MoveToTotalNDvalue(position, true))
                                                    server.SendLine(e.Client, e.Message + " - ok");
                                                else server.SendLine(e.Client, e.Message + " - failed");
                                                break;
                                            case MotorType.GratingTurret:
                                            case MotorType.Move3to1Turret:
                                                MotorND_Linear mm1 = motors.First() as MotorND_Linear;
                                                if (mm1 == null)
                                                    throw new Exception("no motor found with that name");

                                                if (mm1.MoveToTotalNDvalue(position, true))
                                                    server.SendLine(e.Client, e.Message + " - ok");
                                                else server.SendLine(e.Client, e.Message + " - failed");
                                                break;
                                            default:
                                                // The cast truncates toward zero, so a value of
                                                // 1234.9 moves to step 1234 and -2.7 moves to -2.
                                                if (motors.First().MoveTo((long)position, true))
                                                    server.SendLine(e.Client, e.Message + " - ok");
                                                else server.SendLine(e.Client, e.Message + " - failed");
                                                break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        server.SendLine(e.Client, "error: " + ex.Message);
                                    };
                                    break;

                                // Unknown "set" properties send nothing back.
                                default:
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                        }
                        break;


                    // On success, caches the selected detector's settings and the selected setup's
                    // stages, which many get and set commands depend on. The command fails when
                    // the window cannot be opened or no detector is selected.
                    case "acq.open":
                        if (OpenAcquisitionWindow() && acqControl != null && acqControl.SelectedDetector != null)
                        {
                            settingsControl = acqControl.SelectedDetector.SettingsControl;
                            usedStages = acqControl.SettingsControl.SelectedSetup.UsedStages;

                            server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                        }
                        else server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                        break;

                    // Before a successful "acq.open", acqControl is null and the call fails into
                    // the catch. "- ok" is sent as soon as AcquireSingleShot returns.
                    case "acq.start":
                        try
                        {
                            acqControl.AcquireSingleShot(true);
                            server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                        }
                        catch (Exception ex)
                        {
                            server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                        }
                        break;

                    case "acq.stop":
                        try
                        {
                            acqControl.AcquireStop();
                            server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                        }
                        catch (Exception ex)
                        {
                            server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                        }
                        break;

                    // Takes an optional frame index as the second token. A non-numeric index falls
                    // back to 0. A negative index passes the count check but then throws on the
                    // indexer, so it is also reported as "- failed".
                    case "acq.getframe":
                        try
                        {
                            frameNum = 0;
                            if (cmd.Length == 2)
                            {
                                try
                                {
                                    frameNum = Int32.Parse(cmd[1]);
                                }
                                catch (Exception)
                                {
                                    frameNum = 0;
                                }
                            }

                            // The index must be below Frames.Count. For example, with 3 frames,
                            // indices 0 to 2 are accepted and 3 fails.
                            if ((acqControl.Document == null) || (acqControl.Document.Frames == null)
                              || (acqControl.Document.Frames.Count <= frameNum))
                            {
                                server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                                break;
                            }

                            // Packs the frame data and dimensions together with the document's x
                            // calibration (label and values) and a y label plus the intensity
                            // range into one JSON object.
                            frame frame = new frame();
                            frame.data = acqControl.Document.Frames[frameNum].Data;
                            frame.xDim = acqControl.Document.Frames[frameNum].xDim;
                            frame.yDim = acqControl.Document.Frames[frameNum].yDim;

                            frame.xCalibLabel = acqControl.Document.xCalibration.GetAutoLabel();
                            frame.xCalibValues = acqControl.Document.xCalibration.ValueArray;

                            frame.yCalibLabel = acqControl.Document.yCalibration.GetAutoLabel();
                            // When the y calibration has an empty Label, the automatic label is
                            // replaced with "Counts".
                            if (acqControl.Document.yCalibration.Label == "")
                                frame.yCalibLabel = "Counts";
                            var minMax = acqControl.Document.Frames[frameNum].MinMax;
                            frame.yCalibMinValue = minMax.MinValue;
                            frame.yCalibMaxValue = minMax.MaxValue;

                            TextWriter textWriter = new StringWriter();
                            Newtonsoft.Json.JsonSerializer jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                            Newtonsoft.Json.JsonWriter jsonWriter = new Newtonsoft.Json.JsonTextWriter(textWriter);

                            jsonSerializer.Serialize(jsonWriter, frame);
                            jsonWriter.Close();
                            server.SendLine(e.Client, textWriter.ToString());
                        }
                        catch (Exception ex)
                        {
                            server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                        }
                        break;



                    // Reads the active document window, not the acquisition document, and stores
                    // it in docControl. The reply is JSON that carries the document's zDim.
                    case "doc.getinfo":
                        try
                        {
                            docControl = PeldaRa.Library.Global.application.UserInterface.GetActiveDocumentWindow() as PeldaRa.Controls.Document.DocumentControl;

                            if (docControl == null)
                                throw new Exception();
                            if (docControl.Document == null)
                                throw new Exception();
                            if (docControl.Document.Frames == null)
                                throw new Exception();

                            docinfo docinfo = new docinfo();

                            docinfo.zDim = docControl.Document.zDim;

                            TextWriter textWriter = new StringWriter();
                            Newtonsoft.Json.JsonSerializer jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                            Newtonsoft.Json.JsonWriter jsonWriter = new Newtonsoft.Json.JsonTextWriter(textWriter);

                            jsonSerializer.Serialize(jsonWriter, docinfo);
                            jsonWriter.Close();
                            server.SendLine(e.Client, textWriter.ToString());
                        }
                        catch (Exception ex)
                        {
                            server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                        }
                        break;

                    // Same reply format as "acq.getframe", taken from the active document window.
                    // When the active window is not a DocumentControl, no reply is sent.
                    case "doc.getframe":
                        docControl = PeldaRa.Library.Global.application.UserInterface.GetActiveDocumentWindow() as PeldaRa.Controls.Document.DocumentControl;
                        if (docControl != null)
                        {
                            frameNum = 0;
                            if (cmd.Length == 2)
                            {
                                try
                                {
                                    frameNum = Int32.Parse(cmd[1]);
                                }
                                catch (Exception)
                                {
                                    frameNum = 0;
                                }
                            }

                            if ((docControl.Document == null) || (docControl.Document.Frames == null)
                              || (docControl.Document.Frames.Count <= frameNum))
                            {
                                server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                                break;
                            }

                            frame frame = new frame();
                            frame.data = docControl.Document.Frames[frameNum].Data;
                            frame.xDim = docControl.Document.Frames[frameNum].xDim;
                            frame.yDim = docControl.Document.Frames[frameNum].yDim;

                            frame.xCalibLabel = docControl.Document.xCalibration.GetAutoLabel();
                            frame.xCalibValues = docControl.Document.xCalibration.ValueArray;

                            frame.yCalibLabel = docControl.Document.yCalibration.GetAutoLabel();
                            if (docControl.Document.yCalibration.Label == "")
                                frame.yCalibLabel = "Counts";
                            var minMax = docControl.Document.Frames[frameNum].MinMax;
                            frame.yCalibMinValue = minMax.MinValue;
                            frame.yCalibMaxValue = minMax.MaxValue;

                            TextWriter textWriter = new StringWriter();
                            Newtonsoft.Json.JsonSerializer jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                            Newtonsoft.Json.JsonWriter jsonWriter = new Newtonsoft.Json.JsonTextWriter(textWriter);

                            jsonSerializer.Serialize(jsonWriter, frame);
                            jsonWriter.Close();
                            server.SendLine(e.Client, textWriter.ToString());
                        }
                        break;

                    // Expects data-block mode: "doc.setframe <index> {json}" gives three tokens
                    // and sets the index, while "doc.setframe {json}" gives two tokens and targets
                    // frame 0.
                    case "doc.setframe":
                        docControl = PeldaRa.Library.Global.application.UserInterface.GetActiveDocumentWindow() as PeldaRa.Controls.Document.DocumentControl;
                        if (docControl != null)
                        {
                            frameNum = 0;
                            if (cmd.Length == 3)
                            {
                                try
                                {
                                    frameNum = Int32.Parse(cmd[1]);
                                }
                                catch (Exception)
                                {
                                    frameNum = 0;
                                }
                            }

                            if ((docControl.Document == null) || (docControl.Document.Frames == null)
                              || (docControl.Document.Frames.Count <= frameNum))
                            {
                                server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                                break;
                            }

                            // The data token is checked only after the index bounds check, so a
                            // message with no data still fails, just at this step.
                            if (cmd.Length < 2)
                            {
                                server.SendLine(e.Client, "doc.setframe - failed");
                                break;
                            }
                            // The JSON is always taken from the last token, whatever the token
                            // count.
                            TextReader stringReader = new StringReader(cmd[cmd.Length - 1]);
                            // last parameter = data

                            Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                            Newtonsoft.Json.JsonReader reader = new Newtonsoft.Json.JsonTextReader(stringReader);
                            frame frame = (frame)serializer.Deserialize(reader, typeof(frame));
                            if (frame == null)
                            {
                                server.SendLine(e.Client, "doc.setframe - failed");
                                break;
                            }

                            // Only the Undo button is enabled here; "doc.setundo" is the command
                            // that calls Document.SetUndo.
                            Global.mainWindow.btnAppMenuUndo.IsEnabled = true;

                            // Only the Data array is replaced. The dimensions and calibration in
                            // the received JSON are ignored, and the control's Update is called
                            // afterwards.
                            docControl.Document.Frames[frameNum].Data = frame.data;
                            docControl.Update(false);

                            server.SendLine(e.Client, "doc.setframe - ok");
                        }
                        else server.SendLine(e.Client, "doc.setframe - failed");
                        break;

                    // frameNum is always 0 here, so the check only requires the document to have
                    // at least one frame. When no DocumentControl is active, no reply is sent.
                    case "doc.setundo":
                        docControl = PeldaRa.Library.Global.application.UserInterface.GetActiveDocumentWindow() as PeldaRa.Controls.Document.DocumentControl;
                        if (docControl != null)
                        {
                            if ((docControl.Document == null) || (docControl.Document.Frames == null)
                              || (docControl.Document.Frames.Count <= frameNum))
                            {
                                server.SendLine(e.Client, e.Message.ToLower() + " - failed");
                                break;
                            }

                            docControl.Document.SetUndo();

                            server.SendLine(e.Client, e.Message.ToLower() + " - ok");
                        }
                        break;

                    default:
                        break;
                }
            }));
        }

        private void server_OnDataSend(SocketDataEventArgs e)
        {
        }

        /// <summary>
        /// Serializes any object with Newtonsoft.Json and returns "" when serialization throws, so
        /// callers cannot tell a failure apart from empty output.
        /// </summary>
        public string GetJSONStringFromObject(object obj)
        {
            try
            {
                TextWriter textWriter = new StringWriter();
                Newtonsoft.Json.JsonSerializer jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                Newtonsoft.Json.JsonWriter jsonWriter = new Newtonsoft.Json.JsonTextWriter(textWriter);

                jsonSerializer.Serialize(jsonWriter, obj);
                jsonWriter.Close();

                return textWriter.ToString();
            }
            catch (Exception)
            {
                return "";
            };
        }

        /// <summary>
        /// Clears acqControl first, so any failure leaves it null. It returns true only after the
        /// window's content is an AcquisitionControl whose isInitialized flag is set.
        /// </summary>
        public bool OpenAcquisitionWindow()
        {
            acqControl = null;

            acqWindow = Library.Global.application.Acquisition.OpenAcquisitionWindow(true, true);
            if (acqWindow == null)
                return false;

            acqControl = acqWindow.Content as PeldaRa.Controls.Acquisition.AcquisitionControl;
            if (acqControl == null)
                return false;

            // The loop has no time limit. It pumps pending UI work through DoEvents so the control
            // can finish initializing while this call holds the UI thread.
            while (!acqControl.isInitialized)
            {
                Library.Global.application.DoEvents(false);
            }
            return true;
        }

        /// <summary>
        /// Builds one entry per used stage, numbered from 0 in list order. Motorized slits get
        /// their MaxValue and current Value; the others are only marked as not motorized. Returns
        /// null when the window cannot be opened, no setup is selected, or an exception is logged.
        /// </summary>
        public SpectrometerParameters GetSpectrometerParameters()
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    // This local variable hides the field; after a successful open both refer to
                    // the same window content.
                    var acqControl = acqWindow.Content as PeldaRa.Controls.Acquisition.AcquisitionControl;
                    if (acqControl != null && acqControl.SettingsControl != null && acqControl.SettingsControl.SelectedSetup != null)
                    {
                        SpectrometerParameters spec_params = new SpectrometerParameters();

                        List<Stage> stages = acqControl.SettingsControl.SelectedSetup.UsedStages;

                        int stagenum = 0;
                        foreach (var stage in stages)
                        {
                            SpectrometerParametersStage specparam_stage = new SpectrometerParametersStage();

                            specparam_stage.StageNumber = stagenum;

                            PeldaRa.Hardware.Spectrometer.Slit entslit = stage.GetEntranceSlit();
                            PeldaRa.Hardware.Spectrometer.Slit extslit = stage.GetExitSlit();
                            int? entslitvalue = stage.GetEntranceSlitValue();
                            int? extslitvalue = stage.GetExitSlitValue();

                            // A slit counts as motorized only when its state is isMotorized and
                            // its current value can be read.
                            if (entslit != null && entslit.State == PeldaRa.Hardware.Spectrometer.SlitState.isMotorized && entslitvalue != null)
                            {
                                specparam_stage.EntranceSlit.IsMotorized = true;
                                specparam_stage.EntranceSlit.MaxValue = entslit.MaxWidth;
                                specparam_stage.EntranceSlit.Value = entslitvalue.Value;
                            }
                            else specparam_stage.EntranceSlit.IsMotorized = false;

                            if (extslit != null && extslit.State == PeldaRa.Hardware.Spectrometer.SlitState.isMotorized && extslitvalue != null)
                            {
                                specparam_stage.ExitSlit.IsMotorized = true;
                                specparam_stage.ExitSlit.MaxValue = extslit.MaxWidth;
                                specparam_stage.ExitSlit.Value = extslitvalue.Value;
                            }
                            else specparam_stage.ExitSlit.IsMotorized = false;

                            spec_params.Stages.Add(specparam_stage);

                            stagenum++;
                        }
                        return spec_params;
                    }
                }
            }
            catch (Exception ex)
            {
                // The log path is the executing assembly path with ".exe" replaced, so Program.exe
                // logs to Program.log. Each message is appended as one CRLF-terminated line that
                // starts with the method name.
                string logpath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                File.AppendAllText(logpath, "GetSpectrometerParameters(): " + ex.Message + "\r\n");
            }

            return null;
        }

        /// <summary>
        /// Stage counts must match exactly, or false is returned with nothing changed. Only
        /// motorized slits are written; the values given for non-motorized slits are ignored.
        /// UpdateSpectrometers runs once, after all stages have been written.
        /// </summary>
        public bool SetSpectrometerParameters(SpectrometerParameters parameters)
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    var acqControl = acqWindow.Content as PeldaRa.Controls.Acquisition.AcquisitionControl;
                    if (acqControl != null && acqControl.SettingsControl != null && acqControl.SettingsControl.SelectedSetup != null)
                    {
                        List<Stage> stages = acqControl.SettingsControl.SelectedSetup.UsedStages;

                        // Stages are paired by index, which is why both lists must have the same
                        // length.
                        if (parameters.Stages.Count != stages.Count)
                            return false;

                        for (int i = 0; i < stages.Count; i++)
                        {
                            PeldaRa.Hardware.Spectrometer.Slit entslit = stages[i].GetEntranceSlit();
                            PeldaRa.Hardware.Spectrometer.Slit extslit = stages[i].GetExitSlit();

                            if (entslit != null && entslit.State == PeldaRa.Hardware.Spectrometer.SlitState.isMotorized)
                                stages[i].SetEntranceSlitValue(parameters.Stages[i].EntranceSlit.Value);

                            if (extslit != null && extslit.State == PeldaRa.Hardware.Spectrometer.SlitState.isMotorized)
                                stages[i].SetExitSlitValue(parameters.Stages[i].ExitSlit.Value);
                        }

                        acqControl.SettingsControl.UpdateSpectrometers();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                string logpath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                File.AppendAllText(logpath, "SetSpectrometerParameters(): " + ex.Message + "\r\n");
            }

            return false;
        }

        /// <summary>
        /// Sets the target wavelength and then triggers the move. True means MoveToSelectedPosition
        /// returned without throwing; a content that is not an AcquisitionControl raises a
        /// NullReferenceException, which is logged and turned into false.
        /// </summary>
        public bool MoveToWavelength(double wavelengthInNanometer)
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    PeldaRa.Controls.Acquisition.AcquisitionControl control = acqWindow.Content as PeldaRa.Controls.Acquisition.AcquisitionControl;
                    control.SettingsControl.WavelengthPosition = wavelengthInNanometer;
                    control.SettingsControl.MoveToSelectedPosition();

                    return true;
                }
            }
            catch (Exception ex)
            {
                string logpath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                File.AppendAllText(logpath, "MoveToWavelength(): " + ex.Message + "\r\n");
            }
            return false;
        }

        /// <summary>
        /// Returns the wavelength position shown in the settings control. It returns 0 when the
        /// window content is not an AcquisitionControl, and NaN when the window cannot be opened or
        /// an exception is logged.
        /// </summary>
        public double GetCurrentWavelength()
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    var control = acqWindow.Content as PeldaRa.Controls.Acquisition.AcquisitionControl;
                    if (control != null)
                        return control.SettingsControl.WavelengthPosition;
                    return 0;
                }
            }
            catch (Exception ex)
            {
                string logpath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                File.AppendAllText(logpath, "GetCurrentWavelength(): " + ex.Message + "\r\n");
            }
            return double.NaN;
        }

        /// <summary>
        /// Lists setup names in the setup file's order, keeping duplicates. On an exception any
        /// partial list is discarded and an empty list is returned.
        /// </summary>
        public List<string> GetSetups()
        {
            List<string> setups = new List<string>();
            try
            {
                foreach (Setup setup in PeldaRa.Library.Global.application.SetupFile.Setups)
                {
                    setups.Add(setup.Name);
                }

                return setups;
            }
            catch (Exception ex)
            {
                string logpath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                File.AppendAllText(logpath, "RemotingIP:GetSetups(): " + ex.Message + "\r\n");
            }

            return new List<string>();
        }

        /// <summary>
        /// Returns the setup selected in the acquisition settings, which may be null. Failures are
        /// logged and also return null.
        /// </summary>
        public Setup GetCurrentSetup()
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    var control = acqWindow.Content as PeldaRa.Controls.Acquisition.AcquisitionControl;

                    return control.SettingsControl.SelectedSetup;
                }
            }
            catch (Exception ex)
            {
                string logpath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                File.AppendAllText(logpath, "RemotingIP:GetCurrentSetup(): " + ex.Message + "\r\n");
            }
            return null;
        }

        /// <summary>
        /// Looks the setup up by name with SetupFile.ByName and returns false without changes when
        /// it is not found. After selecting it, the cached settings and stages are refreshed. If
        /// there is no selected detector, the refresh throws and false is returned, but the new
        /// setup stays selected.
        /// </summary>
        public bool SelectSetupByString(string setupName)
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    var control = acqWindow.Content as PeldaRa.Controls.Acquisition.AcquisitionControl;

                    var tmpSetup = PeldaRa.Library.Global.application.SetupFile.ByName(setupName);
                    if (tmpSetup == null)
                        return false;
                    control.SettingsControl.SelectedSetup = tmpSetup;

                    // Uses the acqControl field, which OpenAcquisitionWindow has just set to the
                    // same control as the local variable.
                    settingsControl = acqControl.SelectedDetector.SettingsControl;
                    usedStages = acqControl.SettingsControl.SelectedSetup.UsedStages;

                    return true;
                }
            }
            catch (Exception ex)
            {
                string logpath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                File.AppendAllText(logpath, "SelectSetupByString(): " + ex.Message + "\r\n");
            }

            return false;
        }

        /// <summary>
        /// Calls SetSetup(true) on the selected setup and refreshes the cached settings and stages.
        /// It returns true even when the window could not be opened or no setup is selected, and
        /// false only when an exception was logged.
        /// </summary>
        public bool SetSetup()
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    var control = acqWindow.Content as PeldaRa.Controls.Acquisition.AcquisitionControl;

                    if (control != null && control.SettingsControl != null && control.SettingsControl.SelectedSetup != null)
                    {
                        control.SettingsControl.SelectedSetup.SetSetup(true);

                        settingsControl = acqControl.SelectedDetector.SettingsControl;
                        usedStages = acqControl.SettingsControl.SelectedSetup.UsedStages;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                string logpath = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                File.AppendAllText(logpath, "SetSetup(): " + ex.Message + "\r\n");
            }

            return false;
        }
    }
}
