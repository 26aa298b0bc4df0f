// Stand-in for the CM3 motor, as a console program:
//   CM3Motor.exe [serial port] [--series CM3] [--part 1] [--firmware 3.02] [--serial A00123]
using System;
using System.Threading;

namespace CM3Motor
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var motor = new Motor();
            string serialPort = null;
            for (int i = 0; i < args.Length; i++)
            {
                string option = args[i];
                if (!option.StartsWith("--"))
                {
                    serialPort = option;
                    continue;
                }
                if (i + 1 >= args.Length) break;

                string value = args[++i];
                switch (option)
                {
                    case "--series": motor.Series = value; break;
                    case "--part": motor.Part = int.Parse(value); break;
                    case "--firmware": motor.Firmware = value; break;
                    case "--serial": motor.SerialNumber = value; break;
                }
            }

            using (var server = new MotorServer(motor))
            {
                server.Start(serialPort);
                Console.WriteLine($"{motor.Series} motor stand-in on 127.0.0.1:{MotorServer.Port}" + (serialPort != null ? " and " + serialPort : ""));
                Console.WriteLine("Ctrl+C ends it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
