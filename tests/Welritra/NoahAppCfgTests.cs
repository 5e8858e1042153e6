/*
 * Tests NoahAppCfg in a fresh temporary folder per test. The constructor creates the configuration
 * file, setters take effect on disk through Write, and a new instance reads back what was written.
 * Mobile app registrations and permissions are visible to new instances without a call to Write.
 */
using System;
using System.IO;
using lorvoRa.welritra.Noah;
using Xunit;

namespace Tests.Welritra
{
    public class NoahAppCfgTests : IDisposable
    {
        /// <summary>
        /// Each test gets a unique folder ending in a separator, because paths are built by plain
        /// concatenation with CommonAppDataFile.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "noahcfg" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public NoahAppCfgTests() { Directory.CreateDirectory(folder); }
        /// <summary>
        /// The folder is deleted recursively, together with the configuration file.
        /// </summary>
        public void Dispose() { Directory.Delete(folder, true); }

        [Fact]
        public void CreatesChangesWritesAndReadsTheConfigurationFile()
        {
            var cfg = new NoahAppCfg(folder);
            Assert.True(File.Exists(folder + NoahAppCfg.CommonAppDataFile()));
            Assert.False(cfg.IsCloudEnabled());
            Assert.Equal(AppAccessLevel.Limited, cfg.DefaultAccessLevel());
            Assert.Null(cfg.DateOfAgreement());

            Assert.True(cfg.EnableCloud(true));
            // EnableCloud returns whether the setting changed: true the first time, false when
            // cloud is already enabled.
            Assert.False(cfg.EnableCloud(true));
            cfg.SetAlias("Hörwelt Süd");
            cfg.SetProxyHost("proxy.local");
            cfg.SetProxyPort(8080);
            cfg.SetUserLogin("Shop01");
            cfg.SetDefaultAccessLevel(AppAccessLevel.Full);
            cfg.SetAgreementDate(new DateTime(2026, 3, 7));
            cfg.SetCloudDataCentreId(5);
            cfg.Write();

            var read = new NoahAppCfg(folder);
            Assert.True(read.IsCloudEnabled());
            Assert.False(read.IsLanEnabled());
            Assert.Equal("Hörwelt Süd", read.Alias());
            Assert.Equal("proxy.local", read.ProxyHost());
            Assert.Equal(8080, read.ProxyPort());
            Assert.Equal("Shop01", read.UserLogin());
            Assert.Equal(AppAccessLevel.Full, read.DefaultAccessLevel());
            Assert.Equal(new DateTime(2026, 3, 7), read.DateOfAgreement());
            Assert.Equal(0, read.CloudDataCentreId());
        }

        [Fact]
        public void MobileAppAccessLevelFollowsTheGrantedPermissions()
        {
            var cfg = new NoahAppCfg(folder);
            // The number of all known permissions, used below to grant every one of them.
            int all = cfg.GetAppPermissions().Length;
            cfg.RegisterMobileAppData("Audiogram", "Accepted", 42, "Mobile Audiogram", "1.2", AppAccessLevel.None);

            var app = Assert.Single(new NoahAppCfg(folder).GetMobileAppsData());
            Assert.Equal("Mobile Audiogram", app.Name);
            Assert.Equal(42, app.ModuleId);

            int[] allIds = new int[all];
            for (int i = 0; i < all; i++) allIds[i] = i + 1;
            // Granting ids 1 to n, that is every permission, stores Full; a subset such as 2 and 4
            // stores Limited.
            cfg.PutMobileAppPermissions(42, allIds);
            Assert.Contains("<AccessLevel>Full</AccessLevel>", File.ReadAllText(folder + NoahAppCfg.CommonAppDataFile()));
            cfg.PutMobileAppPermissions(42, new[] { 2, 4 });
            Assert.Contains("<AccessLevel>Limited</AccessLevel>", File.ReadAllText(folder + NoahAppCfg.CommonAppDataFile()));
            Assert.Equal(new[] { 2, 4 }, new NoahAppCfg(folder).GetMobileAppPermissions(42));

            // After deleting, the permissions read back as an empty list rather than null.
            cfg.DelMobileAppPermissions(42);
            Assert.Empty(new NoahAppCfg(folder).GetMobileAppPermissions(42));
        }

        [Fact]
        public void MissingSharedImageFallsBackToTheEmbeddedDefaultButton()
        {
            // An image name that cannot exist returns the embedded default, whose first bytes 0x89
            // and 'P' begin the PNG signature.
            byte[] png = lorvoRa.welritra.Resources.GetImageFromMemoryMappedFile("NoSuchImage" + Guid.NewGuid().ToString("N"));
            Assert.NotNull(png);
            Assert.Equal(0x89, png[0]);
            Assert.Equal((byte)'P', png[1]);
        }
    }
}
