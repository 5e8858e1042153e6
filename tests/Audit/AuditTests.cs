using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using lorvoRa.wellatra;
using lorvoRa.wellatra.Finance;
using Xunit;

namespace Tests.Audit
{
    // The GoBD / SAF-T cockpit (AuditDialog) and its nested types, Gdpdu and Saft are WPF-bound: Gdpdu and Saft hold the
    // AuditDialog window in a field, so Mono cannot load them. What runs here: the audit log rows, the SAF-T journals of the
    // scanned rows, and the schemas and reference documents that the exports and viewers read from the assembly.
    public class AuditTests
    {
        /// <summary>
        /// GetManifestResourceStream gives null for a name that isn't embedded, so a wrong name
        /// fails in the reader that uses the stream.
        /// </summary>
        static Stream Resource(string name) => typeof(AuditLogViewItem).Assembly.GetManifestResourceStream("wellatra.Resource." + name);

        [Fact]
        public void AuditLogLinesBecomeViewRows()
        {
            // Here kind 3 reads as HearingAid, audit flag 1 as Yes, posting id 0 as empty and
            // status 5 as OrderWithPosting01.
            var row = new AuditLogViewItem("P-77\t4711\t2\t15\t24/05/2023\t3\t1\t0\t5\tok".Split('\t'));
            Assert.Equal("P-77", row.PatientNo);
            Assert.Equal(4711UL, row.OrderId);
            Assert.Equal(2, row.StoreNo);
            Assert.Equal(15, row.OrderNo);
            Assert.Equal(new DateTime(2023, 5, 24), row.OrderDate);
            Assert.Equal(global::wellatra.Translator.GetString("HearingAid"), row.OrderKind);
            Assert.Equal(global::wellatra.Translator.GetString("Yes"), row.OrderAudit);
            Assert.Equal("", row.PostingId);
            Assert.Equal(global::wellatra.Translator.GetString("OrderWithPosting01"), row.AuditStatus);
            Assert.Equal("ok", row.DBStatus);

            // unreadable numbers and dates are left at zero
            row = new AuditLogViewItem("\tx\ty\tz\t2023-05-24\t\t0\t815\t-1\t".Split('\t'));
            Assert.Equal(0UL, row.OrderId);
            Assert.Equal(0, row.StoreNo);
            // The form 2023-05-24 is not accepted, so the date stays default; only day/month/year
            // as above is read.
            Assert.Equal(default(DateTime), row.OrderDate);
            Assert.Equal(global::wellatra.Translator.GetString("No"), row.OrderAudit);
            // A nonzero posting id is kept as text, and status -1 reads as SkippedOrConverted.
            Assert.Equal("815", row.PostingId);
            Assert.Equal(global::wellatra.Translator.GetString("SkippedOrConverted"), row.AuditStatus);
        }

        [Fact]
        public void ExportSchemasAndReferenceDocumentsAreEmbeddedUnderTheNamesTheCodeReads()
        {
            // SAF-T AT: Saft.SaveXml validates the AuditFile in the namespace Saft.TryCreateXmlFrame declares
            var schemas = new XmlSchemaSet();
            using (var xsd = XmlReader.Create(Resource("SAF-T-AT-01-2016.xsd")))
                schemas.Add(null, xsd);
            schemas.Compile();
            // The schema has to compile and declare AuditFile in exactly this namespace for the
            // export's validation to find its root.
            Assert.NotNull(schemas.GlobalElements[new XmlQualifiedName("AuditFile", "urn:OECD:StandardAuditFile-Taxation:AT_1.01")]);

            // GDPdU: Gdpdu.CreateIndexXml names the DTD's root DataSet
            using (var dtd = new StreamReader(Resource("gdpdu-01-09-2004.dtd")))
                Assert.Contains("<!ELEMENT DataSet ", dtd.ReadToEnd());

            // SAF-T AT: Saft.ReadAuditAccounts takes the lines (after the header) of four fields whose kind is 1 to 4
            using (var ekr = new StreamReader(Resource("SAF-T-AT-01-2016.ekr"), System.Text.Encoding.GetEncoding("Windows-1252")))
                Assert.All(ekr.ReadToEnd().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Skip(1),
                    line => Assert.InRange(int.Parse(line.Split(';')[2]), 1, 4));

            // the XPS the viewers open hold a fixed document sequence; the PDF the packages carry is a PDF
            foreach (var xps in new[] { "gdpdu-15-09x2021.xps", "SAF-T-AT-01x2016.xps", "RkSvReceipt.xps" })
                using (var package = Package.Open(Resource(xps)))
                {
                    // Single throws unless the package root has exactly one fixed-representation
                    // relationship.
                    var sequence = package.GetRelationshipsByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation").Single();
                    // The target URI is relative, so it is resolved against the package root
                    // before the part lookup.
                    Assert.True(package.PartExists(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), sequence.TargetUri)));
                }
            // Only the first line is read, since a PDF starts with its %PDF- header.
            foreach (var pdf in new[] { "gdpdu-15-09-2021.pdf", "SAF-T-AT-01-2016.pdf" })
                using (var reader = new StreamReader(Resource(pdf)))
                    Assert.StartsWith("%PDF-", reader.ReadLine());
        }
    }
}
