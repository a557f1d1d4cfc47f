using System;
using NAVApplication;

namespace NAVApplicationExample
{
    // Points the user's NAV client at another service tier and starts it: NAVApplicationExample server serverInstance serverPort
    static class Program
    {
        static void Main(string[] args)
        {
            // Expects three arguments: server, instance and port. Fewer throws
            // IndexOutOfRangeException.
            ClientUserConfig config = new ClientUserConfig(WindowsOS.WindowsVersion.Windows7);
            Print("Old", config);
            config.OverwriteConfigFile(args[0], args[1], args[2]);
            // A fresh instance rereads the saved file, because the first instance still holds the
            // old values.
            Print("New", new ClientUserConfig(WindowsOS.WindowsVersion.Windows7));
            NAVExecutables.Run();
        }

        static void Print(string label, ClientUserConfig config)
        {
            Console.WriteLine(label + ": Server=" + config.GetValue("Server") + ", ServerInstance=" + config.GetValue("ServerInstance") + ", ServerPort=" + config.GetValue("ServerPort"));
        }
    }
}
