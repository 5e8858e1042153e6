/*
 * Converts up to two exported text files, one of customer records and one of invoices, into XML
 * files that another accounting program can import. Convert is the entry point. It looks up one
 * nominal account number and then runs ConvertAbacusKD and ConvertAbacusRG in turn, each only when
 * its path is non-empty. Both converters follow the same path: prefer a sibling .DIA file, read
 * the source as Windows-1252 lines, split each line on commas, and map fixed column positions into
 * XML elements. They then save the XML next to the source file and, unless a .DIA file was used,
 * archive both files and delete the source.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace lorvoRa.wellatra
{
  public class Abacus
  {
    /// <summary>
    /// Returns an empty string for null or empty input, otherwise at most the first max characters;
    /// for example CutString("ABCDEFG", 4) gives "ABCD". Every length limit written into the XML
    /// goes through this helper.
    /// </summary>
    static string CutString(string sStr, int max)
    {
      if (string.IsNullOrEmpty(sStr))
        return "";
      if (sStr.Length > max)
        return sStr.Substring(0, max);
      return sStr;
    }
    /// <summary>
    /// Passes the call straight through to bradelor.AbacusService and adds no logic of its own.
    /// </summary>
    public static string LanguageIdAsString()
    {
      return lorvoRa.bradelor.AbacusService.LanguageIdAsString();
    }
    /// <summary>
    /// Runs the customer conversion before the invoice conversion and returns true in every case.
    /// Failures inside the converters are either swallowed or thrown, never reported through this
    /// result.
    /// </summary>
    public static bool Convert(string sAbacusKDPath, string sAbacusRGPath)
    {
      // The account number is fetched once, before either path is checked. It is only consumed by
      // the invoice conversion, which writes it into every invoice's CollectiveAccount element.
      string sAcountReceivable = lorvoRa.bradelor.AbacusService.GetNominalAccountNoAsString(110000000);
      if (!string.IsNullOrEmpty(sAbacusKDPath))
      {
        ConvertAbacusKD(sAbacusKDPath);
      }
      if (!string.IsNullOrEmpty(sAbacusRGPath))
      {
        ConvertAbacusRG(sAbacusRGPath, sAcountReceivable);
      }
      return true;
    }

    /// <summary>
    /// Builds one XML Task holding a Transaction/Customer entry for each customer record found. A
    /// record is a "920" line followed by a "921" line. The output path is the source path with an
    /// .XML extension.
    /// </summary>
    private static void ConvertAbacusKD(string sASCPath)
    {
      // Change extension to .DIA to be sure to get the right file ASC or DIA
      string DiaPath = Path.ChangeExtension(sASCPath, "DIA");
      // ChangeExtension on a path that already ends in .DIA returns the same path. In that case
      // the file is used as is, and the archive step at the end is skipped because DiaPath exists.
      if (File.Exists(DiaPath))
        sASCPath = DiaPath;

      // Check existance of the file
      if (!File.Exists(sASCPath))
        return;

      // Change the extension
      string xmlFilePath = Path.ChangeExtension(sASCPath, "XML");

      // Check existance of the file
      if (File.Exists(xmlFilePath))
      {
        // If an old XML file cannot be deleted, the method gives up before reading the source, so
        // neither a partial new XML file nor an archive copy is produced.
        try
        {
          // Delete the file because we will make it from scratch
          File.Delete(xmlFilePath);
        }
        catch (System.Exception)
        {
          return;
        }
      }

      XmlDocument xmlDoc = new System.Xml.XmlDocument();

      XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
      xmlDoc.AppendChild(xmlNode);

      XmlElement aba_connectContainer = xmlDoc.CreateElement("AbaConnectContainer");
      xmlDoc.AppendChild(aba_connectContainer);

      // TaskCount is fixed at 1 because everything goes into the single Task element. Parameter is
      // appended to Task before any Transaction, so it stays the first child.
      XmlElement taskCount = xmlDoc.CreateElement("TaskCount");
      XmlElement task = xmlDoc.CreateElement("Task");
      XmlElement parameter = xmlDoc.CreateElement("Parameter");

      aba_connectContainer.AppendChild(taskCount);
      aba_connectContainer.AppendChild(task);

      taskCount.AppendChild(xmlDoc.CreateTextNode("1"));

      task.AppendChild(parameter);

      XmlElement application = xmlDoc.CreateElement("Application");
      XmlElement ID = xmlDoc.CreateElement("Id");
      XmlElement Name = xmlDoc.CreateElement("MapId");
      XmlElement Version = xmlDoc.CreateElement("Version");

      parameter.AppendChild(application);
      parameter.AppendChild(ID);
      parameter.AppendChild(Name);
      parameter.AppendChild(Version);

      // These four Parameter values are constants written as literal text; only the Id value
      // differs from the invoice conversion.
      application.AppendChild(xmlDoc.CreateTextNode("DEBI"));
      ID.AppendChild(xmlDoc.CreateTextNode("Kunden"));
      Name.AppendChild(xmlDoc.CreateTextNode("AbaDefault"));
      Version.AppendChild(xmlDoc.CreateTextNode("2013.00"));

      // http://www.abacus.ch/services/abaconnect/downloads/handbuch_abaconnect_schnittstelle.pdf 
      // Page 14
      string[] aLines = File.ReadAllLines(sASCPath, Encoding.GetEncoding(1252));
      // The marker strings include the surrounding double quotes, because Split(',') leaves the
      // quotes on each field. A line like "x","K","920",... therefore matches at index 2.
      for (int i = 0; i < aLines.Length; ++i)
      {
        string ART_SEGMENT = "\"920\"";//P 39
        string ART_DATA_FIELD_S = "\"921\"";
        // The string to anaylse
        string sTransaction = aLines[i];
        // Split on ","
        var aSplitTrasactionLine = sTransaction.Split(',');
        // P 43
        if (aSplitTrasactionLine[2] == ART_SEGMENT && i + 2 < aLines.Length)
        {
          // dataS is the same line that matched the "920" test; dataS921 is the line directly
          // after it. Requiring i + 2 < aLines.Length means a "920" line in the last two lines of
          // the file is ignored.
          var dataS = aLines[i];
          var dataS921 = aLines[i + 1];
          var aSplitS = dataS.Split(',');
          var aSplitS921 = dataS921.Split(',');
          //match with '"920","K","19","DEB_KTO_NO", "DEB_KTO_MATCH"
          string DEB_KTO_NO = null;//P 49
          // Text fields default to "0", so any field whose source line does not have the expected
          // shape is written into the XML as "0" rather than left empty.
          string NAME_1 = "0";
          string ANRED_CODE = "0";
          string BRIEF_ANREDE = "0";
          string LAND_KZ = "0";
          string PLZ = "0";
          string ORT = "0";
          string TEL_1 = "0";
          string TEL_2 = "0";
          string EMAIL = "0";
          string Comment = "0";
          string MSG_PRIO_IN_KZ = "0";

          // If it's an "30" data match with '"921","30","NAME_1","ANREDE_CODE,"STRASSE","LAND_KZ","PLZ","ORT","TEL_1","TEL_2","BANKVERBINDUNG", "HINWEISE"" 
          // P 44
          if (19 == aSplitS.Length && aSplitS[2] == ART_SEGMENT)
          {
            // The "920" line is read only when it splits into exactly 19 fields. A field
            // containing a comma changes the count, and then DEB_KTO_NO stays null and no customer
            // is written. Trim('"') strips the quotes, so "\"123\"" becomes "123".
            DEB_KTO_NO = aSplitS[3].Trim('\"');
          }
          if (19 == aSplitS.Length && aSplitS[2] == ART_SEGMENT)
          {
            NAME_1 = aSplitS[4].Trim('\"');
          }
          if (19 == aSplitS.Length && aSplitS[2] == ART_SEGMENT)
            ANRED_CODE = aSplitS[5].Trim('\"');
          if (19 == aSplitS.Length && aSplitS[2] == ART_SEGMENT)
            BRIEF_ANREDE = aSplitS[9].Trim('\"');
          if (19 == aSplitS.Length && aSplitS[2] == ART_SEGMENT)
            LAND_KZ = aSplitS[11].Trim('\"');
          if (19 == aSplitS.Length && aSplitS[2] == ART_SEGMENT)
            PLZ = aSplitS[12].Trim('\"');
          if (19 == aSplitS.Length && aSplitS[2] == ART_SEGMENT)
            ORT = aSplitS[13].Trim('\"');
          if (19 == aSplitS.Length && aSplitS[2] == ART_SEGMENT)
            MSG_PRIO_IN_KZ = aSplitS[14].Trim('\"');

          // P 45
          if (18 == aSplitS921.Length && aSplitS921[2] == ART_DATA_FIELD_S)
            TEL_1 = aSplitS921[4].Trim('\"');
          // These and TEL_1 come from the following line, and only when it splits into exactly 18
          // fields with "921" at index 2; otherwise they keep the "0" default.
          if (18 == aSplitS921.Length && aSplitS921[2] == ART_DATA_FIELD_S)
            TEL_2 = aSplitS921[5].Trim('\"');
          if (18 == aSplitS921.Length && aSplitS921[2] == ART_DATA_FIELD_S)
            EMAIL = aSplitS921[6].Trim('\"');
          if (18 == aSplitS921.Length && aSplitS921[2] == ART_DATA_FIELD_S)
            Comment = aSplitS921[7].Trim('\"');
          // A customer is emitted only when the account number is non-blank, which requires the
          // 19-field "920" line. A bad "921" line alone still produces a customer, with "0" in its
          // phone, email and comment fields.
          if (!string.IsNullOrEmpty(DEB_KTO_NO) && !string.IsNullOrWhiteSpace(DEB_KTO_NO))
          {
            XmlElement transaction = xmlDoc.CreateElement("Transaction");
            task.AppendChild(transaction);

            XmlElement customer = xmlDoc.CreateElement("Customer");
            transaction.AppendChild(customer);

            XmlAttribute customerModeSAVE = xmlDoc.CreateAttribute("mode");
            customerModeSAVE.Value = "SAVE";
            customer.SetAttributeNode(customerModeSAVE);

            XmlElement customerNumber = xmlDoc.CreateElement("CustomerNumber");
            customer.AppendChild(customerNumber);

            // Each CutString length below caps that element's text; for example an account number
            // of 20 characters keeps its first 16.
            customerNumber.AppendChild(xmlDoc.CreateTextNode(CutString(DEB_KTO_NO, 16)));

            XmlElement defaultCurrency = xmlDoc.CreateElement("DefaultCurrency");
            customer.AppendChild(defaultCurrency);

            // The currency is always written as the constant "CHF", not taken from the source
            // line.
            defaultCurrency.AppendChild(xmlDoc.CreateTextNode("CHF"));

            XmlElement addressData = xmlDoc.CreateElement("AddressData");
            customer.AppendChild(addressData);

            XmlAttribute addressModeSAVE = xmlDoc.CreateAttribute("mode");
            addressModeSAVE.Value = "SAVE";
            addressData.SetAttributeNode(addressModeSAVE);

            // AddressNumber and AdditionalLine are appended with no text, and CodeName with an
            // empty text node; none of them takes a value from the source.
            XmlElement addressNumber = xmlDoc.CreateElement("AddressNumber");
            addressData.AppendChild(addressNumber);

            XmlElement codeName = xmlDoc.CreateElement("CodeName");
            addressData.AppendChild(codeName);

            codeName.AppendChild(xmlDoc.CreateTextNode(""));

            // The the Salutation/Gender we have no match for now.

            XmlElement name = xmlDoc.CreateElement("Name");
            addressData.AppendChild(name);

            name.AppendChild(xmlDoc.CreateTextNode(CutString(NAME_1, 99)));

            XmlElement firstName = xmlDoc.CreateElement("FirstName");
            addressData.AppendChild(firstName);

            firstName.AppendChild(xmlDoc.CreateTextNode(CutString(ANRED_CODE, 50)));

            XmlElement additionnalLine = xmlDoc.CreateElement("AdditionalLine");
            addressData.AppendChild(additionnalLine);

            XmlElement line1 = xmlDoc.CreateElement("Line1");
            addressData.AppendChild(line1);

            line1.AppendChild(xmlDoc.CreateTextNode(CutString(BRIEF_ANREDE, 50)));

            XmlElement country = xmlDoc.CreateElement("Country");
            addressData.AppendChild(country);

            country.AppendChild(xmlDoc.CreateTextNode(CutString(LAND_KZ, 4)));

            XmlElement potalCode = xmlDoc.CreateElement("ZIP");
            addressData.AppendChild(potalCode);

            potalCode.AppendChild(xmlDoc.CreateTextNode(CutString(PLZ, 15)));

            XmlElement city = xmlDoc.CreateElement("City");
            addressData.AppendChild(city);

            city.AppendChild(xmlDoc.CreateTextNode(CutString(ORT, 50)));

            XmlElement phone1 = xmlDoc.CreateElement("Phone1");
            addressData.AppendChild(phone1);

            phone1.AppendChild(xmlDoc.CreateTextNode(CutString(TEL_1, 50)));

            XmlElement phone2 = xmlDoc.CreateElement("Phone2");
            addressData.AppendChild(phone2);

            phone2.AppendChild(xmlDoc.CreateTextNode(CutString(TEL_2, 50)));
            // Comments
            XmlElement text = xmlDoc.CreateElement("Text");
            addressData.AppendChild(text);

            text.AppendChild(xmlDoc.CreateTextNode(CutString(Comment, 80)));

            XmlElement email = xmlDoc.CreateElement("Email");
            addressData.AppendChild(email);

            // EMAIL is the only field here written without CutString, so its full length reaches
            // the XML.
            email.AppendChild(xmlDoc.CreateTextNode(EMAIL));
            XmlElement language = xmlDoc.CreateElement("Language");
            addressData.AppendChild(language);

            language.AppendChild(xmlDoc.CreateTextNode(CutString(MSG_PRIO_IN_KZ, 65)));
          }
        }
      }

      // The file is saved even when no customer matched, giving a container with only the
      // Parameter block.
      xmlDoc.Save(xmlFilePath);

      // Archiving happens only when the source was not replaced by a .DIA file.
      if (!File.Exists(DiaPath))
      {
        // If the registry value is missing, the cast yields null. Concatenating null with the
        // suffix gives the relative path "Archiv\Abacus\", resolved against the current directory.
        string sArchivPath = Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "GlobDataPath", null) as string;
        sArchivPath += @"Archiv\Abacus\";
        try
        {
          Directory.CreateDirectory(sArchivPath);
          // The timestamp ends in an underscore so it prefixes the file name directly, giving
          // names of the form yyyy-MM-dd_HH-mm-ss_name.XML.
          string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_");
          File.Copy(xmlFilePath, sArchivPath + timestamp + Path.GetFileName(xmlFilePath), true);
          File.Copy(sASCPath, sArchivPath + timestamp + Path.GetFileName(sASCPath), true);
          // The source is deleted only after both copies succeed. Any exception abandons the
          // remaining steps and is swallowed, so the source may remain after a failed copy.
          File.Delete(sASCPath);
        }
        catch (System.Exception)
        {
        }
      }
    }

    /// <summary>
    /// Builds one XML Task holding a Transaction/Document for each invoice. An invoice is a "100"
    /// header line, a "101" line after it, and every further line up to the next "100" or "995"
    /// line.
    /// </summary>
    private static void ConvertAbacusRG(string sASCPath, string sAcountReceivable)
    {
      // Change extension to .DIA to be sure to get the right file ASC or DIA
      string DiaPath = Path.ChangeExtension(sASCPath, "DIA");
      if (File.Exists(DiaPath))
        sASCPath = DiaPath;

      // Check existance of the file
      if (!File.Exists(sASCPath))
        return;

      // Change the extension
      string xmlFilePath = Path.ChangeExtension(sASCPath, "XML");

      // Check existance of the file
      if (File.Exists(xmlFilePath))
      {
        try
        {
          // Delete the file because we will make it from scratch
          File.Delete(xmlFilePath);
        }
        catch (System.Exception)
        {
          return;
        }
      }

      XmlDocument xmlDoc = new System.Xml.XmlDocument();

      XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
      xmlDoc.AppendChild(xmlNode);

      XmlElement aba_connectContainer = xmlDoc.CreateElement("AbaConnectContainer");
      xmlDoc.AppendChild(aba_connectContainer);

      XmlElement taskCount = xmlDoc.CreateElement("TaskCount");
      XmlElement task = xmlDoc.CreateElement("Task");
      XmlElement parameter = xmlDoc.CreateElement("Parameter");

      aba_connectContainer.AppendChild(taskCount);
      aba_connectContainer.AppendChild(task);

      taskCount.AppendChild(xmlDoc.CreateTextNode("1"));

      task.AppendChild(parameter);

      XmlElement application = xmlDoc.CreateElement("Application");
      XmlElement ID = xmlDoc.CreateElement("Id");
      XmlElement Name = xmlDoc.CreateElement("MapId");
      XmlElement Version = xmlDoc.CreateElement("Version");

      parameter.AppendChild(application);
      parameter.AppendChild(ID);
      parameter.AppendChild(Name);
      parameter.AppendChild(Version);

      application.AppendChild(xmlDoc.CreateTextNode("DEBI"));
      // The Id parameter differs from the customer conversion; the other Parameter values are the
      // same constants.
      ID.AppendChild(xmlDoc.CreateTextNode("Belege"));
      Name.AppendChild(xmlDoc.CreateTextNode("AbaDefault"));
      Version.AppendChild(xmlDoc.CreateTextNode("2013.00"));

      // http://www.abacus.ch/services/abaconnect/downloads/handbuch_abaconnect_schnittstelle.pdf 
      // Page 14
      string[] aLines = File.ReadAllLines(sASCPath, Encoding.GetEncoding(1252));
      for (int i = 0; i < aLines.Length; ++i)
      {
        string ART_SEGMENT = "\"100\"";//P 52 Une facture
        string ART_SEGMENT_UNE_LIGNE_D = "\"101\"";
        string ART_SEGMENT_UNE_LIGNE_2 = "\"995\"";

        // The string to anaylse
        string sTransaction = aLines[i];
        // Split on ","
        var aSplitTrasactionLine = sTransaction.Split(',');
        // P 43
        if (aSplitTrasactionLine[2] == ART_SEGMENT && i < aLines.Length)
        {
          // Counts the lines that belong to this invoice, the header included. Example: "100",
          // "101", "102", "102", then "100" gives iLigneElements = 4, and lines i+2 and i+3 become
          // aDataNext.
          int iLigneElements = 1;
          int iNextPos = i + 1;
          while (iNextPos < aLines.Length)
          {
            var dataNext = aLines[iNextPos].Split(',');
            // A "995" line ends the current invoice just as a new "100" header does. If neither
            // appears, the invoice runs to the end of the file.
            if (dataNext[2] == ART_SEGMENT || dataNext[2] == ART_SEGMENT_UNE_LIGNE_2)
              break;
            ++iNextPos;
            ++iLigneElements;
          }

          var dataFirst = aLines[i].Split(',');
          var dataF101 = aLines[i + 1].Split(',');
          // Math.Max keeps the array length at zero when the header is followed by only one line
          // or none, so the loop below then copies nothing.
          var aDataNext = new string[Math.Max(iLigneElements - 2, 0)][];
          for (int iSplitPos = 0; iSplitPos < iLigneElements - 2; ++iSplitPos)
            aDataNext[iSplitPos] = aLines[i + iSplitPos + 2].Split(',');

          // The Transaction and Document are appended before the invoice number is checked. A
          // header without a usable number therefore still leaves an empty Document with mode SAVE
          // in the output.
          var transaction = xmlDoc.CreateElement("Transaction");
          task.AppendChild(transaction);

          var document = xmlDoc.CreateElement("Document");
          transaction.AppendChild(document);

          var customerModeSAVE = xmlDoc.CreateAttribute("mode");
          customerModeSAVE.Value = "SAVE";
          document.SetAttributeNode(customerModeSAVE);

          string RECHNUNG_NR = null;//P 49
          string DEB_KTO_NO = "0";
          string BUCH_DATUM = "0";
          string WG_KURZBEZEICHNUNG = "0";
          string NETTO_BETRAG = "0";
          string NTO_BETRAG = "0";
          string ZAHLWEGSERIE = "0";
          string BEMERKUNG = "0";
          string BELEG_TYP = "0";
          // The header is read only when it splits into exactly 46 fields; otherwise RECHNUNG_NR
          // stays null and the Document gets no content.
          if (46 == dataFirst.Length && dataFirst[2] == ART_SEGMENT)
          {
            RECHNUNG_NR = dataFirst[3].Trim('\"');
          }
          if (!string.IsNullOrEmpty(RECHNUNG_NR) && !string.IsNullOrWhiteSpace(RECHNUNG_NR))
          {
            if (46 == dataFirst.Length && dataFirst[2] == ART_SEGMENT)
              DEB_KTO_NO = dataFirst[4].Trim('\"');
            if (46 == dataFirst.Length && dataFirst[2] == ART_SEGMENT)
              WG_KURZBEZEICHNUNG = dataFirst[6].Trim('\"');
            if (46 == dataFirst.Length && dataFirst[2] == ART_SEGMENT)
              BUCH_DATUM = dataFirst[8].Trim('\"');
            if (46 == dataFirst.Length && dataFirst[2] == ART_SEGMENT)
              NETTO_BETRAG = dataFirst[9].Trim('\"');
            if (46 == dataFirst.Length && dataFirst[2] == ART_SEGMENT)
              NTO_BETRAG = dataFirst[10].Trim('\"');
            if (46 == dataFirst.Length && dataFirst[2] == ART_SEGMENT)
              BELEG_TYP = dataFirst[30].Trim('\"');

            // The second line supplies the remark and the reminder area only when it has exactly
            // 35 fields and "101" at index 2; otherwise both stay "0".
            if (35 == dataF101.Length && dataF101[2] == ART_SEGMENT_UNE_LIGNE_D)
              BEMERKUNG = dataF101[5].Trim('\"');

            if (35 == dataF101.Length && dataF101[2] == ART_SEGMENT_UNE_LIGNE_D)
              ZAHLWEGSERIE = dataF101[20].Trim('\"');

            var documentCode = xmlDoc.CreateElement("DocumentCode");
            document.AppendChild(documentCode);

            documentCode.AppendChild(xmlDoc.CreateTextNode(CutString(BELEG_TYP, 4)));

            var customerNumber = xmlDoc.CreateElement("CustomerNumber");
            document.AppendChild(customerNumber);

            customerNumber.AppendChild(xmlDoc.CreateTextNode(CutString(DEB_KTO_NO, 11)));

            var number = xmlDoc.CreateElement("Number");
            document.AppendChild(number);

            number.AppendChild(xmlDoc.CreateTextNode(CutString(RECHNUNG_NR, 10)));

            var text = xmlDoc.CreateElement("Text");
            document.AppendChild(text);

            text.AppendChild(xmlDoc.CreateTextNode(CutString(BEMERKUNG, 60)));

            // Reorders a six-character day-month-year value into an ISO form: "DDMMYY" becomes
            // "20YY-MM-DD". The same string is reused for three document dates, each line item's
            // tax date and the payment deadline.
            BUCH_DATUM = "20" + BUCH_DATUM.Substring(4, 2) + "-" + BUCH_DATUM.Substring(2, 2) + "-" + BUCH_DATUM.Substring(0, 2);

            var accountReceivable = xmlDoc.CreateElement("AccountReceivableDate");
            document.AppendChild(accountReceivable);

            accountReceivable.AppendChild(xmlDoc.CreateTextNode(BUCH_DATUM));

            var generalLedgerDate = xmlDoc.CreateElement("GeneralLedgerDate");
            document.AppendChild(generalLedgerDate);

            generalLedgerDate.AppendChild(xmlDoc.CreateTextNode(BUCH_DATUM));

            var dispositionDate = xmlDoc.CreateElement("DispositionDate");
            document.AppendChild(dispositionDate);

            dispositionDate.AppendChild(xmlDoc.CreateTextNode(BUCH_DATUM));

            var currency = xmlDoc.CreateElement("Currency");
            document.AppendChild(currency);

            currency.AppendChild(xmlDoc.CreateTextNode(CutString(WG_KURZBEZEICHNUNG, 3)));

            var amount = xmlDoc.CreateElement("Amount");
            document.AppendChild(amount);

            amount.AppendChild(xmlDoc.CreateTextNode(CutString(NETTO_BETRAG, 12)));

            var keyAmount = xmlDoc.CreateElement("KeyAmount");
            document.AppendChild(keyAmount);

            keyAmount.AppendChild(xmlDoc.CreateTextNode(CutString(NTO_BETRAG, 12)));

            var reminderArea = xmlDoc.CreateElement("ReminderArea");
            document.AppendChild(reminderArea);

            reminderArea.AppendChild(xmlDoc.CreateTextNode(CutString(ZAHLWEGSERIE, 6)));

            var reminderProcedure = xmlDoc.CreateElement("ReminderProcedure");
            document.AppendChild(reminderProcedure);

            reminderProcedure.AppendChild(xmlDoc.CreateTextNode("NORM"));

            var collectiveAccount = xmlDoc.CreateElement("CollectiveAccount");
            document.AppendChild(collectiveAccount);

            // Every invoice gets the same collective account, the value Convert looked up before
            // calling this method.
            collectiveAccount.AppendChild(xmlDoc.CreateTextNode(sAcountReceivable));

            var taxRecalculation = xmlDoc.CreateElement("TaxRecalculation");
            document.AppendChild(taxRecalculation);

            taxRecalculation.AppendChild(xmlDoc.CreateTextNode("true"));

            // Line items are numbered 1, 2, 3 and so on, in file order, counting every line in
            // aDataNext.
            int iElementPos = 0;
            foreach (var data in aDataNext)
            {
              ++iElementPos;

              string ART_UNE_LIGNE = "\"102\"";//P 54 Chaque ligne d'une facture

              string SACH_KTO_NO = "0";
              string MWST_PROZ = "0";
              string NETTO_BETRAG_UNE_LIGNE = "0";
              string NTO_BETRAG_UNE_LIGNE = "0";
              string POSTEXT = "0";

              // A line's fields are read only when it has exactly 43 fields and "102" at index 2.
              // Any other line between header and terminator still produces a LineItem, filled
              // with "0" defaults.
              if (43 == data.Length && data[2] == ART_UNE_LIGNE)
                SACH_KTO_NO = data[4].Trim('\"');
              if (43 == data.Length && data[2] == ART_UNE_LIGNE)
                MWST_PROZ = data[6].Trim('\"');
              if (43 == data.Length && data[2] == ART_UNE_LIGNE)
                NETTO_BETRAG_UNE_LIGNE = data[8].Trim('\"');        //Le montant Net a la ligne
              if (43 == data.Length && data[2] == ART_UNE_LIGNE)
                NTO_BETRAG_UNE_LIGNE = data[9].Trim('\"');
              if (43 == data.Length && data[2] == ART_UNE_LIGNE)
                POSTEXT = data[12].Trim('\"');

              XmlElement lineItem = xmlDoc.CreateElement("LineItem");
              document.AppendChild(lineItem);

              XmlAttribute customerModeSAVE_1 = xmlDoc.CreateAttribute("mode");
              customerModeSAVE_1.Value = "SAVE";
              lineItem.SetAttributeNode(customerModeSAVE_1);

              XmlElement number_LigneItem = xmlDoc.CreateElement("Number");
              lineItem.AppendChild(number_LigneItem);

              number_LigneItem.AppendChild(xmlDoc.CreateTextNode(iElementPos.ToString()));

              XmlElement amount_LigneItem = xmlDoc.CreateElement("Amount");
              lineItem.AppendChild(amount_LigneItem);

              amount_LigneItem.AppendChild(xmlDoc.CreateTextNode(CutString(NETTO_BETRAG_UNE_LIGNE, 12)));

              XmlElement keyAmount_LigneItem = xmlDoc.CreateElement("KeyAmount");
              lineItem.AppendChild(keyAmount_LigneItem);

              keyAmount_LigneItem.AppendChild(xmlDoc.CreateTextNode(CutString(NTO_BETRAG_UNE_LIGNE, 12)));

              XmlElement creditAccount = xmlDoc.CreateElement("CreditAccount");
              lineItem.AppendChild(creditAccount);

              // Leading zeros are removed before the cut, so "00003200" becomes "3200". The
              // default "0" becomes an empty string.
              creditAccount.AppendChild(xmlDoc.CreateTextNode(CutString(SACH_KTO_NO.TrimStart('0'), 11)));

              XmlElement taxMethod = xmlDoc.CreateElement("TaxMethod");
              lineItem.AppendChild(taxMethod);

              // TaxMethod and TaxIncluded are constants, the same for every line item.
              taxMethod.AppendChild(xmlDoc.CreateTextNode("1"));

              XmlElement taxCode = xmlDoc.CreateElement("TaxCode");
              lineItem.AppendChild(taxCode);

              taxCode.AppendChild(xmlDoc.CreateTextNode(CutString(MWST_PROZ, 3)));

              XmlElement taxIncluded = xmlDoc.CreateElement("TaxIncluded");
              lineItem.AppendChild(taxIncluded);

              taxIncluded.AppendChild(xmlDoc.CreateTextNode("2"));

              XmlElement taxDateValidFrom = xmlDoc.CreateElement("TaxDateValidFrom");
              lineItem.AppendChild(taxDateValidFrom);

              taxDateValidFrom.AppendChild(xmlDoc.CreateTextNode(BUCH_DATUM));

              XmlElement text_LigneItem = xmlDoc.CreateElement("Text");
              lineItem.AppendChild(text_LigneItem);

              text_LigneItem.AppendChild(xmlDoc.CreateTextNode(CutString(POSTEXT, 80)));
            }
            // The payment term is the same fixed block for every invoice; only DeadlineAsDate
            // comes from the source, as the reformatted booking date.
            var paymentTerm = xmlDoc.CreateElement("PaymentTerm");
            document.AppendChild(paymentTerm);

            var paymentTermModeSAVE = xmlDoc.CreateAttribute("mode");
            paymentTermModeSAVE.Value = "SAVE";
            paymentTerm.SetAttributeNode(paymentTermModeSAVE);

            var number_PaymentTerm = xmlDoc.CreateElement("Number");
            paymentTerm.AppendChild(number_PaymentTerm);

            number_PaymentTerm.AppendChild(xmlDoc.CreateTextNode("30"));

            var copyFromTable = xmlDoc.CreateElement("CopyFromTable");
            paymentTerm.AppendChild(copyFromTable);

            copyFromTable.AppendChild(xmlDoc.CreateTextNode("false"));

            var type = xmlDoc.CreateElement("Type");
            paymentTerm.AppendChild(type);

            type.AppendChild(xmlDoc.CreateTextNode("0"));

            var partialPayment = xmlDoc.CreateElement("PartialPaymentMonthly");
            paymentTerm.AppendChild(partialPayment);

            partialPayment.AppendChild(xmlDoc.CreateTextNode("false"));

            var numberOfPartialPayment = xmlDoc.CreateElement("NumberOfPartialPayments");
            paymentTerm.AppendChild(numberOfPartialPayment);

            numberOfPartialPayment.AppendChild(xmlDoc.CreateTextNode("0"));

            var deadlineInDays = xmlDoc.CreateElement("DeadlineInDays");
            paymentTerm.AppendChild(deadlineInDays);

            deadlineInDays.AppendChild(xmlDoc.CreateTextNode("0"));

            var deadlineAsDate = xmlDoc.CreateElement("DeadlineAsDate");
            paymentTerm.AppendChild(deadlineAsDate);

            deadlineAsDate.AppendChild(xmlDoc.CreateTextNode(BUCH_DATUM));

            var discountDays1 = xmlDoc.CreateElement("DiscountDays1");
            paymentTerm.AppendChild(discountDays1);

            discountDays1.AppendChild(xmlDoc.CreateTextNode("0"));

            var discountPercentage1 = xmlDoc.CreateElement("DiscountPercentage1");
            paymentTerm.AppendChild(discountPercentage1);

            discountPercentage1.AppendChild(xmlDoc.CreateTextNode("0"));

            var discountDays2 = xmlDoc.CreateElement("DiscountDays2");
            paymentTerm.AppendChild(discountDays2);

            discountDays2.AppendChild(xmlDoc.CreateTextNode("0"));

            var discountPercentage2 = xmlDoc.CreateElement("DiscountPercentage2");
            paymentTerm.AppendChild(discountPercentage2);

            discountPercentage2.AppendChild(xmlDoc.CreateTextNode("0"));

            var discountDays3 = xmlDoc.CreateElement("DiscountDays3");
            paymentTerm.AppendChild(discountDays3);

            discountDays3.AppendChild(xmlDoc.CreateTextNode("0"));

            var discountPercentage3 = xmlDoc.CreateElement("DiscountPercentage3");
            paymentTerm.AppendChild(discountPercentage3);

            discountPercentage3.AppendChild(xmlDoc.CreateTextNode("0"));
          }
        }
      }

      // Saved even when no invoice matched. Archiving then follows the same rules as in the
      // customer conversion: it is skipped when a .DIA file was used, and failures are swallowed.
      xmlDoc.Save(xmlFilePath);

      if (!File.Exists(DiaPath))
      {
        string sArchivPath = Registry.GetValue(@"HKEY_CURRENT_USER\Software\GARSAVIK\Config\", "GlobDataPath", null) as string;
        sArchivPath += @"Archiv\Abacus\";
        try
        {
          Directory.CreateDirectory(sArchivPath);
          string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_");
          File.Copy(xmlFilePath, sArchivPath + timestamp + Path.GetFileName(xmlFilePath), true);
          File.Copy(sASCPath, sArchivPath + timestamp + Path.GetFileName(sASCPath), true);
          File.Delete(sASCPath);
        }
        catch (System.Exception)
        {
        }
      }
    }
  }
}
