// Stand-in for an Android phone running the app: boots it, then takes one command a line.
using System;

namespace TeltaNex.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var shell = new DeviceShell(Console.Out);
            shell.Boot();
            string line;
            while (shell.Crash == null && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                shell.Execute(line);
            }
            return shell.Crash == null ? 0 : 1;
        }
    }
}
