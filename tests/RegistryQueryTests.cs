/*
 * Tests RegistryHelper.RegistryQuery. A missing value name, a missing key or an unreachable remote
 * machine should each give null instead of throwing.
 */
using Microsoft.Win32;
using RegistryHelper;
using Xunit;

namespace Tests
{
    public class RegistryQueryTests
    {
        private const string Key = @"Software\NAVRTCLoadBalancerTests";

        [Fact]
        public void GetKeyValueReadsAValue()
        {
            // Registry.SetValue creates the key if needed, so the test starts from a known value
            // under the current user.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + Key, "Path", "/opt/nav");
            try
            {
                Assert.Equal("/opt/nav", RegistryQuery.GetKeyValue(Registry.CurrentUser, Key, "Path"));
                Assert.Null(RegistryQuery.GetKeyValue(Registry.CurrentUser, Key, "NoSuchName"));
                Assert.Null(RegistryQuery.GetKeyValue(Registry.CurrentUser, Key + @"\NoSuchKey", "Path"));
            }
            finally
            {
                // The whole test key is removed so later runs start without it.
                Registry.CurrentUser.DeleteSubKeyTree(Key);
            }
        }

        [Fact]
        public void GetRemoteKeyValueIsNullForAnUnreachableMachine()
        {
            Assert.Null(RegistryQuery.GetRemoteKeyValue("nosuchmachine", RegistryHive.LocalMachine, @"SOFTWARE\Microsoft", "Path"));
        }
    }
}
