/*
 * Holds the bindable state of the preferences dialog: the help choice and whether OK is enabled.
 * Both setters go through TrySet, which raises PropertyChanged only on a real change. Any change
 * to the help choice enables OK, and it stays enabled even if the user switches back to the
 * starting value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NationalInstruments.Help.Preferences
{
    public class HelpPreferencesViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _okEnabled;
        private bool _useOnlineHelp;

        /// <summary>
        /// Sets the field directly, so no event fires and OK stays disabled until the user changes
        /// the choice.
        /// </summary>
        public HelpPreferencesViewModel(bool useOnlineHelp)
        {
            _useOnlineHelp = useOnlineHelp;
        }

        public bool OkEnabled
        {
            get { return _okEnabled; }
            set { TrySet(ref _okEnabled, value); }
        }

        public bool UseOnlineHelp
        {
            get { return _useOnlineHelp; }
            set
            {
                if (TrySet(ref _useOnlineHelp, value))
                {
                    OkEnabled = true;
                }
            }
        }

        private bool TrySet<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        private void NotifyPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
