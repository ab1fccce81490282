/*
 * Runs the help preferences dialog once on a single-threaded apartment thread, then exits.
 */
using System;

namespace NationalInstruments.Help.Preferences
{
    static class Program
    {
        /// <summary>
        /// Entry Point
        /// </summary>
        [STAThread]
        static void Main()
        {
            var launcher = new HelpPreferencesDialogLauncher();
            launcher.Launch();
        }
    }
}
