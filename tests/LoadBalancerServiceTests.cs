/*
 * Tests that LoadBalancerService builds itself from LoadBalancer.config and sets up its event log,
 * and that LoadBalancerConfig throws when no config file is present. Both tests change the process
 * working directory, so they join the serial collection that WorkingDirectory.cs defines.
 */
using System;
using System.IO;
using NAVRTCLoadBalancer;
using Xunit;

namespace Tests
{
    [Collection("WorkingDirectory")]
    public class LoadBalancerServiceTests
    {
        /// <summary>
        /// On Unix, where backslash is not a path separator, this whole string names one file in
        /// the current directory, which WorkingDirectory makes a fresh temporary folder.
        /// </summary>
        private const string ConfigPath = "C:\\Program Files (x86)\\Microsoft Dynamics NAV\\60\\Load Balancer\\LoadBalancer.config";

        [Fact]
        public void ServiceIsBuiltFromItsConfig()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                // The test relies on LoadBalancerService finding its config at ConfigPath, so the
                // LoadBalancer.config from the test output folder is copied there first.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LoadBalancer.config"), ConfigPath);
                string eventLog = Path.Combine(directory.Path, "eventlog");
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
                try
                {
                    LoadBalancerService service = new LoadBalancerService();

                    Assert.Equal("Microsoft Dynamics NAV RTC Load Balancer", service.ServiceName);
                    Assert.Equal("Demo Database NAV (6-0)", service.ConfigFile.GetValue("DatabaseName"));
                    Assert.Equal("localhost", service.ConfigFile.GetValue("ServerList"));
                    Assert.Equal("60000", service.ConfigFile.GetValue("Period"));
                    // The test expects a key absent from the file to give null, unlike
                    // NAVServiceTier.CustomSettings, which gives an empty string.
                    Assert.Null(service.ConfigFile.GetValue("NoSuchKey"));
                    Assert.True(Directory.Exists(Path.Combine(eventLog, "Microsoft Dynamics NAV RTC Load Balancer Log", service.ServiceName)));
                }
                finally
                {
                    // Environment variables are process-wide, so this is cleared to keep later
                    // tests from logging into a folder that is about to be deleted.
                    Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                }
            }
        }

        [Fact]
        public void MissingConfigIsNotFound()
        {
            using (new WorkingDirectory())
            {
                // The fresh working directory has nothing at ConfigPath, so construction is
                // expected to fail with FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => new LoadBalancerConfig());
            }
        }
    }
}
