/*
 * Wraps a modal view so that callers get a plain bool result, and keeps a per-user XML preferences
 * file whose single Environment element stores every setting as an attribute. The file path is a
 * registry value followed by a fixed file name. GarsavikSepaXml first makes sure the file exists
 * and has its expected attributes, then loads it and exposes each attribute node as a property.
 * Callers change a setting by assigning that node's Value and then calling Save, which writes the
 * whole document back. SepaFormats lists format identifiers, and its eleventh entry seeds the
 * Format attribute of a new file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;


namespace lorvoRa.wellatra
{
    /// <summary>
    /// Owns one ESR3View that is built from a window handle and a data array, and shows it modally.
    /// </summary>
    public class IPESR3Dlg
    {
        public ESR3View pESR3View;
        public IPESR3Dlg(IntPtr hWnd, uint[] pData)
        {
            pESR3View = new ESR3View(hWnd, pData);
        }

        /// <summary>
        /// Returns false when no view exists; otherwise it reports whether the dialog's nullable
        /// result was exactly true.
        /// </summary>
        public bool Show()
        {
            if ( null == pESR3View ) return false;
            // The result is a Nullable<bool>, so both null and false end up as a false return
            // below.
            System.Nullable<bool> result = pESR3View.ShowDialog();
            return (result == true);
        }
    }

    /// <summary>
    /// Holds format identifiers in a fixed order; code elsewhere can depend on a format's index
    /// position, not only on its text.
    /// </summary>
    class SepaFormats
    {
        public readonly List<string> Formats;
        public SepaFormats()
        {
            Formats = new List<string>();
            Formats.Add("Generic pain.008.001.02");
            Formats.Add("urn:iso:std:iso:20022:tech:xsd:pain.008.001.02:nl");
            Formats.Add("urn:sepade:xsd:pain.008.001.02");
            Formats.Add("urn:iso:std:iso:20022:tech:xsd:pain.008.001.02");
            Formats.Add("APC:STUZZA:payments:ISO:pain:008:001:02:001:austrian:002");
            Formats.Add("ISO:pain.008.001.02:APC:STUZZA:payments:001");
            Formats.Add("ISO:pain.008.001.02:APC:STUZZA:payments:002");
            Formats.Add("ISO:pain.008.001.02:APC:STUZZA:payments:003");
            Formats.Add("Swiss pain.008.001.02.ch.03");
            Formats.Add("Swiss pain.008.001.02.chsdd.02");
            Formats.Add("urn:iso:std:iso:20022:tech:xsd:pain.008.001.08");
            Formats.Add("urn:iso:std:iso:20022:tech:xsd:pain.008.001.08:nl");
        }

        /// <summary>
        /// Returns "urn:iso:std:iso:20022:tech:xsd:pain.008.001.08", which is index 10 of the list.
        /// Inserting or reordering entries above it changes the default that new preference files
        /// receive.
        /// </summary>
        public string GetDefaultFormat()
        {
            return Formats[10];
        }
    }
    class GarsavikSepaXml
    {
        /// <summary>
        /// Appended directly to the registry path with no separator added. The registry value must
        /// therefore end with a path separator for the file to land inside that directory.
        /// </summary>
        private const string FileName = "iprosepa.xml";

        /// <summary>
        /// The loaded preferences document; every property below points at a live attribute node
        /// inside it.
        /// </summary>
        private readonly System.Xml.XmlDocument m_Preferences = new System.Xml.XmlDocument();

        /// <summary>
        /// Each property is the XmlAttribute found by its XPath, or null if that attribute is
        /// absent. Assigning its Value changes m_Preferences directly, and Save then persists the
        /// change.
        /// </summary>
        public System.Xml.XmlNode m_FullId { get; private set; }
        public System.Xml.XmlNode m_Format { get; private set; }
        public System.Xml.XmlNode m_BankId { get; private set; }
        public System.Xml.XmlNode m_CoreId { get; private set; }
        public System.Xml.XmlNode m_TestId { get; private set; }
        public System.Xml.XmlNode m_PairId { get; private set; }
        public System.Xml.XmlNode m_CodeId { get; private set; }
        public System.Xml.XmlNode m_ClubId { get; private set; }
        public System.Xml.XmlNode m_ShowNo { get; private set; }
        public System.Xml.XmlNode m_MyIban { get; private set; }
        public System.Xml.XmlNode m_DataId { get; private set; }
        public System.Xml.XmlNode m_LockId { get; private set; }
        public System.Xml.XmlNode m_TextId { get; private set; }
        public System.Xml.XmlNode m_TimeSpan { get; private set; }
        public System.Xml.XmlNode m_TargetDir { get; private set; }

        public static bool FileExist()
        {
            return File.Exists(GetFullFilePath());
        }

        /// <summary>
        /// If the registry value is missing or is not a string, the as-cast gives null. C#
        /// concatenation treats null as empty, so the result is the bare file name, resolved
        /// against the current directory.
        /// </summary>
        static private string GetFullFilePath()
        {
            return (Microsoft.Win32.Registry.GetValue(
                        @"HKEY_CURRENT_USER" + "\\Software\\GARSAVIK\\Config\\",
                        "GlobDataPath",
                        null) as String) + FileName;
        }

        /// <summary>
        /// The newXml argument does not change what happens. CreateNewXml must run before Load so
        /// that the file exists on disk and already carries the ten repairable attributes.
        /// </summary>
        public GarsavikSepaXml(bool newXml=false)
        {
            // XML新規作成
            CreateNewXml();

            m_Preferences.Load(GetFullFilePath());
            // XPath "Environment/@X" selects attribute X of the root element. If the file lacks
            // that attribute, the property stays null.
            m_FullId = m_Preferences.SelectSingleNode("Environment/@MandateIdentificationKind");
            m_Format = m_Preferences.SelectSingleNode("Environment/@Format");
            m_BankId = m_Preferences.SelectSingleNode("Environment/@BankID");
            m_CoreId = m_Preferences.SelectSingleNode("Environment/@CoreID");
            m_TestId = m_Preferences.SelectSingleNode("Environment/@TestID");
            m_PairId = m_Preferences.SelectSingleNode("Environment/@PairID");
            m_CodeId = m_Preferences.SelectSingleNode("Environment/@CodeID");
            m_ClubId = m_Preferences.SelectSingleNode("Environment/@ClubID");
            m_ShowNo = m_Preferences.SelectSingleNode("Environment/@ShowNo");
            m_MyIban = m_Preferences.SelectSingleNode("Environment/@MyIBAN");
            m_DataId = m_Preferences.SelectSingleNode("Environment/@DataID");
            m_LockId = m_Preferences.SelectSingleNode("Environment/@LockID");
            m_TextId = m_Preferences.SelectSingleNode("Environment/@TextID");
            m_TimeSpan = m_Preferences.SelectSingleNode("Environment/@TimeSpan");
            m_TargetDir = m_Preferences.SelectSingleNode("Environment/@TargetDir");
        }

        /// <summary>
        /// Produces a default document in memory. If the file already exists, that default is
        /// replaced by the file's contents; otherwise the default is written to disk. Then any of
        /// ten attributes missing from the result are added.
        /// </summary>
        private void CreateNewXml()
        {
            var doc = new System.Xml.XmlDocument();

            // XML定義
            var decl = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);

            // ルートノード
            var elem = doc.CreateElement("Environment");

            // 属性ノード(時刻)
            var attTs = doc.CreateAttribute("TimeSpan");
            // 属性ノード(ログ出力ディレクトリ)
            var attTg = doc.CreateAttribute("TargetDir");
            // 属性ノード(フォーマット)
            var attFmt = doc.CreateAttribute("Format");

            // 属性ノード(Mandate識別子)
            var attFull = doc.CreateAttribute("MandateIdentificationKind");
            // 属性ノード(銀行ID)
            var attBank = doc.CreateAttribute("BankID");
            // 属性ノード(会員コアID)
            var attCore = doc.CreateAttribute("CoreID");
            // 属性ノード(検定登録ID)
            var attTest = doc.CreateAttribute("TestID");
            // 属性ノード(ブリードペアID)
            var attPair = doc.CreateAttribute("PairID");
            // 属性ノード(顧客No)
            var attCode = doc.CreateAttribute("CodeID");
            // 属性ノード(所属クラブID)
            var attClub = doc.CreateAttribute("ClubID");
            // 属性ノード(保存ウインドウ番号)
            var attShow = doc.CreateAttribute("ShowNo");
            // 属性ノード(IBAN)
            var attMyIban = doc.CreateAttribute("MyIBAN");
            // 属性ノード(Mandate世代管理番号)
            var attData = doc.CreateAttribute("DataID");
            // 属性ノード(Mandate状態)
            var attLock = doc.CreateAttribute("LockID");
            // 属性ノード(テキスト)
            var attText = doc.CreateAttribute("TextID");
            // Default values are strings, mostly "0". LockID and MandateIdentificationKind start
            // at "1", and TargetDir and TextID start empty.
            attTs.Value = "0";
            attTg.Value = "";
            // A fresh SepaFormats is built here only to read its default entry.
            attFmt.Value = new SepaFormats().GetDefaultFormat();
            attFull.Value = "1";
            attBank.Value = "0";
            attCore.Value = "0";
            attTest.Value = "0";
            attPair.Value = "0";
            attCode.Value = "0";
            attClub.Value = "0";
            attShow.Value = "0";
            attMyIban.Value = "0";
            attData.Value = "0";
            attLock.Value = "1";
            attText.Value = "";

            // 属性をルートノードに連結
            elem.Attributes.Append(attTs);
            elem.Attributes.Append(attTg);
            elem.Attributes.Append(attFmt);
            elem.Attributes.Append(attFull);
            elem.Attributes.Append(attBank);
            elem.Attributes.Append(attCore);
            elem.Attributes.Append(attTest);
            elem.Attributes.Append(attPair);
            elem.Attributes.Append(attCode);
            elem.Attributes.Append(attClub);
            elem.Attributes.Append(attShow);
            elem.Attributes.Append(attMyIban);
            elem.Attributes.Append(attData);
            elem.Attributes.Append(attLock);
            elem.Attributes.Append(attText);

            //ドキュメントに要素の追加
            doc.AppendChild(decl);
            // The declaration is appended before the root element so that it comes first in the
            // saved file. In the next step, Load replaces this whole document when a file exists,
            // so none of these defaults survive in that case.
            doc.AppendChild(elem);

            // XMLファイルを保存(既存ファイルがあれば読み込む)
            if (FileExist()) doc.Load(GetFullFilePath());
            else doc.Save(GetFullFilePath());

            // 復旧処理
            // 本プログラムの新旧バージョンの同時行使によりXMLが旧スキームで作成されたケースへ対応

            bool flagAppend = false;            

            // 属性ノード(会員コアID)
            if (doc.SelectSingleNode("Environment/@CoreID") == null)
            {
                // Files written under an older attribute layout may lack this attribute. It is
                // added with the same default that a new file gets, so that the property lookup in
                // the constructor finds a node.
                var doc_attCore = doc.CreateAttribute("CoreID");
                doc_attCore.Value = "0";
                // This takes the first Environment element. The repair assumes the existing file's
                // root carries that name.
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attCore);
                // Records that the in-memory document now differs from the file, so that it gets
                // saved once after all checks.
                flagAppend = true;
            }
            // 属性ノード(検定登録ID)
            if (doc.SelectSingleNode("Environment/@TestID") == null)
            {
                var doc_attTest = doc.CreateAttribute("TestID");
                doc_attTest.Value = "0";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attTest);
                flagAppend = true;
            }
            // 属性ノード(ブリードペアID)
            if (doc.SelectSingleNode("Environment/@PairID") == null)
            {
                var doc_attPair = doc.CreateAttribute("PairID");
                doc_attPair.Value = "0";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attPair);
                flagAppend = true;
            }
            // 属性ノード(顧客No)
            if (doc.SelectSingleNode("Environment/@CodeID") == null)
            {
                var doc_attCode = doc.CreateAttribute("CodeID");
                doc_attCode.Value = "0";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attCode);
                flagAppend = true;
            }
            // 属性ノード(所属クラブID)
            if (doc.SelectSingleNode("Environment/@ClubID") == null)
            {
                var doc_attClub = doc.CreateAttribute("ClubID");
                doc_attClub.Value = "0";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attClub);
                flagAppend = true;
            }
            // 属性ノード(保存ウインドウ番号)
            if (doc.SelectSingleNode("Environment/@ShowNo") == null)
            {
                var doc_attShow = doc.CreateAttribute("ShowNo");
                doc_attShow.Value = "0";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attShow);
                flagAppend = true;
            }
            // 属性ノード(IBAN)
            if (doc.SelectSingleNode("Environment/@MyIBAN") == null)
            {
                var doc_attMyIban = doc.CreateAttribute("MyIBAN");
                doc_attMyIban.Value = "0";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attMyIban);
                flagAppend = true;
            }
            // 属性ノード(Mandate世代データ)
            if (doc.SelectSingleNode("Environment/@DataID") == null)
            {
                var doc_attData = doc.CreateAttribute("DataID");
                doc_attData.Value = "0";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attData);
                flagAppend = true;
            }
            // 属性ノード(Mandate状態)
            if (doc.SelectSingleNode("Environment/@LockID") == null)
            {
                var doc_attLock = doc.CreateAttribute("LockID");
                // Restores the same "1" default that a newly created file uses, which keeps
                // repaired and fresh files consistent.
                doc_attLock.Value = "1";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attLock);
                flagAppend = true;
            }
            // 属性ノード(テキスト)
            if (doc.SelectSingleNode("Environment/@TextID") == null)
            {
                // Only CoreID through TextID are repaired here. An existing file without TimeSpan,
                // TargetDir, Format, MandateIdentificationKind or BankID keeps that gap, and the
                // matching property stays null.
                var doc_attText = doc.CreateAttribute("TextID");
                doc_attText.Value = "";
                doc.GetElementsByTagName("Environment").Item(0).Attributes.Append(doc_attText);
                flagAppend = true;
            }
            // 復旧データ保存
            if (flagAppend) doc.Save(GetFullFilePath());
        }

        /// <summary>
        /// Writes all of m_Preferences, including any Values changed through the properties, over
        /// the file at the registry-derived path.
        /// </summary>
        public void Save()
        {
            m_Preferences.Save(GetFullFilePath());
        }

        /// <summary>
        /// Both branches run the same constructor, which creates the file when it is absent before
        /// loading it.
        /// </summary>
        public static GarsavikSepaXml Load()
        {
            return FileExist() ? new GarsavikSepaXml() : new GarsavikSepaXml(true);
        }

        /// <summary>
        /// Reloads the file and rebinds every property to nodes in the new document. Node
        /// references obtained before this call belong to the previous content, and writing to them
        /// no longer affects what Save writes.
        /// </summary>
        public void Reload()
        {
            // Unlike the constructor, this skips CreateNewXml. A file deleted or stripped since
            // construction is therefore neither recreated nor repaired here.
            m_Preferences.Load(GetFullFilePath());
            m_FullId = m_Preferences.SelectSingleNode("Environment/@MandateIdentificationKind");
            m_Format = m_Preferences.SelectSingleNode("Environment/@Format");
            m_BankId = m_Preferences.SelectSingleNode("Environment/@BankID");
            m_CoreId = m_Preferences.SelectSingleNode("Environment/@CoreID");
            m_TestId = m_Preferences.SelectSingleNode("Environment/@TestID");
            m_PairId = m_Preferences.SelectSingleNode("Environment/@PairID");
            m_CodeId = m_Preferences.SelectSingleNode("Environment/@CodeID");
            m_ClubId = m_Preferences.SelectSingleNode("Environment/@ClubID");
            m_ShowNo = m_Preferences.SelectSingleNode("Environment/@ShowNo");
            m_MyIban = m_Preferences.SelectSingleNode("Environment/@MyIBAN");
            m_DataId = m_Preferences.SelectSingleNode("Environment/@DataID");
            m_LockId = m_Preferences.SelectSingleNode("Environment/@LockID");
            m_TextId = m_Preferences.SelectSingleNode("Environment/@TextID");
            m_TimeSpan = m_Preferences.SelectSingleNode("Environment/@TimeSpan");
            m_TargetDir = m_Preferences.SelectSingleNode("Environment/@TargetDir");
        }
    }
}
