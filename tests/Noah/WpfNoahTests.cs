/*
 * Exercises WpfNoah's NHAX export and import, settings and text code through the parts that run
 * without windows. BlobWriter and BlobReader are tested as a container, with and without a
 * password. Patient XML is validated against the schema embedded in the assembly that holds
 * Translator. The tests also cover NoahMobileApp's access level and change notifications, the
 * Helper predicates behind the dialogs' validation rules, and Translator's language fallback. Only
 * NhaxContainerTests keeps state, a temporary file per test that Dispose deletes; the Translator
 * test changes a static language setting that stays set afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using lorvoRa.welritra;
using lorvoRa.welritra.Noah;
using NhaxViewer;
using WpfNoah;
using Xunit;

namespace Tests.Noah
{
    public class NhaxContainerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes to its own file named by
        /// a fresh Guid and never reads another test's container.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "nhax-" + Guid.NewGuid() + ".nhax");

        /// <summary>
        /// Runs after every test of the class; File.Delete does not throw when the file is missing.
        /// </summary>
        public void Dispose() { File.Delete(file); }

        // The container as ExportNhax writes it: root (uncompressed, kind 513), then the patient record at 40,
        // the user section and the patient directory (compressed, optionally with a password); Click_Import reads it back.
        [Theory]
        [InlineData("")]
        [InlineData("Secret-1")]
        public void ExportedContainerReadsBack(string password)
        {
            byte[] patient = Encoding.UTF8.GetBytes("<Patient PatientNo=\"652\"><Sessions/></Patient>");
            byte[] user = Encoding.UTF8.GetBytes("<Users><User><Initials>GAR</Initials></User></Users>");
            byte[] dir = Encoding.UTF8.GetBytes("<Patients><Patient PatientRecordOffset=\"40\"/></Patients>");
            // The offsets that the reads below use are taken from this in-memory root, so the root
            // read back from disk is checked only for its magic number.
            var root = new RootxSection { MagicNumber = 48057234596338056L };
            long patientOffset, userOffset, dirOffset;
            using (var writer = new BlobWriter(file))
            {
                // WriteBlob returns the offset at which the next blob starts. The root fills the
                // bytes before 40, so the patient record begins at 40 in both password cases.
                patientOffset = writer.WriteBlob(Nha_utils.RawSerialize(root), 513, false, password);
                // Each write's return value is where the following blob starts, so UserOffset gets
                // the start of the user section, which lies after the patient record, and
                // PatientDirectoryOffset likewise gets the start of the directory.
                root.UserOffset = writer.WriteBlob(patient, 0, true, password);
                root.PatientDirectoryOffset = writer.WriteBlob(user, 0, true, password);
                // Nothing follows the directory, so its return value is not needed.
                writer.WriteBlob(dir, 0, true, password);
            }
            Assert.Equal(40, patientOffset);

            var reader = new BlobReader(file);
            try
            {
                // ReadBlob at 0 returns the root's raw bytes, and RawDeserialize turns them back
                // into a RootxSection given its type.
                var readRoot = (RootxSection)Nha_utils.RawDeserialize(reader.ReadBlob(0, password), typeof(RootxSection));
                Assert.Equal(48057234596338056L, readRoot.MagicNumber);
                // Assert.Equal compares the arrays element by element, so compression and the
                // password must give back exactly the bytes that were written.
                Assert.Equal(patient, reader.ReadBlob(patientOffset, password));
                Assert.Equal(user, reader.ReadBlob(root.UserOffset, password));
                Assert.Equal(dir, reader.ReadBlob(root.PatientDirectoryOffset, password));
            }
            finally { reader.Dispose(); }
        }

        // An .enhax opened with the wrong password fails (Click_Import then reports InvalidPassword).
        [Fact]
        public void WrongPasswordFails()
        {
            using (var writer = new BlobWriter(file))
                writer.WriteBlob(Encoding.UTF8.GetBytes("<Patients/>"), 0, true, "Secret-1");
            var reader = new BlobReader(file);
            // Record.Exception returns whatever was thrown, or null; the test requires only that
            // some exception occurs, of any type.
            try { Assert.NotNull(Record.Exception(() => reader.ReadBlob(0, "Other-2"))); }
            finally { reader.Dispose(); }
        }
    }

    public class NhaxSchemaTests
    {
        // ExportNhax and Click_Import validate each patient record against the embedded WpfNoah.Nhax.NhaxFormat.xsd.
        [Fact]
        public void EmbeddedSchemaAcceptsARecordAsExportedAndRejectsABrokenOne()
        {
            var schemas = new XmlSchemaSet();
            // The schema comes from a manifest resource of the assembly that holds Translator.
            // Passing null as the namespace lets XmlSchemaSet take the schema's own target
            // namespace.
            using (var xsd = typeof(Translator).Assembly.GetManifestResourceStream("WpfNoah.Nhax.NhaxFormat.xsd"))
                schemas.Add(null, XmlReader.Create(xsd));
            var errors = new List<string>();
            // The handler collects messages instead of letting Validate throw. The list is shared
            // by both calls; because it is asserted empty after the first call, any entry
            // afterwards comes from the second record.
            Action<string> validate = xml =>
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                doc.Schemas.Add(schemas);
                doc.Validate((s, e) => errors.Add(e.Message));
            };
            validate("<Patient ActivePatient=\"1\" PatientNo=\"652\" CreateDate=\"2024-03-01T00:00:00\" FirstName=\"\" Gender=\"0\" PatientRecordOffset=\"0\">" +
                     "<Sessions><Session CreateDate=\"2024-03-01\"><Action UniqueId=\"7\" UserInitials=\"\" ModuleId=\"0\" CreateDate=\"2024-03-01T09:00:00Z\" " +
                     "LastModifiedDate=\"2024-03-01T09:00:00Z\" DevTypeCode=\"0\" Description=\"Audiogram\" DataTypeCode=\"1\" DataFmtCodeStd=\"500\" DataFmtCodePriv=\"0\" " +
                     "Hidden=\"false\" Removed=\"false\" ActionGroup=\"2024-03-01T09:00:00Z\" IsArchived=\"false\" ActionGUID=\"" + Guid.NewGuid() + "\">" +
                     "<PublicData>AQID</PublicData><PrivateData /></Action></Session></Sessions></Patient>");
            Assert.Empty(errors);
            // This record has none of the first record's Patient and Action attributes and a
            // letter as UniqueId; the schema must report at least one error.
            validate("<Patient><Sessions><Session CreateDate=\"2024-03-01\"><Action UniqueId=\"x\"><PublicData/><PrivateData/></Action></Session></Sessions></Patient>");
            Assert.NotEmpty(errors);
        }
    }

    public class NoahMobileAppTests
    {
        // The level of each app row is what PutMobileAppPermissions gets its permissions from (NoahMobile.GetAppPermissions).
        [Fact]
        public void AccessLevelFollowsTheCheckedColumnAndIsReported()
        {
            var app = new NoahMobileApp();
            var changed = new List<string>();
            app.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // A new row starts with no level checked and maps to None.
            Assert.Equal(AppAccessLevel.None, app.MapAppAccessLevel());

            app.LimitedAccessLevelEnabled = true;
            Assert.Equal(AppAccessLevel.Limited, app.MapAppAccessLevel());
            // With both Limited and Full set, the mapping answers Full.
            app.FullAccessLevelEnabled = true;
            Assert.Equal(AppAccessLevel.Full, app.MapAppAccessLevel());
            // Clearing None is not reflected in the level asserted here; it only adds to the
            // notifications counted below.
            app.NoneAccessLevelEnabled = false;

            // Each reported name must be a real property of NoahMobileApp, so a misspelled name in
            // a PropertyChanged call fails here. The three assignments above raise three
            // notifications in all.
            foreach (var name in changed)
                Assert.NotNull(typeof(NoahMobileApp).GetProperty(name));
            Assert.Equal(3, changed.Count);
        }
    }

    public class ValidationRuleTests
    {
        // What the dialogs' validation rules decide with (the rule classes themselves are WPF types):
        // NHAX password (NhaxPasswordValidateRule), ownership key (OwnerShipKeyValidateRule), alias (AliasValidateRule).
        [Fact]
        public void PasswordOwnershipKeyAndAliasRules()
        {
            // "Nhax1" passes while the same word in lower case, a word without a digit, and the
            // three-character "Nh1" all fail, even though "Nh1" has an upper-case letter and a
            // digit.
            Assert.True(Helper.ValidateWeakPassword("Nhax1"));
            Assert.False(Helper.ValidateWeakPassword("nhax1"));
            Assert.False(Helper.ValidateWeakPassword("Nhaxx"));
            Assert.False(Helper.ValidateWeakPassword("Nh1"));
            Assert.True(Helper.IsGuid(Guid.NewGuid().ToString()));
            Assert.False(Helper.IsGuid("1234-5678"));
            // With the bounds 4 and 15, letters, digits and a hyphen are accepted, a space counts
            // as a special character, and so does text shorter than 4.
            Assert.False(Helper.TextContainsSpecialCharacter("Shop-Berlin1", 4, 15));
            Assert.True(Helper.TextContainsSpecialCharacter("Shop Berlin", 4, 15));
            Assert.True(Helper.TextContainsSpecialCharacter("abc", 4, 15));
        }
    }

    public class TranslatorTests
    {
        // Texts come as IDS_<key>_<language>, then English, then the key itself.
        [Fact]
        public void TextsFallBackToEnglishThenToTheKey()
        {
            // sUILanguage is static and stays set after the test. French has no entry for Session,
            // so the English format string is used; with the invariant culture, 2 January 2020
            // appears as 01/02/2020.
            Translator.sUILanguage = "fr";
            Assert.Equal("Session 01/02/2020", string.Format(System.Globalization.CultureInfo.InvariantCulture, Translator.GetString("Session"), new DateTime(2020, 1, 2)));
            // A key with no entry in any language comes back unchanged.
            Assert.Equal("NoSuchKeyAnywhere", Translator.GetString("NoSuchKeyAnywhere"));
            Translator.sUILanguage = "de";
            Assert.StartsWith("Sitzung", Translator.GetString("Session"));
        }
    }
}
