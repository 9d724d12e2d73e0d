// Stand-in for the ODIN client: copied into the install under the name LauncherexeName gives,
// it only records that it was started, as a line in started.txt beside it, and ends.
using System;
using System.IO;
using System.Reflection;

namespace OdinClient
{
    public class Program
    {
        static void Main()
        {
            string exe = Assembly.GetEntryAssembly().Location;
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(exe), "started.txt"), Path.GetFileName(exe) + " started" + Environment.NewLine);
        }
    }
}
