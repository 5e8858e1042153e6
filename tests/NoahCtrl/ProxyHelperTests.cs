/*
 * Tests how ProxyHelper keeps the proxy flags and addresses under the current user's key, and how
 * SynchroniseData copies them to the machine key. The copy is made only when GarsavikRegistry has
 * set a global data path. The flags are stored as the texts True and False and are parsed when
 * they are read. The collection attribute makes these tests run one after another with the other
 * tests that change the same keys.
 */
using Microsoft.Win32;
using NoahCtrl;
using Tests.Bradelor;
using Xunit;

namespace Tests.NoahCtrl
{
    // NoahCtrl's proxy settings on the Mono registry (HKCU, copied to HKLM\Software\GARSAVIK\Config), as the window's
    // proxy check boxes and address boxes set them.
    [Collection("GARSAVIK registry")]
    public class ProxyHelperTests
    {
        /// <summary>
        /// This is in the form Registry.GetValue expects; GetValue returns the given default, null
        /// here, when the value is missing.
        /// </summary>
        const string Machine = @"HKEY_LOCAL_MACHINE\Software\GARSAVIK\Config\";

        [Fact]
        public void ClientProxySettingIsStoredAndSynchronisedToTheMachine()
        {
            // The default GarsavikRegistry sets a data path, and SynchroniseData copies that path
            // to the machine key as GlobDataPath.
            using (var registry = new GarsavikRegistry())
            {
                var proxy = new ProxyHelper();
                proxy.SetServerProxy(false);
                proxy.SetClientProxy(true);                   // ProxyClientClick
                proxy.SetServerAddress("noahserver.local");   // ClientInputLostFocus
                proxy.SetNoahVersion("04.16.01.6642");        // after an install as proxy server
                proxy.SynchroniseData();

                // A second ProxyHelper reads what the first one stored, which shows that the
                // settings live in the registry, not in the instance.
                var read = new ProxyHelper();
                Assert.True(read.IsClientProxy());
                Assert.False(read.IsServerProxy());
                Assert.Equal("noahserver.local", read.GetServerAddress());
                Assert.Equal(registry.DataPath, Registry.GetValue(Machine, "GlobDataPath", null));
                Assert.Equal("True", Registry.GetValue(Machine, "IsNoahClientProxy", null));
                Assert.Equal("False", Registry.GetValue(Machine, "IsNoahServerProxy", null));
                Assert.Equal("noahserver.local", Registry.GetValue(Machine, "NoahServerAddressPath", null));
                Assert.Equal("04.16.01.6642", Registry.GetValue(Machine, "NoahProxyVersion", null));
                // Turns the client flag off again so that it does not stay on for later tests in
                // the collection.
                proxy.SetClientProxy(false);
            }
        }

        [Fact]
        public void WithoutGlobalDataPathNothingIsSynchronisedAndAnUnsetFlagReadsAsOff()
        {
            using (new GarsavikRegistry(set: false))
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\GARSAVIK\Config"))
            {
                // The machine value is seeded first; if it still reads "before" afterwards,
                // SynchroniseData copied nothing.
                Registry.SetValue(Machine, "NoahClientAddressPath", "before");
                // Passing false lets DeleteValue succeed when the value is already missing.
                key.DeleteValue("IsNoahServerProxy", false);
                var proxy = new ProxyHelper();
                proxy.SetClientAddress("after");
                proxy.SynchroniseData();

                Assert.Equal("before", Registry.GetValue(Machine, "NoahClientAddressPath", null));
                Assert.False(proxy.IsServerProxy());
                key.SetValue("IsNoahServerProxy", "yes");
                // A stored text that is not a boolean throws FormatException instead of reading as
                // off; only a missing value reads as off.
                Assert.Throws<System.FormatException>(() => proxy.IsServerProxy());
                key.DeleteValue("IsNoahServerProxy", false);
            }
        }
    }
}
