/*
 * Turns one camt transaction from a bank statement into an ESR3Entry. ParseEntry takes the
 * statement's core data, the entry node, its transaction-details node and a namespace manager in
 * which the prefix ns maps to the statement's namespace. It fills in the amount, dates, reference,
 * credit or debit code and an info text. The CAMT version given to the constructor decides where
 * some values are read: for V53 and V53_001_08 the amount and CdtDbtInd come from the entry node,
 * for other versions from the transaction details.
 */
using wellatra;
using System;
using System.Xml.XPath;

namespace lorvoRa.wellatra
{
    class ESR3EntryParser
    {
        private ESR3View.CamtVersion iCAMTVersion { get; }
        public ESR3EntryParser(ESR3View.CamtVersion iCAMTVersion)
        {
            this.iCAMTVersion = iCAMTVersion;
        }
        /// <summary>
        /// Joins all Ustrd lines with line breaks and marks the entry as having them. A structured
        /// creditor reference, if present, replaces that text, while HasUstrd stays true.
        /// </summary>
        private string GetReference(XPathNavigator txdtl, System.Xml.XmlNamespaceManager nsmgr, ESR3Entry pNew)
        {
            XPathNodeIterator v1ns2RmtInfns2Ustrd = txdtl.Select("ns:RmtInf/ns:Ustrd", nsmgr);
            XPathNavigator v1ns2RmtInfns2Strdns2CdtrRefInfns2Ref = txdtl.SelectSingleNode("ns:RmtInf/ns:Strd/ns:CdtrRefInf/ns:Ref", nsmgr);

            String Reference = "";
            while (v1ns2RmtInfns2Ustrd.MoveNext())
            {
                if (Reference.Length > 0) Reference += "\n";
                Reference += v1ns2RmtInfns2Ustrd.Current.ToString();
                pNew.HasUstrd = true;
            }
            if (v1ns2RmtInfns2Strdns2CdtrRefInfns2Ref != null)
            {
                Reference = v1ns2RmtInfns2Strdns2CdtrRefInfns2Ref.ToString();
            }
            return Reference;
        }

        /// <summary>
        /// Joins debtor name, return information and additional remittance information with " / ",
        /// skipping parts that are missing or empty. The debtor name sits under Pty for V53_001_08
        /// and VS54_001_08, and directly under Dbtr otherwise.
        /// </summary>
        private string GetInfo(XPathNavigator txdtl, System.Xml.XmlNamespaceManager nsmgr)
        {                     
            string sInfo = "";
            XPathNavigator v1ns2RltdPtysns2Dbtrns2Pty = iCAMTVersion == ESR3View.CamtVersion.V53_001_08 || iCAMTVersion == ESR3View.CamtVersion.VS54_001_08 
                ? txdtl.SelectSingleNode("ns:RltdPties/ns:Dbtr/ns:Pty/ns:Nm", nsmgr)
                : txdtl.SelectSingleNode("ns:RltdPties/ns:Dbtr/ns:Nm", nsmgr);
            XPathNavigator v1ns2RtrInfns2AddtlInf = txdtl.SelectSingleNode("ns:RtrInf/ns:AddtlInf", nsmgr);
            XPathNavigator v1ns2RmtInfns2Strdns2AddtlRmtInf = txdtl.SelectSingleNode("ns:RmtInf/ns:Strd/ns:AddtlRmtInf", nsmgr);

            if (v1ns2RltdPtysns2Dbtrns2Pty != null)
            {
                sInfo = v1ns2RltdPtysns2Dbtrns2Pty.ToString();
            }
            if (v1ns2RtrInfns2AddtlInf != null && v1ns2RtrInfns2AddtlInf.ToString().Length > 0)
            {
                if (sInfo.Length > 0) sInfo += " / ";
                sInfo += v1ns2RtrInfns2AddtlInf.ToString();
            }
            if (v1ns2RmtInfns2Strdns2AddtlRmtInf != null && v1ns2RmtInfns2Strdns2AddtlRmtInf.ToString().Length > 0)
            {
                if (sInfo.Length > 0) sInfo += " / ";
                sInfo += v1ns2RmtInfns2Strdns2AddtlRmtInf.ToString();
            }
            return sInfo;
        }

