/*
 * Exercises the TSE class against the temporary registry and data folder that GarsavikRegistry
 * provides; each test creates its own and disposes it afterwards. The collection attribute keeps
 * these tests from running alongside other tests of the same collection. TSE entries live in
 * eposdtrl.001.xml below Finance/TSE, and CreateXML_TSE is called before the write methods. Most
 * lookups take the 25-character short serial, and some also accept the full one. Write_AsignConf
 * rewrites the keys of an INI-style file according to the TSE type.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using lorvoRa.wellatra;
using Tests.Bradelor;
using Xunit;

namespace Tests.Tse
{
    [Collection("GARSAVIK registry")]
    public class TseTests : IDisposable
    {
        // TSE serial numbers are 64 hex digits; the dialogs and the XML look them up by their first 25
        const string Serial = "3F8A0C5E91D2B7460A1C3E5F7091B2D4E6F8091A2B3C4D5E6F708192A3B4C5D6";
        /// <summary>
        /// The short form is the first 25 of the 64 characters.
        /// </summary>
        static readonly string Short = Serial.Substring(0, 25);

        readonly GarsavikRegistry data = new GarsavikRegistry();
        public void Dispose() { data.Dispose(); }

        /// <summary>
        /// The TSE methods store one child element per TSE below Finance/TSE in this file.
        /// </summary>
        string TseFile => data.DataPath + "eposdtrl.001.xml";

        [Fact]
        public void WithoutTseTheCardSetupFailsAndNoTseIsRecorded()
        {
            var tse = new TSE();
            Assert.Equal(0, tse.TSEInit());

            // Without TSE hardware the card setup returns nonzero, leaves the serial null and
            // reports the card as not initialised.
            Assert.NotEqual(0, tse.TSECardInit("0012345678", "12345678PUK!", out string start, out string end, out string serial, out bool init));
            Assert.Null(serial);
            Assert.False(init);

            // The failed setup must add no child to Finance/TSE. The chained Element calls would
            // throw if that element were missing, so it has to exist after TSEInit.
            Assert.Empty(XDocument.Load(TseFile).Root.Element("Finance").Element("TSE").Elements());
            Assert.Equal(0, tse.GetNumberOfTSEs());
            Assert.Equal("", tse.GetSerialNumber());
            // Besides the nonzero result, the state is set to the text UNKNOWN rather than left
            // empty.
            Assert.NotEqual(0, tse.GetLifeCycleState(out string state));
            Assert.Equal("UNKNOWN", state);
            Assert.NotEqual(0, tse.AddClient());
            Assert.False(tse.TseBackup());
            Assert.False(tse.GetStatusTSE(""));
        }

        [Fact]
        public void StickTseIsWrittenReadBackDeactivatedAndSwitchedToTheServer()
        {
            var tse = new TSE();
            tse.CreateXML_TSE();
            // The stick variant gets its certificate id without a year.
            tse.WriteXML_OfflineASignTSE("0012345678", "2026-03-01 10:00:00", "2031-03-01 10:00:00", Serial, "BSI-K-TR-0412", "BPubKey", "MIICert", "ecdsa-plain-SHA384");

            Assert.Equal(1, tse.GetNumberOfTSEs());
            Assert.Equal(new[] { Short }, tse.ReadXML_SerienNumber());
            Assert.Equal(Serial, tse.GetTSESerialNumberByIndex(0));
            Assert.True(tse.GetStatusTSE(Short));
            Assert.Equal(0, tse.GetTSEType(Short));
            Assert.False(tse.IsCloud());
            // The id is read back with the suffix -2020 added; the cloud test shows that an id
            // which already carries a year is kept unchanged.
            Assert.Equal("BSI-K-TR-0412-2020", tse.ReadXML_CertificateID(Serial));
            Assert.Equal("BPubKey", tse.ReadXML_PublicKey(Serial));
            // A stick TSE logs in Unix time. The start date written as 2026-03-01 10:00:00 is read
            // back as the Unix seconds of that moment taken as UTC.
            Assert.Equal("UnixTime", tse.GetTSELogTimeFormatBySerialNumber(Serial));
            Assert.Equal(new DateTimeOffset(2026, 3, 1, 10, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds(), tse.GetTseStartDate(Short));

            // The server API flag starts as false and becomes true only through
            // WriteXML_ServerAPI.
            Assert.False(tse.ReadXML_ServerAPI());
            Assert.True(tse.WriteXML_ServerAPI(true, Short));
            Assert.True(tse.ReadXML_ServerAPI());

            // Deactivating changes GetStatusTSE, and ReadXML_Aktiv returns the stored value as the
            // string "false".
            tse.WriteXML_Aktiv(Short, false);
            Assert.False(tse.GetStatusTSE(Short));
            Assert.Equal("false", tse.ReadXML_Aktiv(Short));
        }

        [Fact]
        public void CloudTseKeepsItsBsiCertificationIdAndAccessData()
        {
            var tse = new TSE();
            tse.CreateXML_TSE();
            // The online variant takes cloud access data after the common fields: a TSE id, the
            // service URL, an empty value, a client name, the API key and the VTSS id.
            tse.WriteXML_OnlineASignTSE("0012345678", "2026-03-01 10:00:00", "2031-03-01 10:00:00", Serial, "BSI-K-TR-0563-2023", "BPubKey", "MIICert", "ecdsa-plain-SHA384",
                "tse_1", "https://tse.example/v1", "", "kasse1", "api-key-1", "vtss-1");

            // Once a cloud TSE is stored, the per-serial and the argument-free IsCloud both return
            // true; in the stick test the argument-free form returns false.
            Assert.True(tse.IsCloud(Short));
            Assert.True(tse.IsCloud());
            Assert.Equal("BSI-K-TR-0563-2023", tse.ReadXML_CertificateID(Short));
            // The API key is found by the TSE id tse_1, not by the serial.
            Assert.Equal("api-key-1", tse.ReadXML_Cloud_APIKeyTseID("tse_1"));
            Assert.Equal("vtss-1", tse.ReadXML_Cloud_VTSS());
        }

        [Fact]
        public void AsignConfigurationGetsTheKeysOfTheTimeAdminOrTheCloudAccess()
        {
            string conf = data.DataPath + @"\asigntseonline.conf";
            // The file starts with a [tse] section and four empty keys.
            File.WriteAllLines(conf, new[] { "[tse]", "tss_type=", "conn_param=", "time_admin_id=", "time_admin_pwd=" });
            var tse = new TSE();

            Assert.True(tse.Write_AsignConf("tse_1", "vtss", "https://tse.example/v1", "", "", "api-key-1", "vtss-1"));
            // For type vtss the section header is renamed to the TSE id, and the two time admin
            // keys are replaced by atrust_api_key and atrust_vtss_id, which are filled in.
            Assert.Equal(new[] { "[tse_1]", "tss_type=vtss", "conn_param=https://tse.example/v1", "atrust_api_key=api-key-1", "atrust_vtss_id=vtss-1" }, File.ReadAllLines(conf));

            Assert.True(tse.Write_AsignConf("tse_1", "stick", "E:", "TimeAdmin", "22222222", "", ""));
            // A second call on the already rewritten file, now for a stick, replaces the cloud
            // keys with the time admin id and password, so the five lines match the last call
            // alone.
            Assert.Equal(new[] { "[tse_1]", "tss_type=stick", "conn_param=E:", "time_admin_id=TimeAdmin", "time_admin_pwd=22222222" }, File.ReadAllLines(conf));
        }
    }
}
