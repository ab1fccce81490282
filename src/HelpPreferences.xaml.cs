/*
 * Code-behind for the preferences window; the OK handler sets a true dialog result, which closes a
 * window shown with ShowDialog.
 */
using System.Windows;

namespace NationalInstruments.Help.Preferences
{
    public partial class HelpPreferences : Window
    {
        public HelpPreferences()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
