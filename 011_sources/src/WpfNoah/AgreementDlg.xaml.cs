using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;
using Himsa.Noah.BusinessAPI;
using Microsoft.Win32;
using static WpfNoah.NoahMobile;

namespace WpfNoah
{
	using System.Windows.Controls;

	/// <summary>
	/// Enter the agreement data <see cref="T:System.Windows.Window"/>
	/// </summary>
	public partial class AgreementDlg : Window, System.ComponentModel.INotifyPropertyChanged
    {
		/// <summary>
		/// Filled on a worker thread in Agreement_Loaded. It stays null until that finishes, and
		/// for good if the fetch throws.
		/// </summary>
		private DataProcessingAgreement ProcessingAgreement;
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The EMail address used with the Noah account.
		/// </summary>
		public string Email
		{
			get { return _Email; }
			set
			{
				// PropertyChanged fires only on a real change, so assigning the same text does not
				// refresh bindings.
				if (_Email != value)
				{
					_Email = value;
					if (PropertyChanged != null)
						PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Email"));
				}
			}
		}
		string _Email;
		/// <summary>
		/// The signature used by the person for reference.
		/// </summary>
		public string Signature
		{
			get { return _Signature; }
			set
			{
				if (_Signature != value)
				{
					_Signature = value;
					if (PropertyChanged != null)
						PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Signature"));
				}
			}
		}
		string _Signature;
		/// <summary>
		/// The persons job title.
		/// </summary>
		public string JobTitle
		{
			get { return _JobTitle; }
			set
			{
				if (_JobTitle != value)
				{
					_JobTitle = value;
					if (PropertyChanged != null)
						PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("JobTitle"));
				}
			}
		}
		string _JobTitle;
		/// <summary>
		/// The company the person should be connected with.
		/// </summary>
		public string Company
		{
			get { return _Company; }
			set
			{
				if (_Company != value)
				{
					_Company = value;
					if (PropertyChanged != null)
						PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Company"));
				}
			}
		}
		string _Company;
        /// <summary>
        /// Initializes a new instance of the <see cref="AgreementDlg"/> class.
        /// </summary>
		/// <param name="Parent">The parent window</param>
		public AgreementDlg(Window Parent)
		{
			// Fields are prefilled from the saved configuration after InitializeComponent, so the
			// setters' notifications reach the bound controls.
			InitializeComponent();
			this.Owner = Parent;
			JobTitle = NoahAppCfgData.Title();
			Signature = NoahAppCfgData.Name();
			Company = NoahAppCfgData.Company();
			Email = NoahAppCfgData.Email();
		}
		/// <summary>
		/// Handles the OK button action of the dialog
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Click_OK(object sender, RoutedEventArgs e)
		{
			try
			{
				// The configuration is written with today's agreement date even when no agreement
				// was fetched. Only the upload below depends on ProcessingAgreement.
				NoahAppCfgData.SetTitle(JobTitle);
				NoahAppCfgData.SetName(Signature);
				NoahAppCfgData.SetCompany(Company);
				NoahAppCfgData.SetEmail(Email);
				NoahAppCfgData.SetAgreementDate(DateTime.Today);
				NoahAppCfgData.Write();
				if (ProcessingAgreement != null)
				{
					ProcessingAgreement.Company = Company;
					ProcessingAgreement.Email = Email;
					ProcessingAgreement.Name = Signature;
					ProcessingAgreement.Title = JobTitle;
					// The same UI culture LCID that Agreement_Loaded used to fetch the agreement.
					ProcessingAgreement.LanguageLCID = System.Threading.Thread.CurrentThread.CurrentUICulture.LCID;
					DataProtectionAgreement.PutAgreement(ProcessingAgreement);
				}
			}
			catch (System.Exception x)
			{
				// Failures are logged as Information. The dialog stays open because the return
				// skips DialogResult.
				App.NoahLog.WriteEntry(x.Message, EventLogEntryType.Information, 3);
				MessageBox.Show(Translator.GetString("AgreementNotAvailable"), Translator.GetString("lorvoRaNoah4Mobile"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// Without a fetched agreement the dialog stays open after saving, since no
			// DialogResult is set.
			if (ProcessingAgreement != null)
				DialogResult = true;
		}
		/// <summary>
		/// Handles the Cancel button action of the dialog
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Click_Cancel(object sender, RoutedEventArgs e)
		{
			// Cancel withdraws consent: the agreement date is cleared and cloud and LAN are
			// switched off and persisted before closing.
			NoahAppCfgData.SetAgreementDate(null);
			NoahAppCfgData.EnableCloud(false);
			NoahAppCfgData.EnableLan(false);
			NoahAppCfgData.Write();
			DialogResult = false;
		}
		/// <summary>
		/// Handles the Help from the buttons of the dialog
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Click_Help(object sender, RoutedEventArgs e)
		{
			string HelpFile = null;
			HelpFile = lorvoRa.welritra.Resources.GetGlobalDataPathFromMemoryMappedFile() + "HDB\\\\iprohelp.chm";
			System.Windows.Forms.Help.ShowHelp(null, HelpFile, @"Noah_Mobile_Konfiguration.html#Noah_Mobile_Datenverarbeitungs-Vereinbarung");
		}
		/// <summary>
		/// Called when [loaded].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private async void Agreement_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// The fetch runs off the UI thread. This is async void, so its exceptions must be
				// caught here.
				await Task.Run(() =>
				{
					ProcessingAgreement = DataProtectionAgreement.GetAgreement(System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);
				});
				// A missing document leaves both the download button and the agreement link
				// disabled.
				if (ProcessingAgreement.Document != null)
					DownloadButton.IsEnabled = true;
				if (ProcessingAgreement.Document != null)
					this.TxAgreement.IsEnabled = true;
			}
			catch (System.Exception x)
			{
				App.NoahLog.WriteEntry(x.Message, EventLogEntryType.Information, 3);
				MessageBox.Show(Translator.GetString("AgreementNotAvailable"), Translator.GetString("lorvoRaNoah4Mobile"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}
		/// <summary>
		/// Handles the Download button action of the dialog
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Click_Download(object sender, RoutedEventArgs e)
		{
			SaveFileDialog dlg = null;
			dlg = new SaveFileDialog();
			dlg.DefaultExt = ".pdf";
			dlg.Filter = "Document (.pdf)|*.pdf";
			dlg.FileName = Translator.GetString("NoahMobileAgreement") + ".pdf";
			// ShowDialog returns bool?, so only an explicit true counts as confirmation.
			bool? result = dlg.ShowDialog();
			if (result == true)
			{
				if (ProcessingAgreement.Document != null)
				{
					try
					{
						System.IO.File.WriteAllBytes(dlg.FileName, ProcessingAgreement.Document);
					}
					catch (System.Exception x)
					{
						MessageBox.Show(x.Message, Translator.GetString("lorvoRaNoah4Mobile"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}
			}
		}
		/// <summary>
		/// open the Noah Mobile agreement
		/// </summary>
		private void Request_Agreement(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			if (ProcessingAgreement.Document != null)
			{
				string TempFileName;
				TempFileName = Translator.GetString("NoahMobileAgreement") + ".pdf";
				try
				{
					// The fixed, translated file name in the temp folder is overwritten on each
					// open. Process.Start then opens it with the program associated with .pdf.
					TempFileName = System.IO.Path.GetTempPath() + TempFileName;
					System.IO.File.WriteAllBytes(TempFileName, ProcessingAgreement.Document);
					System.Diagnostics.Process.Start(TempFileName);
				}
				catch (System.Exception x)
				{
					MessageBox.Show(x.Message, Translator.GetString("lorvoRaNoah4Mobile"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
		}
	}
}
