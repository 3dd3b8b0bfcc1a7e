// Stand-in for an Android device: the console front end. Usage: AndroidDevice <app.dll>, then one command per line
// on standard input (a pipe or a file); each command is echoed as "> command" before what it printed. What the app
// writes to its standard output goes to the log (Android.Util.Log, tag mono-stdout), as on Android.
using System;
using System.IO;
using System.Text;

namespace AndroidDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AndroidDevice <app.dll>   (commands on stdin: screen, tap, type, enter, item, back, menu, intent, push, call, wait, quit)");
                return 2;
            }
            var screen = Console.Out;
            Console.SetOut(new AppOutput());
            var device = new Device();
            screen.Write(device.Start(args[0]));
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                screen.WriteLine("> " + line.Trim());
                screen.Write(device.Run(line));
                screen.Flush();
                if (line.Trim() == "quit" || device.Finished) break;
            }
            return 0;
        }

        sealed class AppOutput : TextWriter
        {
            readonly StringBuilder _line = new StringBuilder();
            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                if (value != '\n')
                    _line.Append(value);
                else
                {
                    Android.Util.Log.Info("mono-stdout", _line.ToString().TrimEnd('\r'));
                    _line.Clear();
                }
            }
        }
    }
}
