// Stand-in for the CM3 motor itself, a device that is not rebuilt here: it keeps a motor's state
// (servo, alarm, inputs, position, parameters, records) and answers the command set of
// shared/CML.md, moving as commanded.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CM3Motor
{
    public class Motor
    {
        /// <summary>
        /// Pulses a second that one unit of speed stands for.
        /// </summary>
        public const int SpeedScale = 100;

        private static readonly Regex commandPattern = new Regex(@"^(\?)?([A-Z]+|[()*\]|^])(\d*)\.1(?:=(.*))?$");

        private readonly object sync = new object();
        private readonly Dictionary<int, int> parameters = new Dictionary<int, int>();
        private readonly Dictionary<int, int[]> records = new Dictionary<int, int[]>();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        private double position, target, speed;
        private bool moving;
        private TimeSpan lastMove;

        public string Series { get; set; } = "CM3";
        public int Part { get; set; } = 1;
        public string Firmware { get; set; } = "3.02";
        public string SerialNumber { get; set; } = "A00123";

        public bool Servo { get; private set; }
        public bool Alarm { get; private set; }
        public int Inputs { get; private set; }

        public int Position
        {
            get { lock (sync) { Advance(); return (int)Math.Round(position); } }
        }

        public int Parameter(int k)
        {
            lock (sync) return parameters.TryGetValue(k, out int value) ? value : 0;
        }

        public int[] Record(int n)
        {
            lock (sync) return records.TryGetValue(n, out int[] values) ? (int[])values.Clone() : EmptyRecord();
        }

        /// <summary>
        /// Runs one line of commands and returns the answers, each ending in CR LF.
        /// </summary>
        public string Execute(string line)
        {
            line = line.Replace(" ", "").Replace("\n", "").Replace("\r", "");
            var answers = new StringBuilder();
            lock (sync)
            {
                Advance();
                // A comma followed by a digit or a minus sign belongs to the values.
                foreach (string command in Regex.Split(line, @",(?![\d-])"))
                {
                    if (command.Length > 0) answers.Append(Run(command));
                }
            }
            return answers.ToString();
        }

        private string Run(string command)
        {
            var match = commandPattern.Match(command);
            if (!match.Success) return "ERR.1=" + command + "\r\n";

            bool query = match.Groups[1].Success;
            string name = match.Groups[2].Value;
            string number = match.Groups[3].Value;
            string value = match.Groups[4].Success ? match.Groups[4].Value : null;
            int n = number.Length > 0 ? int.Parse(number) : 0;

            try
            {
                if (query)
                {
                    switch (name)
                    {
                        case "ID": return $"ID.1={Series},{Part},{Firmware},{SerialNumber}\r\n";
                        case "ST": return $"ST.1={(Servo ? 1 : 0)},{(Alarm ? 1 : 0)},{Inputs},{(int)Math.Round(position)}\r\n";
                        case "K": return $"K{n}.1={(parameters.TryGetValue(n, out int k) ? k : 0)}\r\n";
                        case "R": return $"R{n}.1={string.Join(",", records.TryGetValue(n, out int[] r) ? r : EmptyRecord())}\r\n";
                    }
                }
                else if (value == null)
                {
                    switch (name + number)
                    {
                        case "(": Servo = true; return "";
                        case ")": Servo = false; moving = false; return "";
                        case "*": Alarm = false; return "";
                        case "]": return Stop();
                        case "|": return Move(0, double.MaxValue);
                        case "|2": position = 0; moving = false; return "";
                        case "|4": Servo = false; Alarm = false; moving = false; return "";
                    }
                    if (name == "^") return RunRecord(n);
                }
                else
                {
                    int[] values = value.Split(',').Select(int.Parse).ToArray();
                    switch (name)
                    {
                        case "J": return values[0] == 0 ? Stop() : Move(values[0] > 0 ? double.MaxValue : double.MinValue, Math.Abs(values[0]) * SpeedScale);
                        case "I": return Move(position + values[0], Math.Abs(values[1]) * SpeedScale);
                        case "K": parameters[n] = values[0]; return "";
                        case "R" when values.Length == 9: records[n] = values; return "";
                        case "IN": Inputs = values[0] & 0x3F; return "";
                        case "W": return "";
                    }
                }
            }
            catch (FormatException)
            {
            }
            return "ERR.1=" + command + "\r\n";
        }

        /// <summary>
        /// Record types: -1 none, 0 and 2 absolute, 1 and 3 relative (2 and 3 with push).
        /// </summary>
        private string RunRecord(int n)
        {
            int[] record = records.TryGetValue(n, out int[] r) ? r : EmptyRecord();
            if (record[0] < 0) return Move(position, double.MaxValue);
            double to = record[0] % 2 == 0 ? record[1] : position + record[1];
            return Move(to, Math.Abs(record[2]) * SpeedScale);
        }

        /// <summary>
        /// Starts a move to a target at a speed in pulses a second; a speed of double.MaxValue
        /// arrives at once. With the servo off, or in alarm, nothing moves and the alarm is set.
        /// </summary>
        private string Move(double to, double pulsesPerSecond)
        {
            if (!Servo || Alarm)
            {
                Alarm = true;
                moving = false;
                return "ALM.1=1\r\n";
            }
            target = to;
            speed = pulsesPerSecond;
            moving = true;
            lastMove = clock.Elapsed;
            Advance();
            return "";
        }

        private string Stop()
        {
            moving = false;
            return "";
        }

        private void Advance()
        {
            TimeSpan now = clock.Elapsed;
            if (moving)
            {
                double step = speed == double.MaxValue ? double.MaxValue : speed * (now - lastMove).TotalSeconds;
                if (Math.Abs(target - position) <= step)
                {
                    position = target;
                    moving = false;
                }
                else
                {
                    position += Math.Sign(target - position) * step;
                }
            }
            lastMove = now;
        }

        private static int[] EmptyRecord()
        {
            return new[] { -1, 0, 0, 0, 0, 0, 0, 0, 0 };
        }
    }
}
