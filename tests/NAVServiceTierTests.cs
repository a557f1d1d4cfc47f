/*
 * Checks that NAVServiceTier and NAVApplication each have a CustomSettings and a NAVServer that
 * behave the same way. Reading appSettings, failing on a missing file and reporting an unreachable
 * server are asserted identically for both namespaces.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class NAVServiceTierTests
    {
        [Fact]
        public void CustomSettingsReadsTheConfigFile()
        {
            string filename = Path.GetTempFileName();
            // The root is appSettings itself, with no configuration wrapper, and ServerPort
            // appears twice.
            File.WriteAllText(filename, "<appSettings><add key=\"DatabaseName\" value=\"Demo\" /><add key=\"ServerPort\" value=\"7046\" /><add key=\"ServerPort\" value=\"9999\" /></appSettings>");
            try
            {
                NAVServiceTier.CustomSettings settings = new NAVServiceTier.CustomSettings(filename);
                Assert.Equal("Demo", settings.GetValue("DatabaseName"));
                // With a duplicate key, the first entry is expected to win: 7046, not 9999.
                Assert.Equal("7046", settings.GetValue("ServerPort"));
                // A key absent from the file gives an empty string, not null.
                Assert.Equal(string.Empty, settings.GetValue("ServerInstance"));

                NAVApplication.CustomSettings copy = new NAVApplication.CustomSettings(filename);
                Assert.Equal("Demo", copy.GetValue("DatabaseName"));
                Assert.Equal("7046", copy.GetValue("ServerPort"));
                Assert.Equal(string.Empty, copy.GetValue("ServerInstance"));
            }
            finally
            {
                File.Delete(filename);
            }
            // After the finally block deletes the file, the same name no longer exists, so both
            // constructors must throw FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new NAVServiceTier.CustomSettings(filename));
            Assert.Throws<FileNotFoundException>(() => new NAVApplication.CustomSettings(filename));
        }

        [Fact]
        public void LoadNAVServicesReportsAnUnreachableServer()
        {
            // Assert.Throws matches the exact type, so LoadBalancerService's NAVServer must throw
            // plain Exception; StartsWith leaves room for detail after the fixed message.
            Exception e = Assert.Throws<Exception>(() => new NAVServiceTier.NAVServer("nosuchserver").LoadNAVServices());
            Assert.StartsWith("Unable to retrieve a list of NAV Service Tier Services!", e.Message);
            e = Assert.Throws<Exception>(() => new NAVApplication.NAVServer("nosuchserver").LoadNAVServices());
            Assert.StartsWith("Unable to retrieve a list of NAV Service Tier Services!", e.Message);
        }
    }
}
