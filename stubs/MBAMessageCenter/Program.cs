// Stand-in for the host service (MBAMessageCenter) that the context menu talks to: it runs under
// that process name, keeps the paired phone's values where the menu reads them, and prints each
// message that arrives on the menu's named pipe.
// Options: --dev-name NAME (default "My phone"), --connected 0|1 (default 1).
using System;
using System.IO;
using System.IO.Pipes;
using Microsoft.Win32;
using HwShellMenu;

namespace MBAMessageCenter
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string devName = "My phone";
            string connected = "1";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--dev-name") devName = args[i + 1];
                else if (args[i] == "--connected") connected = args[i + 1];
            }

            using (RegistryKey pairPhone = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Galvorio\PCManager\HiShare\PairPhone2"))
            {
                pairPhone.SetValue("DevName", devName);
                pairPhone.SetValue("isConnected", connected);
                pairPhone.SetValue("isPaired", "1");
            }
            // The service's install leaves the folder that the menu logs to.
            Directory.CreateDirectory("C:/ProgramData/Comms/PCManager/log");

            Console.WriteLine("listening on " + Settings.SYSNERGY_HWSHARE_PIPENAME);
            while (true)
            {
                using (NamedPipeServerStream server = new NamedPipeServerStream(Settings.SYSNERGY_HWSHARE_PIPENAME, PipeDirection.In))
                {
                    server.WaitForConnection();
                    Console.WriteLine(new StreamReader(server).ReadToEnd());
                }
            }
        }
    }
}
