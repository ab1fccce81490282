/*
 * Reads the help preference from the current user's registry, shows a preferences dialog bound to
 * a view model, and on OK writes the choice back and logs it as usage data. Online help is the
 * default and is in force whenever the offline value is absent. The constructor seeds the view
 * model from the registry once. Launch starts the logger, shows the dialog and, only if it returns
 * true, applies and then logs the choice.
 */
using Microsoft.Win32;
using NationalInstruments.Help.Preferences.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Help.Preferences
{
    public class HelpPreferencesDialogLauncher
    {
        /// <summary>
        /// Shared process-wide logger instance, started in Launch before the dialog opens.
        /// </summary>
        private CeipLogger Logger { get; } = CeipLogger.Instance;

        /// <summary>
        /// Registry state captured at construction; LogUseOnlineHelpInfo compares the confirmed
        /// choice against it to report whether the user toggled.
        /// </summary>
        private readonly bool _initialUseOnlineHelpValue;

        private const string CeipKey = "HELP_PREF_USEONLINE";
        private const string CeipUniqueId = "WLV_W\\TM_bLY]SS]L";

        private const string UseOnlineValueKey = "Value";
        private const string UseOnlineToggledKey = "Toggled?";

        public HelpPreferencesDialogLauncher()
        {
            // Only the value's presence is checked, never its data, so a missing key or missing
            // value both mean online help.
            _initialUseOnlineHelpValue = !IsUseOfflineValuePresent;
            ViewModel = new HelpPreferencesViewModel(_initialUseOnlineHelpValue);
        }

        internal HelpPreferencesViewModel ViewModel { get; }

        public void Launch()
        {
            // begin CEIP monitoring
            Logger.StartLogging();

            var dlg = new HelpPreferences
            {
                DataContext = ViewModel
            };

            // show dialog
            var result = dlg.ShowDialog();

            // if OK, apply setting and log modified value
            if (result.HasValue && result.Value)
            {
                // Cancel or closing the window yields false or null, so nothing is written or
                // logged in that case.
                ApplyDialogChoices();
                LogUseOnlineHelpInfo();
            }
        }

        internal void ApplyDialogChoices()
        {
            // Online deletes the value only when it exists; offline creates the key if needed and
            // sets the value.
            if (ViewModel.UseOnlineHelp)
            {
                // Use Online Help as chosen in the dialog
                if (IsUseOfflineValuePresent)
                {
                    // Do not remove the whole key-tree here, as the explicitly specified base data remains
                    using (RegistryKey appKey = Registry.CurrentUser.OpenSubKey(Constants.CommonHelpKey, true))
                    {
                        appKey.DeleteValue(Constants.UseOfflineHelpValue);
                    }
                }
            }
            else
            {
                // Use Offline Help as chosen in the dialog
                using (RegistryKey appKey = Registry.CurrentUser.CreateSubKey(Constants.CommonHelpKey))
                {
                    // IsUseOfflineValuePresent checks only that this value exists, so the data
                    // written here is never read back.
                    appKey.SetValue(Constants.UseOfflineHelpValue, true);
                }
            }
        }

        private bool IsUseOfflineValuePresent
        {
            get 
            {
                // Opened read-only; a missing key comes back null and counts as no offline value.
                using (RegistryKey appKey = Registry.CurrentUser.OpenSubKey(Constants.CommonHelpKey))
                {
                    if (appKey != null)
                        return appKey.GetValueNames().Contains(Constants.UseOfflineHelpValue);
                    else
                        return false;
                }
            }
        }

        private void LogUseOnlineHelpInfo()
        {
            var usageData = new Dictionary<string, bool>();

            usageData[UseOnlineValueKey] = ViewModel.UseOnlineHelp;
            // True only when the confirmed choice differs from the startup state, e.g. initial
            // true and final false gives true.
            usageData[UseOnlineToggledKey] = (ViewModel.UseOnlineHelp != _initialUseOnlineHelpValue);

            // LogMessage serializes this to JSON with a prefix, e.g.
            // JSON.V1::{"Value":false,"Toggled?":true}.
            Logger.LogMessage(CeipKey, usageData, CeipUniqueId);
        }
    }
}
