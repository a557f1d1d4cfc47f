/*
 * Tests NAVApplication's client-side helpers. ClientUserConfig should read the per-user settings
 * file and rewrite only its server values, using a different file for Windows 7 than for XP.
 * NAVExecutables.Run should start the executable found through the App Paths registry key. Each
 * test works inside a temporary working directory, and the absolute Windows paths resolve there as
 * single files.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using NAVApplication;
using Xunit;

namespace Tests
{
    [Collection("WorkingDirectory")]
    public class NAVApplicationTests
    {
        private const string Settings = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <appSettings>\n    <add key=\"Server\" value=\"localhost\" />\n    <add key=\"ServerInstance\" value=\"DynamicsNAV\" />\n    <add key=\"ServerPort\" value=\"7046\" />\n    <add key=\"UrlHistory\" value=\"kept\" />\n  </appSettings>\n</configuration>";

        [Fact]
        public void ClientUserConfigReadsAndPointsTheClient()
        {
            using (new WorkingDirectory())
            {
                // The Windows 7 per-user path; on Unix it is one file in the temporary working
                // directory.
                string windows7 = @"C:\Users\" + System.Environment.UserName + @"\AppData\Local\Microsoft\Microsoft Dynamics NAV\ClientUserSettings.config";
                File.WriteAllText(windows7, Settings);
                ClientUserConfig config = new ClientUserConfig(WindowsOS.WindowsVersion.Windows7);
                Assert.Equal("localhost", config.GetValue("Server"));
                Assert.Equal("DynamicsNAV", config.GetValue("ServerInstance"));
                Assert.Equal("7046", config.GetValue("ServerPort"));

                config.OverwriteConfigFile("navserver2", "DynamicsNAV2", "7050");
                // A new instance is read back from disk, so these asserts check the file rather
                // than values cached in the old object.
                config = new ClientUserConfig(WindowsOS.WindowsVersion.Windows7);
                Assert.Equal("navserver2", config.GetValue("Server"));
                Assert.Equal("DynamicsNAV2", config.GetValue("ServerInstance"));
                Assert.Equal("7050", config.GetValue("ServerPort"));
                // The whole file must equal the fixture with only the three values replaced. The
                // quoted "DynamicsNAV" matches the complete ServerInstance value, and 7046 becomes
                // 7050.
                Assert.Equal(Settings.Replace("localhost", "navserver2").Replace("\"DynamicsNAV\"", "\"DynamicsNAV2\"").Replace("7046", "7050"), File.ReadAllText(windows7));

                // The Windows 7 file still says navserver2 at this point, so reading localhost
                // here shows that the XP version reads its own file.
                File.WriteAllText(@"C:\Documents and Settings\" + System.Environment.UserName + @"\Local Settings\Application Data\Microsoft\Microsoft Dynamics NAV\ClientUserSettings.config", Settings);
                Assert.Equal("localhost", new ClientUserConfig(WindowsOS.WindowsVersion.WindowsXP).GetValue("Server"));
            }
        }

        [Fact]
        public void RunStartsTheInstalledClient()
        {
            const string appPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Microsoft.Dynamics.Nav.Client.exe";
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                string client = Path.Combine(directory.Path, "Microsoft.Dynamics.Nav.Client.exe");
                // A shell script named like the client; when run, it creates a file called started
                // in the temporary folder.
                File.WriteAllText(client, "#!/bin/sh\ntouch \"" + directory.Path + "/started\"\n");
                // WaitForExit makes sure the execute bit is set before Run tries to launch the
                // script.
                Process.Start("chmod", "+x \"" + client + "\"").WaitForExit();
                // The test expects Run to find the client's folder in this Path value.
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + appPath, "Path", directory.Path);
                try
                {
                    NAVExecutables.Run();
                    // Run may return before the process has written its file, so this polls up to
                    // 100 times at 100 ms each, about 10 seconds. "started" resolves in the
                    // working directory, which is directory.Path.
                    for (int i = 0; i < 100 && !File.Exists("started"); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.True(File.Exists("started"));
                }
                finally
                {
                    // Only the Microsoft.Dynamics.Nav.Client.exe subkey is removed; its parent
                    // keys stay.
                    Registry.LocalMachine.DeleteSubKeyTree(appPath);
                }
            }
        }
    }
}
