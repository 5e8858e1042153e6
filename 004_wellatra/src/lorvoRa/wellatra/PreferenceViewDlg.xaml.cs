/*
 * Shows an audit reference XPS document in a viewer and offers to save a matching PDF. The XPS
 * path is fixed in the constructor relative to the current directory. The document is opened when
 * the window loads and closed when it closes. Save takes the source PDF from Gdpdu for Germany and
 * from Saft for any other country, then copies it to a user-chosen location.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Xps.Packaging;
using wellatra;

namespace lorvoRa.wellatra
{
  public partial class PreferenceViewDlg : Window
  {
    private string AuditReference;
    private XpsDocument XpsDoc;

    public PreferenceViewDlg(Window ParentWindow, string sAuditReference)
    {
      Language = System.Windows.Markup.XmlLanguage.GetLanguage(Translator.rUICulture);
      // Resolved against the current directory at construction time, so a later change of
      // directory does not affect which file loads.
      AuditReference = Directory.GetCurrentDirectory() + "\\" + sAuditReference;
      InitializeComponent();
      Owner = ParentWindow;
      Title = Translator.GetString("EposReference");
    }

    private void Click_Exit(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }

    private void Click_Save(object sender, RoutedEventArgs e)
    {
      Microsoft.Win32.SaveFileDialog Dlg = new Microsoft.Win32.SaveFileDialog();
      Dlg.DefaultExt = ".pdf";
      Dlg.Filter = "Document (.pdf)|*.pdf";
      string sFilePath;
      if (Environment.Country.Germany == Environment.GetCountryCode())
        sFilePath = Gdpdu.GetAuditReference(false);
      else
        sFilePath = Saft.GetAuditReference(false);
      // The proposed name is the source file's directory followed directly by the translated PDF
      // name.
      Dlg.FileName = Path.GetDirectoryName(sFilePath) + Translator.GetString("Audit_ReferencePDF");
      Dlg.InitialDirectory = Path.GetDirectoryName(Environment.GetProgramDirectory());
      // ShowDialog returns a nullable bool and is true only when the user confirms, and the copy
      // overwrites an existing target.
      if (true == Dlg.ShowDialog())
        File.Copy(sFilePath, Dlg.FileName, true);
    }

    private void Click_Archive(object sender, RoutedEventArgs e)
    {
    }

    private void PreferenceView_Loaded(object sender, RoutedEventArgs e)
    {
      // Opened read-only and kept open for as long as the viewer shows it; the Closed handler
      // releases it.
      XpsDoc = new XpsDocument(AuditReference, FileAccess.Read);
      PreferenceViewer.GetXpsViewer().Document = XpsDoc.GetFixedDocumentSequence() as System.Windows.Documents.IDocumentPaginatorSource;
    }

    private void PreferenceView_Closed(object sender, EventArgs e)
    {
      XpsDoc.Close();
    }
  }
}
