/*
 * Models a bindable debit card type whose six string properties raise change notifications, and
 * supports transactional editing. BeginEdit snapshots the object, CancelEdit pushes the snapshot's
 * values back through the setters, and EndEdit discards the snapshot. A WPF validation rule takes
 * the first item of a BindingGroup and rejects a brand made only of whitespace.
 */
using wellatra;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Controls;

namespace lorvoRa.wellatra {
    /// <summary>
    /// Defines a brand of debit cards
    /// </summary>
    public class DebitCardType
        : System.ComponentModel.IEditableObject
        , System.ComponentModel.INotifyPropertyChanged {
        #region Fields

        /// <summary>
        /// Shallow snapshot taken by BeginEdit; copying references is enough because properties are
        /// only ever reassigned, never mutated.
        /// </summary>
        DebitCardType backupCopy;
        /// <summary>
        /// Stops a nested BeginEdit from overwriting the snapshot taken by the first call.
        /// </summary>
        bool inEdit;

        #region Member Variables
        private string _Code;
        private string _Name;
        private string _Brand;
        private string _Id;
        private string _Reference;
        private string _Link;
        #endregion

        #endregion

        /// <summary>
        /// Resets only Brand; the empty string it leaves passes the validation rule below.
        /// </summary>
        public void Clear() {
            Brand = string.Empty;
        }

        #region Properties
        public string Code {
            get { return _Code; }
            set {
                // Skipping equal values means unchanged assignments, including most restores in
                // CancelEdit, raise no event.
                if (_Code != value) {
                    _Code = value;
                    this.OnPropertyChanged("Code");
                }
            }
        }

        public string Name {
            get { return _Name; }
            set {
                if (_Name != value) {
                    _Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public string Brand {
            get { return _Brand; }
            set {
                if (_Brand != value) {
                    _Brand = value;
                    this.OnPropertyChanged("Brand");
                }
            }
        }

        public string Id {
            get { return _Id; }
            set {
                if (_Id != value) {
                    _Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        public string Link {
            get { return _Link; }
            set {
                if (_Link != value) {
                    _Link = value;
                    this.OnPropertyChanged("Link");
                }
            }
        }

        public string Reference {
            get { return _Reference; }
            set {
                if (_Reference != value) {
                    _Reference = value;
                    this.OnPropertyChanged("Reference");
                }
            }
        }

        #endregion
        #region IEditableObject Members

        public void BeginEdit() {
            if (!inEdit) {
                inEdit = true;
                backupCopy = this.MemberwiseClone() as DebitCardType;
            }
        }

        public void CancelEdit() {
            if (inEdit) {
                inEdit = false;
                // Restoring through the setters rather than the fields makes bound views refresh
                // for every property that actually changed.
                this.Code = backupCopy.Code;
                this.Name = backupCopy.Name;
                this.Brand = backupCopy.Brand;
                this.Id = backupCopy.Id;
                this.Reference = backupCopy.Reference;
                this.Link = backupCopy.Link;
            }
        }

        public void EndEdit() {
            if (inEdit) {
                inEdit = false;
                // Releasing the snapshot commits the current values; a later CancelEdit does
                // nothing until BeginEdit is called again.
                backupCopy = null;
            }
        }

        #endregion
        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters pass their names explicitly, so the caller-name default only applies to
        /// argumentless calls.
        /// </summary>
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string member = "") {
            if (PropertyChanged != null) { PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(member)); }
        }
        #endregion
    }
}

#region Validation

namespace lorvoRa.wellatra {
    public class DebitCardValidationRule : ValidationRule {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo) {
            // Only the first item of the binding group is checked.
            DebitCardType debitCardType = (value as System.Windows.Data.BindingGroup).Items[0] as DebitCardType;
            // Needed because All returns true for an empty string, which would otherwise be
            // rejected as whitespace.
            if(debitCardType?.Brand == string.Empty) { return ValidationResult.ValidResult; }
            // For example, "   " fails with the translated message, while a null brand makes the
            // comparison null rather than true and passes.
            if(debitCardType?.Brand?.All(char.IsWhiteSpace) == true) { return new ValidationResult(false, global::wellatra.Translator.GetString("InvalidDebitCardItem")); }
            return ValidationResult.ValidResult;
        }
    }
}
#endregion
