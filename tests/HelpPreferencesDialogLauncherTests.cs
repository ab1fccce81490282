/*
 * Tests the help-preferences launcher against the real current-user registry. There, an
 * offline-help value under the common help key gives offline help, and its absence gives online
 * help. The constructor snapshots whether the key existed and what value it held, and Dispose
 * restores both, so each test may overwrite the value freely. Tests create launchers, change the
 * view model's UseOnlineHelp and call ApplyDialogChoices to persist it, then check the registry or
 * a fresh launcher.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Xunit;

namespace NationalInstruments.Help.Preferences.Tests
{
    public class HelpPreferencesDialogLauncherTests : IDisposable
    {
        private readonly bool _keyExisted;
        private readonly object _savedValue;

        public HelpPreferencesDialogLauncherTests()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.CommonHelpKey))
            {
                _keyExisted = key != null;
                _savedValue = key?.GetValue(Constants.UseOfflineHelpValue);
            }
        }

        public void Dispose()
        {
            // The value is restored first, which recreates the key, and the whole key is then
            // deleted if it was absent before the tests ran.
            StoreOfflineValue(_savedValue);
            if (!_keyExisted)
                Registry.CurrentUser.DeleteSubKeyTree(Constants.CommonHelpKey, false);
        }

        /// <summary>
        /// Null removes the value without failing if it is already absent, and any other value is
        /// written; CreateSubKey opens the key or creates it.
        /// </summary>
        private static void StoreOfflineValue(object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.CommonHelpKey))
            {
                if (value == null)
                    key.DeleteValue(Constants.UseOfflineHelpValue, false);
                else
                    key.SetValue(Constants.UseOfflineHelpValue, value);
            }
        }

        [Fact]
        public void OpensOnTheStoredChoiceWithOkDisabled()
        {
            StoreOfflineValue(null);
            var online = new HelpPreferencesDialogLauncher().ViewModel;
            Assert.True(online.UseOnlineHelp);
            Assert.False(online.OkEnabled);

            StoreOfflineValue(true);
            var offline = new HelpPreferencesDialogLauncher().ViewModel;
            Assert.False(offline.UseOnlineHelp);
            Assert.False(offline.OkEnabled);
        }

        [Fact]
        public void ApplyingOfflineWritesTheValueAndOnlineDeletesItKeepingTheKey()
        {
            StoreOfflineValue(null);
            var launcher = new HelpPreferencesDialogLauncher();
            launcher.ViewModel.UseOnlineHelp = false;
            launcher.ApplyDialogChoices();

            var next = new HelpPreferencesDialogLauncher();
            Assert.False(next.ViewModel.UseOnlineHelp);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.CommonHelpKey))
            {
                // The offline choice must read back as the string produced by true.ToString().
                Assert.Equal(true.ToString(), key.GetValue(Constants.UseOfflineHelpValue));
            }

            next.ViewModel.UseOnlineHelp = true;
            next.ApplyDialogChoices();
            // A second apply, with the value already gone, must not fail, and the key itself must
            // remain.
            next.ApplyDialogChoices();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.CommonHelpKey))
            {
                Assert.NotNull(key);
                Assert.DoesNotContain(Constants.UseOfflineHelpValue, key.GetValueNames());
            }
        }

        [Fact]
        public void ALauncherThatIsNotAppliedChangesNothing()
        {
            StoreOfflineValue(null);
            // The change is made on the view model only, so without ApplyDialogChoices a new
            // launcher still reads online help.
            new HelpPreferencesDialogLauncher().ViewModel.UseOnlineHelp = false;

            Assert.True(new HelpPreferencesDialogLauncher().ViewModel.UseOnlineHelp);
        }

        [Fact]
        public void OkIsEnabledByAChangeOnly()
        {
            var viewModel = new HelpPreferencesDialogLauncher().ViewModel;
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Assigning the current value counts as no change: it raises no event and OK stays
            // disabled.
            viewModel.UseOnlineHelp = viewModel.UseOnlineHelp;
            Assert.False(viewModel.OkEnabled);
            Assert.Empty(changed);

            viewModel.UseOnlineHelp = !viewModel.UseOnlineHelp;
            Assert.True(viewModel.OkEnabled);
            // A real toggle raises UseOnlineHelp first, then OkEnabled.
            Assert.Equal(new[] { nameof(viewModel.UseOnlineHelp), nameof(viewModel.OkEnabled) }, changed);
        }
    }
}
