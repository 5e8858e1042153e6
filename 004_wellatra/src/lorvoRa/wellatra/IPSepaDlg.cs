/*
 * UndoMode is a bindable name and ID pair that raises PropertyChanged on every set, even when the
 * value does not change. IPSepaDlg copies the UI language from the bradelor SepaEntry into the
 * static SepaEntry.UILanguage when constructed. Its ShowDialog then opens a SepaView built from
 * the window handle and key array and returns that dialog's result.
 */
using System;
using System.Windows;
using System.Security.Cryptography;
using System.ComponentModel;

using System.Windows.Documents;
using System.Windows.Controls;
using Paragraph = System.Windows.Documents.Paragraph;
using Button = System.Windows.Controls.Button;
using System.IO.Compression;

namespace lorvoRa.wellatra
{
    public class UndoMode : INotifyPropertyChanged
    {
        public UndoMode(string Name, int ID)
        {
            ModeName = Name;
            ModeID = ID;
        }
        private string _ModeName;
        public string ModeName
        {
            get { return _ModeName; }
            set
            {
                _ModeName = value;
                // Fires even when the new name equals the old one, unlike the guarded setters in
                // SepaEntry.
                OnPropertyChanged(new PropertyChangedEventArgs("ModeName"));
            }
        }

        private int _ModeID;
        public int ModeID
        {
            get { return _ModeID; }
            set
            {
                _ModeID = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ModeID"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
    }

    public class IPSepaDlg
    {
        public SepaView pSepaView;

        public IPSepaDlg()
        {
            // UILanguage is static, so this sets the language for every SepaEntry, not only the
            // entries of this dialog.
            SepaEntry.UILanguage = lorvoRa.bradelor.SepaEntry.LanguageIdAsString();
        }

        public bool ShowDialog(IntPtr hWnd, uint[] Keys)
        {
            // Each call replaces the view kept in pSepaView, so the field refers to the most
            // recently opened dialog.
            pSepaView = new SepaView(hWnd, Keys);

            return pSepaView.ShowDialog().Value;
        }
    }
}
