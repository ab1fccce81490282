/*
 * Registry key path and value name whose presence selects offline help.
 */
namespace NationalInstruments.Help.Preferences
{
    public static class Constants
    {
        public const string CommonHelpKey = @"SOFTWARE\National Instruments\Common\Help";
        public const string UseOfflineHelpValue = "UseOfflineHelp";
    }
}
