// Stand-in for the commercial Subsembly.Sepa library (Subsembly GmbH): the pain.008 direct-debit message, written to
// and read from its ISO 20022 XML with System.Xml; only the members that lorvoRa's SEPA direct-debit export calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace Subsembly.Sepa
{
    public enum SepaMessageType { DirectDebitPaymentInitiation }

    public enum SepaWellKnownMessageInfos
    {
        Pain_008_001_01, Pain_008_001_02, Pain_008_002_02, Pain_008_003_02, Pain_008_001_02_AT_001, Pain_008_001_02_AT_002,
        Pain_008_001_02_AT_003, Pain_008_001_02_CH_03, Pain_008_001_02_CHSDD_02, Pain_008_001_08
    }

    public enum SepaTriState { Default, False, True }

    // The XML form of one message type: its namespace (none for the generic form), schema file and element names.
    public class SepaMessageInfo
    {
        private static readonly Dictionary<SepaWellKnownMessageInfos, string> s_Namespaces = new Dictionary<SepaWellKnownMessageInfos, string>
        {
            { SepaWellKnownMessageInfos.Pain_008_001_01, "urn:sepade:xsd:pain.008.001.01" },
            { SepaWellKnownMessageInfos.Pain_008_001_02, "" },
            { SepaWellKnownMessageInfos.Pain_008_002_02, "urn:swift:xsd:$pain.008.002.02" },
            { SepaWellKnownMessageInfos.Pain_008_003_02, "urn:iso:std:iso:20022:tech:xsd:pain.008.003.02" },
            { SepaWellKnownMessageInfos.Pain_008_001_02_AT_001, "ISO:pain.008.001.02:APC:STUZZA:payments:001" },
            { SepaWellKnownMessageInfos.Pain_008_001_02_AT_002, "ISO:pain.008.001.02:APC:STUZZA:payments:002" },
            { SepaWellKnownMessageInfos.Pain_008_001_02_AT_003, "ISO:pain.008.001.02:APC:STUZZA:payments:003" },
            { SepaWellKnownMessageInfos.Pain_008_001_02_CH_03, "http://www.six-interbank-clearing.com/de/pain.008.001.02.ch.03.xsd" },
            { SepaWellKnownMessageInfos.Pain_008_001_02_CHSDD_02, "http://www.six-interbank-clearing.com/de/pain.008.001.02.chsdd.02.xsd" },
            { SepaWellKnownMessageInfos.Pain_008_001_08, "urn:iso:std:iso:20022:tech:xsd:pain.008.001.08" },
        };

        internal readonly SepaWellKnownMessageInfos Id;
        internal string Namespace => s_Namespaces[Id];
        // Version 01 names its message element after the message; later versions call it CstmrDrctDbtInitn.
        internal string MessageElement => Id == SepaWellKnownMessageInfos.Pain_008_001_01 ? "pain.008.001.01" : "CstmrDrctDbtInitn";
        // Version 08 names the BIC element BICFI.
        internal string BicElement => Id == SepaWellKnownMessageInfos.Pain_008_001_08 ? "BICFI" : "BIC";
        internal string SchemaLocation => Id == SepaWellKnownMessageInfos.Pain_008_003_02 ? Namespace + " pain.008.003.02.xsd" : null;

        private SepaMessageInfo(SepaWellKnownMessageInfos id) { Id = id; }

        public static SepaMessageInfo Create(SepaWellKnownMessageInfos id) => new SepaMessageInfo(id);

        // A file in a namespace of no known type is read as the generic form.
        internal static SepaMessageInfo ForNamespace(string ns) =>
            new SepaMessageInfo(s_Namespaces.Where(p => p.Value == ns).Select(p => p.Key).DefaultIfEmpty(SepaWellKnownMessageInfos.Pain_008_001_02).First());

        public SepaMessage NewMessage() => new SepaDirectDebitPaymentInitiation();
    }

    public class SepaParty
    {
        public string Name { get; set; }
    }

    public abstract class SepaMessage
    {
        public string MessageIdentification { get; set; } = SepaUtil.GenerateIdentification("M");
    }

    public class SepaDirectDebitPaymentInitiation : SepaMessage
    {
        public SepaParty InitiatingParty { get; } = new SepaParty();
        public List<SepaDirectDebitPaymentInformation> PaymentInformations { get; } = new List<SepaDirectDebitPaymentInformation>();
        public int NumberOfTransactions => PaymentInformations.Sum(p => p.TransactionInformations.Count);

        public SepaDirectDebitPaymentInformation NewPaymentInformation() => new SepaDirectDebitPaymentInformation();
    }

    public class SepaDirectDebitPaymentInformation
    {
        public string PaymentInformationIdentification { get; set; } = SepaUtil.GenerateIdentification("P");
        public SepaTriState BatchBooking { get; set; }
        public string LocalInstrumentCode { get; set; }
        public string SequenceType { get; set; }
        public DateTime RequestedCollectionDate { get; set; }
        public SepaParty Creditor { get; } = new SepaParty();
        public SepaIBAN CreditorAccountIBAN { get; set; }
        public SepaBIC CreditorAgentBIC { get; set; }
        public List<SepaDirectDebitTransactionInformation> TransactionInformations { get; } = new List<SepaDirectDebitTransactionInformation>();

        public SepaDirectDebitTransactionInformation NewTransactionInformation() => new SepaDirectDebitTransactionInformation();
    }

    public class SepaDirectDebitTransactionInformation
    {
        public SepaParty Debtor { get; } = new SepaParty();
        public decimal Amount { get; set; }
        public SepaIBAN DebtorAccountIBAN { get; set; }
        public SepaBIC DebtorAgentBIC { get; set; }
        public string CreditorSchemeIdentification { get; set; }
        public string MandateIdentification { get; set; }
        public DateTime MandateDateOfSignature { get; set; }
        public string EndToEndId { get; set; }
        public string RemittanceInformation { get; set; }
    }

    public class SepaDocument
    {
        private readonly SepaMessageInfo m_Info;

        public SepaMessage Message { get; }
        public SepaMessageType MessageType => SepaMessageType.DirectDebitPaymentInitiation;

        public SepaDocument(SepaMessageInfo info, SepaMessage message)
        {
            m_Info = info;
            Message = message;
        }

        // Writes the pain.008 XML of the message type; a creditor id that fails its check stops it with a SepaException.
        public void WriteDocument(string path)
        {
            var message = (SepaDirectDebitPaymentInitiation)Message;
            var bad = message.PaymentInformations.SelectMany(p => p.TransactionInformations)
                .FirstOrDefault(t => !SepaCreditorID.IsValid(t.CreditorSchemeIdentification));
            if (bad != null) throw new SepaException("Invalid creditor id: " + bad.CreditorSchemeIdentification);
            string ns = m_Info.Namespace;
            using (XmlWriter w = XmlWriter.Create(path, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                void Element(string name, string value) => w.WriteElementString(name, ns, value);
                void Open(params string[] names) { foreach (string name in names) w.WriteStartElement(name, ns); }
                void Close(int count) { for (int i = 0; i < count; i++) w.WriteEndElement(); }
                void Bic(SepaBIC bic)
                {
                    Open("FinInstnId");
                    if (bic != null) Element(m_Info.BicElement, bic.BIC);
                    else { Open("Othr"); Element("Id", "NOTPROVIDED"); Close(1); }
                    Close(1);
                }

                Open("Document");
                if (m_Info.SchemaLocation != null)
                    w.WriteAttributeString("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", m_Info.SchemaLocation);
                Open(m_Info.MessageElement, "GrpHdr");
                Element("MsgId", message.MessageIdentification);
                Element("CreDtTm", DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
                Element("NbOfTxs", message.NumberOfTransactions.ToString(CultureInfo.InvariantCulture));
                Element("CtrlSum", Sum(message.PaymentInformations.SelectMany(p => p.TransactionInformations)));
                Open("InitgPty");
                Element("Nm", message.InitiatingParty.Name);
                Close(2);
                foreach (SepaDirectDebitPaymentInformation info in message.PaymentInformations)
                {
                    Open("PmtInf");
                    Element("PmtInfId", info.PaymentInformationIdentification);
                    Element("PmtMtd", "DD");
                    if (info.BatchBooking != SepaTriState.Default) Element("BtchBookg", info.BatchBooking == SepaTriState.True ? "true" : "false");
                    Element("NbOfTxs", info.TransactionInformations.Count.ToString(CultureInfo.InvariantCulture));
                    Element("CtrlSum", Sum(info.TransactionInformations));
                    Open("PmtTpInf", "SvcLvl");
                    Element("Cd", "SEPA");
                    Close(1);
                    Open("LclInstrm");
                    Element("Cd", info.LocalInstrumentCode);
                    Close(1);
                    Element("SeqTp", info.SequenceType);
                    Close(1);
                    Element("ReqdColltnDt", Date(info.RequestedCollectionDate));
                    Open("Cdtr");
                    Element("Nm", info.Creditor.Name);
                    Close(1);
                    Open("CdtrAcct", "Id");
                    Element("IBAN", info.CreditorAccountIBAN.IBAN);
                    Close(2);
                    Open("CdtrAgt");
                    Bic(info.CreditorAgentBIC);
                    Close(1);
                    Element("ChrgBr", "SLEV");
                    foreach (SepaDirectDebitTransactionInformation tx in info.TransactionInformations)
                    {
                        Open("DrctDbtTxInf", "PmtId");
                        Element("EndToEndId", tx.EndToEndId ?? "NOTPROVIDED");
                        Close(1);
                        w.WriteStartElement("InstdAmt", ns);
                        w.WriteAttributeString("Ccy", "EUR");
                        w.WriteString(tx.Amount.ToString("0.00", CultureInfo.InvariantCulture));
                        Close(1);
                        Open("DrctDbtTx", "MndtRltdInf");
                        Element("MndtId", tx.MandateIdentification);
                        Element("DtOfSgntr", Date(tx.MandateDateOfSignature));
                        Close(1);
                        Open("CdtrSchmeId", "Id", "PrvtId", "Othr");
                        Element("Id", tx.CreditorSchemeIdentification);
                        Open("SchmeNm");
                        Element("Prtry", "SEPA");
                        Close(6);
                        Open("DbtrAgt");
                        Bic(tx.DebtorAgentBIC);
                        Close(1);
                        Open("Dbtr");
                        Element("Nm", tx.Debtor.Name);
                        Close(1);
                        Open("DbtrAcct", "Id");
                        Element("IBAN", tx.DebtorAccountIBAN.IBAN);
                        Close(2);
                        if (!string.IsNullOrEmpty(tx.RemittanceInformation))
                        {
                            Open("RmtInf");
                            Element("Ustrd", tx.RemittanceInformation);
                            Close(1);
                        }
                        Close(1);
                    }
                    Close(1);
                }
                Close(2);
            }
        }

        // Reads a pain.008 file back; null when the XML holds no direct-debit initiation.
        public static SepaDocument NewDocument(string path)
        {
            var xml = new XmlDocument();
            xml.Load(path);
            XmlElement root = xml.DocumentElement;
            XmlElement msg = root?.LocalName == "Document" ? root.ChildNodes.OfType<XmlElement>().FirstOrDefault() : null;
            if (msg == null || (msg.LocalName != "CstmrDrctDbtInitn" && msg.LocalName != "pain.008.001.01")) return null;
            var message = new SepaDirectDebitPaymentInitiation { MessageIdentification = Text(msg, "GrpHdr", "MsgId") };
            message.InitiatingParty.Name = Text(msg, "GrpHdr", "InitgPty", "Nm");
            foreach (XmlElement pmt in Children(msg, "PmtInf"))
            {
                var info = new SepaDirectDebitPaymentInformation
                {
                    PaymentInformationIdentification = Text(pmt, "PmtInfId"),
                    BatchBooking = Text(pmt, "BtchBookg") == null ? SepaTriState.Default : Text(pmt, "BtchBookg") == "true" ? SepaTriState.True : SepaTriState.False,
                    LocalInstrumentCode = Text(pmt, "PmtTpInf", "LclInstrm", "Cd"),
                    SequenceType = Text(pmt, "PmtTpInf", "SeqTp"),
                    RequestedCollectionDate = ParseDate(Text(pmt, "ReqdColltnDt")),
                    CreditorAccountIBAN = new SepaIBAN(Text(pmt, "CdtrAcct", "Id", "IBAN")),
                    CreditorAgentBIC = ReadBic(pmt, "CdtrAgt"),
                };
                info.Creditor.Name = Text(pmt, "Cdtr", "Nm");
                string pmtCreditorId = Text(pmt, "CdtrSchmeId", "Id", "PrvtId", "Othr", "Id");
                foreach (XmlElement txe in Children(pmt, "DrctDbtTxInf"))
                {
                    var tx = new SepaDirectDebitTransactionInformation
                    {
                        EndToEndId = Text(txe, "PmtId", "EndToEndId"),
                        Amount = decimal.Parse(Text(txe, "InstdAmt"), CultureInfo.InvariantCulture),
                        MandateIdentification = Text(txe, "DrctDbtTx", "MndtRltdInf", "MndtId"),
                        MandateDateOfSignature = ParseDate(Text(txe, "DrctDbtTx", "MndtRltdInf", "DtOfSgntr")),
                        CreditorSchemeIdentification = Text(txe, "DrctDbtTx", "CdtrSchmeId", "Id", "PrvtId", "Othr", "Id") ?? pmtCreditorId,
                        DebtorAccountIBAN = new SepaIBAN(Text(txe, "DbtrAcct", "Id", "IBAN")),
                        DebtorAgentBIC = ReadBic(txe, "DbtrAgt"),
                        RemittanceInformation = Text(txe, "RmtInf", "Ustrd"),
                    };
                    tx.Debtor.Name = Text(txe, "Dbtr", "Nm");
                    info.TransactionInformations.Add(tx);
                }
                message.PaymentInformations.Add(info);
            }
            return new SepaDocument(SepaMessageInfo.ForNamespace(root.NamespaceURI), message);
        }

        private static string Sum(IEnumerable<SepaDirectDebitTransactionInformation> txs) =>
            txs.Sum(t => t.Amount).ToString("0.00", CultureInfo.InvariantCulture);

        private static string Date(DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        private static DateTime ParseDate(string text) =>
            text == null ? default(DateTime) : DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);

        private static SepaBIC ReadBic(XmlElement parent, string agent)
        {
            string bic = Text(parent, agent, "FinInstnId", "BIC") ?? Text(parent, agent, "FinInstnId", "BICFI");
            return bic == null ? null : new SepaBIC(bic);
        }

        private static IEnumerable<XmlElement> Children(XmlElement parent, string name) =>
            parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == name);

        // The text at a path of element names below parent, whatever the namespace; null when absent.
        private static string Text(XmlElement parent, params string[] path)
        {
            XmlElement e = parent;
            foreach (string name in path)
            {
                e = e == null ? null : Children(e, name).FirstOrDefault();
            }
            return e?.InnerText;
        }
    }
}