        /// <summary>
        /// CRDT maps to the translated Credit and DBIT to the translated Reversal. Any other or
        /// missing indicator gives an empty code, which ESR3Entry.IsValid rejects.
        /// </summary>
        private string GetESFR3Code(XPathNavigator ntry, XPathNavigator txdtl, System.Xml.XmlNamespaceManager nsmgr)
        {
            XPathNavigator v1ns2CdtDbtInd = iCAMTVersion == ESR3View.CamtVersion.V53 || iCAMTVersion == ESR3View.CamtVersion.V53_001_08
                ? ntry.SelectSingleNode("ns:CdtDbtInd", nsmgr)
                : txdtl.SelectSingleNode("ns:CdtDbtInd", nsmgr);
            string CdtDbtIndVal = v1ns2CdtDbtInd != null ? v1ns2CdtDbtInd.ToString() : "";
            if (CdtDbtIndVal == "CRDT")
            {
                return Translator.GetString("Credit");
            }
            else if (CdtDbtIndVal == "DBIT")
            {
                return Translator.GetString("Reversal");
            }
            return "";
        }
        /// <summary>
        /// Empty or unparsable text yields the default DateTime, 01.01.0001, rather than an error;
        /// TryParse uses the current culture.
        /// </summary>
        private DateTime ParseDateTime(string val)
        {
            DateTime result = new DateTime();
            if (val.Length > 0)
            {
                DateTime.TryParse(val, out result);
            }
            return result;
        }
        public ESR3Entry ParseEntry(ESR3CoreData coreData, XPathNavigator ntry, XPathNavigator txdtl, System.Xml.XmlNamespaceManager nsmgr)
        {
            // Source, SourceDateTime and OriginIBAN come from the statement's message id, creation
            // time and IBAN. DBKey 0 marks the entry as not yet linked to an order.
            ESR3Entry pNew = new ESR3Entry(0, true, coreData.MsgId, coreData.CreDtTm, coreData.IBAN);

            XPathNavigator v1ns2ValDt = ntry.SelectSingleNode("ns:ValDt", nsmgr);
            XPathNavigator v1ns2BookgDt = ntry.SelectSingleNode("ns:BookgDt", nsmgr);
            XPathNavigator v1ns2Amt = iCAMTVersion == ESR3View.CamtVersion.V53 || iCAMTVersion == ESR3View.CamtVersion.V53_001_08 
                ? ntry.SelectSingleNode("ns:Amt", nsmgr) 
                : txdtl.SelectSingleNode("ns:Amt", nsmgr);
            XPathNavigator v1ns2RmtInfns2Strdns2CdtrRefInfns2Tpns2CdOrPrtryns2Prtry = txdtl.SelectSingleNode("ns:RmtInf/ns:Strd/ns:CdtrRefInf/ns:Tp/ns:CdOrPrtry/ns:Prtry", nsmgr);
            XPathNavigator vRefsns2EndToEndId = txdtl.SelectSingleNode("ns:Refs/ns:EndToEndId", nsmgr);

            string AmtVal = v1ns2Amt != null ? v1ns2Amt.ToString() : "";
            string ReferenceTypeVal = v1ns2RmtInfns2Strdns2CdtrRefInfns2Tpns2CdOrPrtryns2Prtry != null ? v1ns2RmtInfns2Strdns2CdtrRefInfns2Tpns2CdOrPrtryns2Prtry.ToString() : "";
            string EndToEndIdVal = vRefsns2EndToEndId != null ? vRefsns2EndToEndId.ToString() : "";
            string ValDtVal = v1ns2ValDt != null ? v1ns2ValDt.ToString() : "";
            string BookgDtVal = v1ns2BookgDt != null ? v1ns2BookgDt.ToString() : "";


            pNew.ESFR3Code = GetESFR3Code(ntry, txdtl, nsmgr);

            pNew.Reference = GetReference(txdtl, nsmgr, pNew);
            pNew.ReferenceType = ReferenceTypeVal;
            // Amt is read with the invariant culture, for example 1250.5, and then shown as
            // two-decimal currency in the application culture. A missing Amt gives an empty
            // string, which Double.Parse rejects with an exception.
            double value = Double.Parse(AmtVal, System.Globalization.CultureInfo.InvariantCulture);
            pNew.Amount = string.Format(System.Globalization.CultureInfo.GetCultureInfo(Environment.GetCultureInfo()), "{0:C2}", value);
            pNew.EndToEndId = EndToEndIdVal;
            pNew.ValueDate = ParseDateTime(ValDtVal);
            // ParseDateTime never returns null, so a parsed entry always has a BookingDate, which
            // is the default date when BookgDt is missing.
            pNew.BookingDate = ParseDateTime(BookgDtVal);

            pNew.Info = GetInfo(txdtl, nsmgr);

            return pNew;
        }
    }
}
