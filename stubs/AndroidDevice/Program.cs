// Stand-in for an Android device: the console front end. Usage: AndroidDevice <app.dll>, then one command per line
// on standard input (a pipe or a file); each command is echoed as "> command" before what it printed.
using System;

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
            var device = new Device();
            Console.Write(device.Start(args[0]));
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line.Trim());
                Console.Write(device.Run(line));
                Console.Out.Flush();
                if (line.Trim() == "quit" || device.Finished) break;
            }
            return 0;
        }
    }
}
