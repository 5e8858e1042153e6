/*
 * Edits the list of debit card types grouped under one debit-card account and writes it back to an
 * XML accounts file. When the grid loads, CardTypes_Loaded reads the file at the path given to the
 * constructor and finds the account whose Id equals AccId. It fills SelectedCardTypes from that
 * account's stored CollectiveAccount_of element, or else from the activated debit-card accounts in
 * the chart. It then compares the list with the chart and records Link ids in Removed, Modified
 * and Added, which LoadingRow uses to colour the rows. Click_Okay needs the document and account
 * element set by that handler; it rewrites the collective element and saves the file to the same
 * path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using lorvoRa.wellatra.Finance;

namespace lorvoRa.wellatra
{
    public partial class DebitCardTypeDialog : Window
    {
        /// <summary>
        /// Whole XML document loaded by CardTypes_Loaded; Click_Okay edits and saves this same
        /// instance, so it stays null until the Loaded handler has run.
        /// </summary>
        private XDocument Accounts;
        /// <summary>
        /// Account element whose Id equals DefaultAccount; the collective card list is read from it
        /// and rebuilt under it.
        /// </summary>
        private XElement InitCardPayment;
        public ObservableCollection<DebitCardType> SelectedCardTypes { get; set; } = new ObservableCollection<DebitCardType>();
        /// <summary>
        /// Link ids of entries whose stored Code or Name differs from the chart; an id is added
        /// twice when both differ.
        /// </summary>
        private List<ulong> Modified = new List<ulong>();
        /// <summary>
        /// Link ids of activated, non-individual debit-card accounts in the chart that were not yet
        /// in the list.
        /// </summary>
        private List<ulong> Added = new List<ulong>();
        /// <summary>
        /// Link ids of entries whose account is missing from the chart or not activated; they stay
        /// in the grid but are left out when saving.
        /// </summary>
        private List<ulong> Removed = new List<ulong>();

        private readonly string EposDtrlDataPath;
        private WindowInteropHelper InteropHelper;

        private readonly ulong DefaultAccount;

        public DebitCardTypeDialog(IntPtr hWnd, ulong AccId, string XmlData)
        {
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(global::wellatra.Translator.rUICulture);
            InitializeComponent();

            DefaultAccount = AccId;

            // The caller passes a native window handle rather than a WPF Window, so ownership is
            // set through the interop helper.
            InteropHelper = new WindowInteropHelper(this);
            InteropHelper.Owner = hWnd;

            EposDtrlDataPath = XmlData;
        }

        private void Click_Okay(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxResult.Yes;

            // With no recorded difference the result stays Yes, so the file is rewritten without a
            // prompt.
            if (Removed.Any() || Added.Any() || Modified.Any())
            {
                result = MessageBox.Show(
                    global::wellatra.Translator.GetString("SyncDebitCardTable"), global::wellatra.Translator.GetString("ChartOfAccounts"),
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No
                );
            }

            if (result == MessageBoxResult.Yes)
            {
                var DebitCardaccs = Accounts.Element("lorvoRa").Element("Finance").Element("Accounts").Elements("Account").Where(i => Account.IsDebitCard(UInt64.Parse(i.Attribute("Id").Value)));

                foreach (var item in DebitCardaccs)
                {
                    // Removes the collective element from every debit-card account, not only from
                    // the default one, before rebuilding.
                    item.Element("CollectiveAccount_of")?.Remove();
                }
                // The element is rebuilt only when at least one entry has a non-empty Brand;
                // otherwise the default account is saved with no CollectiveAccount_of at all.
                if (SelectedCardTypes.Any(i => 0 < i.Brand.Length))
                {
                    // Single throws unless exactly one debit-card account has the default
                    // account's Id.
                    var Parent = DebitCardaccs.Where(i => UInt64.Parse(i.Attribute("Id").Value) == UInt64.Parse(InitCardPayment.Attribute("Id").Value)).Single();

                    Parent.Add(
                        new XElement("CollectiveAccount_of"
                            , new XAttribute("Version", 1)
                    ));
                    foreach (DebitCardType item in SelectedCardTypes)
                    {
                        // Entries flagged as removed during loading are dropped here; UInt64.Parse
                        // throws if a Link is not numeric.
                        if (!Removed.Contains(UInt64.Parse(item.Link)))
                        {
                            Parent.Element("CollectiveAccount_of").Add(
                                new XElement("DebitCard"
                                    , new XAttribute("Brand", item.Brand)
                                    , new XAttribute("Ref", item.Reference)
                                    , new XAttribute("Code", item.Code)
                                    , new XAttribute("Id", item.Id)
                                    , new XAttribute("Name", item.Name)
                                    , new XAttribute("Link", item.Link)
                            ));
                        }
                    }
                }

                // Overwrites the file the document was loaded from.
                Accounts.Save(EposDtrlDataPath);

                MessageBox.Show(global::wellatra.Translator.GetString("lorvoRa_RestartRequired"),
                        global::wellatra.Translator.GetString("ChartOfAccounts"),
                        MessageBoxButton.OK, MessageBoxImage.Information
                );

                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }

        private void Click_Exit(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Numbers the row header from 1 (row index 0 shows "1") and tints the row by list
        /// membership. The checks run red, then green, then gold, so an id found in several lists
        /// shows the last matching colour.
        /// </summary>
        private async void LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                var row = e.Row.GetIndex() + 1;
                e.Row.Header = row.ToString("D1");

                if (e.Row.DataContext is DebitCardType item && Removed.Contains(UInt64.Parse(item.Link)))
                {
                    e.Row.Background = new SolidColorBrush(Colors.PaleVioletRed);
                }

                if (e.Row.DataContext is DebitCardType otem && Added.Contains(UInt64.Parse(otem.Link)))
                {
                    e.Row.Background = new SolidColorBrush(Colors.LightGreen);
                }

                if (e.Row.DataContext is DebitCardType qtem && Modified.Contains(UInt64.Parse(qtem.Link)))
                {
                    e.Row.Background = new SolidColorBrush(Colors.Gold);
                }
            }
            );
        }

        /// <summary>
        /// Each of the three columns flips on its own, so a column that was out of step with the
        /// others stays out of step.
        /// </summary>
        private void Click_ShowAll(object sender, RoutedEventArgs e)
        {
            if (ColCheckDigit.Visibility == Visibility.Collapsed)
            {
                ColCheckDigit.Visibility = Visibility.Visible;
            }
            else
            {
                ColCheckDigit.Visibility = Visibility.Collapsed;
            }

            if (ColReference.Visibility == Visibility.Collapsed)
            {
                ColReference.Visibility = Visibility.Visible;
            }
            else
            {
                ColReference.Visibility = Visibility.Collapsed;
            }

            if (ColLink.Visibility == Visibility.Collapsed)
            {
                ColLink.Visibility = Visibility.Visible;
            }
            else
            {
                ColLink.Visibility = Visibility.Collapsed;
            }
        }

        private async void CardTypes_Loaded(object sender, RoutedEventArgs e)
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                // Loading runs on the dispatcher, so the collection and the title are changed on
                // the UI thread.
                Accounts = XDocument.Load(EposDtrlDataPath);

                var DebitCardaccs = Accounts.Element("lorvoRa").Element("Finance").Element("Accounts").Elements("Account").Where(i => Account.IsDebitCard(UInt64.Parse(i.Attribute("Id").Value)));

                // Single throws when AccId matches no debit-card account or matches more than one.
                InitCardPayment = DebitCardaccs.Where(i => DefaultAccount == UInt64.Parse(i.Attribute("Id").Value)).Single();
                Title += ": " + InitCardPayment.Attribute("Code").Value + " " + InitCardPayment.Attribute("Name").Value;
                if (InitCardPayment.Element("CollectiveAccount_of") != null)
                {
                    foreach (DebitCardType x in InitCardPayment.Element("CollectiveAccount_of").Elements("DebitCard")
                            .OrderBy(i => UInt64.Parse(i.Attribute("Code").Value))
                            .Select(x => new DebitCardType()
                            {
                                Brand = x.Attribute("Brand").Value,
                                Reference = x.Attribute("Ref").Value,
                                Code = x.Attribute("Code").Value,
                                Id = x.Attribute("Id").Value,
                                Name = x.Attribute("Name").Value,
                                Link = x.Attribute("Link").Value
                            }))
                    {
                        SelectedCardTypes.Add(x);
                    }
                }
                else
                {
                    // With no stored list, the initial list is built from every debit-card account
                    // in the chart, ordered by numeric Code.
                    var Items = Accounts.Element("lorvoRa").Element("Finance").Element("Accounts").Elements("Account").Where(i => Account.IsDebitCard(UInt64.Parse(i.Attribute("Id").Value))).OrderBy(i => UInt64.Parse(i.Attribute("Code").Value));

                    for (int i = 0; i < Items.Count(); i++)
                    {
                        // initial status
                        if ((InitCardPayment.Attribute("Id").Value != Items.ElementAt(i).Attribute("Id").Value) && Account.IsActivatedPaymentMode(UInt64.Parse(Items.ElementAt(i).Attribute("Id").Value)))
                        {
                            SelectedCardTypes.Add(new DebitCardType()
                            {
                                Brand = String.Empty,
                                Reference = InitCardPayment.Attribute("Id").Value,
                                Code = Items.ElementAt(i).Attribute("Code").Value,
                                Id = String.Format("{0}", Account.CreateIndividualDebitCard(UInt64.Parse(InitCardPayment.Attribute("Id").Value), (i + 1))),
                                Name = Items.ElementAt(i).Attribute("Name").Value,
                                Link = Items.ElementAt(i).Attribute("Id").Value
                            });
                        }
                    }
                }

                // Snapshot of the Link ids before reconciliation; the accounts added below are
                // checked against it.
                var Ids = SelectedCardTypes.Select(i => UInt64.Parse(i.Link)).ToArray();

                // Reconciliation runs only when the list has entries and the default account id is
                // non-zero.
                if (Ids.Any() && DefaultAccount != 0)
                {
                    foreach (var Item in SelectedCardTypes)
                    {
                        // An entry whose linked account is no longer among the debit-card accounts
                        // is marked removed.
                        if (!DebitCardaccs.Any(i => UInt64.Parse(i.Attribute("Id").Value) == UInt64.Parse(Item.Link)))
                        {
                            Removed.Add(UInt64.Parse(Item.Link));
                        }
                        else
                        {
                            if (!Account.IsActivatedPaymentMode(UInt64.Parse(Item.Link)))
                            {
                                Removed.Add(UInt64.Parse(Item.Link));
                            }
                            else
                            {
                                var Parent = DebitCardaccs.Where(i => UInt64.Parse(i.Attribute("Id").Value) == UInt64.Parse(Item.Link)).Single();

                                // When Code or Name has changed in the chart, the entry takes the
                                // chart's value and is marked modified.
                                if (Parent.Attribute("Code").Value != Item.Code)
                                {
                                    Modified.Add(UInt64.Parse(Item.Link));
                                    Item.Code = Parent.Attribute("Code").Value;
                                }

                                if (Parent.Attribute("Name").Value != Item.Name)
                                {
                                    Modified.Add(UInt64.Parse(Item.Link));
                                    Item.Name = Parent.Attribute("Name").Value;
                                }
                            }
                        }
                    }

                    // new ones in Chart of Accounts, need to expand available list right away

                    foreach (var Item in DebitCardaccs)
                    {
                        // Individual debit cards are skipped, so only accounts that are not
                        // individual cards can be added as new entries.
                        if (Account.IsDebitCard(UInt64.Parse(Item.Attribute("Id").Value)) && !Account.IsIndividualDebitCard(UInt64.Parse(Item.Attribute("Id").Value)))
                        {
                            // Skips accounts already in the snapshot and the default account
                            // itself.
                            if (!Ids.Any(i => i == UInt64.Parse(Item.Attribute("Id").Value)) && UInt64.Parse(Item.Attribute("Id").Value) != DefaultAccount)
                            {
                                if (Account.IsActivatedPaymentMode(UInt64.Parse(Item.Attribute("Id").Value)))
                                {
                                    Added.Add(UInt64.Parse(Item.Attribute("Id").Value));

                                    // New entries start with an empty Brand and Id; the Id is
                                    // filled in by the renumbering below.
                                    SelectedCardTypes.Add(new DebitCardType()
                                    {
                                        Brand = String.Empty,
                                        Reference = InitCardPayment.Attribute("Id").Value,
                                        Code = Item.Attribute("Code").Value,
                                        Id = String.Empty,
                                        Name = Item.Attribute("Name").Value,
                                        Link = Item.Attribute("Id").Value
                                    });
                                }
                            }
                        }
                    }

                    if (Added.Any())
                    {
                        for (int i = 0; i < SelectedCardTypes.Count(); i++)
                        {
                            // When anything was added, every entry gets a new Id from its position
                            // in the collection (first entry 1, second 2 and so on), which
                            // replaces any stored Ids.
                            SelectedCardTypes[i].Id = String.Format("{0}", Account.CreateIndividualDebitCard(UInt64.Parse(InitCardPayment.Attribute("Id").Value), (i + 1)));
                        }
                    }
                }
            }
            );
        }
    }
}
