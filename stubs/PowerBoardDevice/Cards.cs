// Stand-in for the cards behind a PowerBoard (motor, shutter, output, mirror and laser safety cards), each keeping its own state.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PowerBoardDevice
{
    /// <summary>
    /// Answers identification and lock commands; the card's own commands go to AnswerCard.
    /// </summary>
    public abstract class Card
    {
        /// <summary>
        /// The locks of the card and its channels; the laser-safety card shares the board's.
        /// </summary>
        public Locks Locks { get; set; } = new Locks();

        protected Card(string id, string model, string version)
        {
            ID = id;
            Model = model;
            Version = version;
        }

        public string ID { get; }
        public string Model { get; }
        public string Version { get; }
        public string Serialnumber => "SN" + ID;

        public string Answer(string command)
        {
            switch (command)
            {
                case "?": return $"{Model} {Version}";
                case "?model": return Model;
                case "?serial": return Serialnumber;
                case "?version": return Version;
            }
            return Locks.Answer(command) ?? AnswerCard(command) ?? "error: unknown command";
        }

        protected abstract string AnswerCard(string command);

        /// <summary>
        /// Splits "{prefix}{n}{separator}{rest}" into channel index (from 0) and rest; -1 when it does not fit.
        /// </summary>
        protected static int Channel(string command, string pattern, int count, out string rest)
        {
            Match m = Regex.Match(command, "^" + pattern + "$");
            rest = m.Success ? m.Groups[2].Value : null;
            int index = m.Success ? int.Parse(m.Groups[1].Value) - 1 : -1;
            return index < count ? index : -1;
        }
    }

    public class Motor
    {
        public Motor(string type) => Params["type"] = type;

        public string Name { get; set; } = "";
        public long Position { get; set; }
        public bool Homed { get; set; }

        public Dictionary<string, string> Params { get; } = new Dictionary<string, string>
        {
            ["dir"] = "0", ["autohome"] = "0", ["poweroffafter"] = "1", ["speed"] = "5000", ["speedhome"] = "1000",
            ["acc"] = "1000", ["spr"] = "4800", ["offset"] = "0", ["backlash"] = "0", ["min"] = "-1", ["max"] = "-1",
            ["switchenable"] = "0", ["swapswitches"] = "0",
        };
    }

    /// <summary>
    /// "motN.key ?" / "motN.key value" / "motN.name=value" / "motN.home" ...; moves finish at once.
    /// </summary>
    public class MotorCard : Card
    {
        public MotorCard(string id, params string[] types) : base(id, "MotorCard", "6.2") => Motors = types.Select(t => new Motor(t)).ToList();

        public List<Motor> Motors { get; }

        protected override string AnswerCard(string command)
        {
            if (command == "?nummotors") return Motors.Count.ToString();
            int i = Channel(command, @"mot(\d+)\.(.*)", Motors.Count, out string rest);
            if (i < 0) return null;
            Motor motor = Motors[i];
            Match m = Regex.Match(rest, @"^(\w+)(?:( ?\?)|=(.*)| (.*))?$");
            string key = m.Groups[1].Value;
            string value = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Success ? m.Groups[4].Value : null;
            if (m.Groups[2].Success)
            {
                switch (key)
                {
                    case "name": return motor.Name;
                    case "params": return $"mot{i + 1}:" + string.Join(";", motor.Params.Select(p => p.Key + "=" + p.Value));
                    case "stat": return motor.Homed ? "1" : "0";
                    case "pos": return "pos=" + motor.Position;
                    case "pins":
                        bool low = motor.Params["switchenable"] == "1";
                        long max = long.Parse(motor.Params["max"]);
                        return $"{((motor.Position <= 0) != low ? 1 : 0)}{((max > 0 && motor.Position >= max) != low ? 1 : 0)}";
                    default: return motor.Params.TryGetValue(key, out string v) ? key + "=" + v : null;
                }
            }
            if (value == null)
            {
                if (key == "home") { motor.Position = 0; motor.Homed = true; }
                return key == "home" || key == "save" || key == "stop" || key == "off" ? "ok" : null;
            }
            if (key == "name") motor.Name = value;
            else if (key == "pos" || key == "setpos") motor.Position = long.Parse(value);
            else if (key == "move") motor.Position += long.Parse(value);
            else if (motor.Params.ContainsKey(key)) motor.Params[key] = value;
            else return null;
            return "ok";
        }
    }

    /// <summary>
    /// Four shutters: "sN ?" answers "sN=1" when open, "sN 1" opens, "sN 0" closes.
    /// </summary>
    public class ShutterCard : Card
    {
        public ShutterCard(string id) : base(id, "ShutterCard", "2.1") { }

        public bool[] Open { get; } = new bool[4];

        protected override string AnswerCard(string command)
        {
            int i = Channel(command, @"s(\d+) (.*)", Open.Length, out string rest);
            if (i < 0) return null;
            if (rest == "?") return $"s{i + 1}={(Open[i] ? 1 : 0)}";
            Open[i] = rest == "1";
            return "ok";
        }
    }

    /// <summary>
    /// Two mirrors: "mN ?" answers "mN=1" or "mN=0", "mN 1" / "mN 0" switch them.
    /// </summary>
    public class MirrorCard : Card
    {
        public MirrorCard(string id) : base(id, "MirrorCard", "6.0") { }

        public bool[] Up { get; } = new bool[2];

        protected override string AnswerCard(string command)
        {
            if (command == "?nummirrors") return Up.Length.ToString();
            int i = Channel(command, @"m(\d+) (.*)", Up.Length, out string rest);
            if (i < 0) return null;
            if (rest == "?") return $"m{i + 1}={(Up[i] ? 1 : 0)}";
            Up[i] = rest == "1";
            return "ok";
        }
    }

    public class OutputChannel
    {
        public string Name { get; set; } = "";
        public int Type { get; set; }
        public bool On { get; set; }
    }

    /// <summary>
    /// Four relais outputs: "outN.name?" / "outN.name X", "outN.type?" / "outN.type N", "outN.state?" / "outN.state 1", "alloff".
    /// </summary>
    public class OutputCard : Card
    {
        public OutputCard(string id) : base(id, "RelaisCard", "1.0") { }

        public OutputChannel[] Outputs { get; } = Enumerable.Range(0, 4).Select(_ => new OutputChannel()).ToArray();

        protected override string AnswerCard(string command)
        {
            if (command == "alloff")
            {
                foreach (OutputChannel o in Outputs) o.On = false;
                return "ok";
            }
            int i = Channel(command, @"out(\d+)\.(.*)", Outputs.Length, out string rest);
            if (i < 0) return null;
            OutputChannel output = Outputs[i];
            switch (rest)
            {
                case "name?": return output.Name;
                case "type?": return output.Type.ToString();
                case "state?": return output.On ? "1" : "0";
            }
            if (rest.StartsWith("name ")) output.Name = rest.Substring(5);
            else if (rest.StartsWith("type ")) output.Type = int.Parse(rest.Substring(5));
            else if (rest.StartsWith("state ")) output.On = rest.Substring(6) == "1";
            else return null;
            return "ok";
        }
    }

    /// <summary>
    /// "?state" gives safety circuit, open request, shutter open, interlock switch, software interlock as 0/1;
    /// "?inputs" gives inputs 1-4 and the interlock.
    /// </summary>
    public class LaserSafetyCard : Card
    {
        public LaserSafetyCard(string id) : base(id, "LaserSafety", "1.3") { }

        public bool ShutterOpen { get; set; }
        public bool Interlock { get; set; }

        protected override string AnswerCard(string command)
        {
            int s = ShutterOpen ? 1 : 0, l = Interlock ? 1 : 0;
            switch (command)
            {
                case "?state": return $"1{s}{s}0{l}";
                case "?inputs": return $"0000{l}";
                case "shutter open": ShutterOpen = true; return "ok";
                case "shutter close": ShutterOpen = false; return "ok";
                case "interlock 1": Interlock = true; return "ok";
                case "interlock 0": Interlock = false; return "ok";
            }
            return null;
        }
    }
}
