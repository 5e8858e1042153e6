/*
 * Models a mobile app that can be granted access: its ID, name, manufacturer, a list of permission
 * descriptors, and three bindable access-level flags. Each flag setter raises PropertyChanged only
 * when the value actually changes. MapAppAccessLevel reduces the three flags to a single
 * AppAccessLevel, giving Full priority over Limited and falling back to None.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using lorvoRa.welritra.Noah;

namespace WpfNoah
{
    /// <summary>
    /// Describes one permission field: its value type, length bounds, and default, read-only and
    /// required flags.
    /// </summary>
    public class NoahMobilePermission
    {
        public int PermissionId { get; set;}
        public String Name { get; set; }
        public System.Type FieldType { get; set;}
        public int MinLength { get; set;}
        public int MaxLength { get; set;}
        public bool IsDefault { get; set;}
        public bool IsReadOnly { get; set; }
        public bool IsRequired { get; set; }
    }

    public class NoahMobileApp : INotifyPropertyChanged
    {
        private bool _FullAccessEnabled;
        private bool _LimitedAccessEnabled;
        private bool _NoneAccessEnabled;

        /// <summary>
        /// A new app starts with no ID, an empty name and no permissions, and only the None flag
        /// set, so MapAppAccessLevel returns None.
        /// </summary>
        public NoahMobileApp()
        {
            Id = 0;
            Name = String.Empty;
            Manufacturer = String.Empty;
            Permissions = new List<NoahMobilePermission>();

            _FullAccessEnabled = false;
            _LimitedAccessEnabled = false;
            _NoneAccessEnabled = true;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public List<NoahMobilePermission> Permissions { get; set; }

        /// <summary>
        /// The flags are independent and no setter clears the others. With Full and Limited both
        /// true the result is Full; with all three false it is None.
        /// </summary>
        public AppAccessLevel MapAppAccessLevel()
        {
            if (FullAccessLevelEnabled)
            {
                return AppAccessLevel.Full;
            }
            else if (LimitedAccessLevelEnabled)
            {
                return AppAccessLevel.Limited;
            }

            return AppAccessLevel.None;
        }

        public bool FullAccessLevelEnabled
        {
            get
            {
                return _FullAccessEnabled;
            }
            set
            {
                // Assigning the current value again raises no event, which avoids needless binding
                // refreshes.
                if (_FullAccessEnabled != value)
                {
                    _FullAccessEnabled = value;

                    // fire the event
                    if (PropertyChanged != null)
                    {
                        NotifyPropertyChanged("FullAccessLevelEnabled");
                    }
                }
            }
        }

        public bool LimitedAccessLevelEnabled
        {
            get
            {
                return _LimitedAccessEnabled;
            }
            set
            {
                if (_LimitedAccessEnabled != value)
                {
                    _LimitedAccessEnabled = value;

                    // fire the event
                    if (PropertyChanged != null)
                    {
                        NotifyPropertyChanged("LimitedAccessLevelEnabled");
                    }
                }
            }
        }

        public bool NoneAccessLevelEnabled
        {
            get
            {
                return _NoneAccessEnabled;
            }
            set
            {
                if (_NoneAccessEnabled != value)
                {
                    _NoneAccessEnabled = value;

                    // fire the event
                    if (PropertyChanged != null)
                    {
                        NotifyPropertyChanged("NoneAccessLevelEnabled");
                    }
                }
            }
        }


        /// <summary>
        /// The null check here repeats the one in each setter, so the event is skipped safely when
        /// nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
