// Stand-in for Windows' regedit.exe: "regedit.exe /S <file>.reg" imports the file's keys and string
// values into the registry (Mono's registry on this machine) and exits 0.
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Regedit
{
    public class Program
    {
        static int Main(string[] args)
        {
            RegistryKey key = null;
            foreach (string line in File.ReadAllLines(args[args.Length - 1]))
            {
                Match section = Regex.Match(line, @"^\[(HKEY_[A-Z_]+)\\(.+)\]$");
                Match value = Regex.Match(line, @"^(@|""((?:[^""\\]|\\.)*)"")=""((?:[^""\\]|\\.)*)""$");
                if (section.Success)
                {
                    RegistryHive hive = section.Groups[1].Value == "HKEY_CURRENT_USER" ? RegistryHive.CurrentUser : RegistryHive.LocalMachine;
                    key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32).CreateSubKey(section.Groups[2].Value);
                }
                else if (value.Success && key != null)
                {
                    key.SetValue(Regex.Unescape(value.Groups[2].Value), Regex.Unescape(value.Groups[3].Value));
                }
            }
            return 0;
        }
    }
}
