/*
 * Declares P/Invoke entry points into a native usage-data library to start a session, stop it and
 * log a named value. Strings are marshaled as ANSI pointers with best-fit mapping off, so
 * characters without an ANSI equivalent are not turned into look-alike characters. All calls use
 * the cdecl convention, and the enums cross the boundary as their int values.
 */
using System.Runtime.InteropServices;

namespace NationalInstruments.Help.Preferences
{
    /// <summary>
    /// Wrapper for NativeMethods extern calls.  This class only exposes static methods that
    /// call into CEIP.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Loaded by the runtime when a method is first called; if it can't be found the call
        /// throws, and CeipLogger catches that.
        /// </summary>
        internal const string _libraryName = "niceiplib.dll";
        /// <summary>
        /// These are the available frequency masks for the log entries
        /// </summary>
        internal enum LogMessageFrequency : int
        {
            /// <summary>
            /// OncePerSession is zero, the frequency that every shown caller passes.
            /// </summary>
            OncePerSession = 0,
            LowFrequency = 0x1,
            MediumFrequency = 0x2,
            HighFrequency = 0x3,
            KeyboardMouseEvents = 0x4,
        }

        internal enum LogMessageSize : int
        {
            /// <summary>
            /// Small is zero and is the size that every shown caller passes.
            /// </summary>
            Small = 0,
            Medium = 0x1,
            Large = 0x2
        };

        [DllImport(_libraryName, EntryPoint = "UDCStart", CharSet = CharSet.Ansi, BestFitMapping = false, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UDCStart(
            [MarshalAs(UnmanagedType.LPStr)] string clientID,
            [MarshalAs(UnmanagedType.LPStr)] string locationID,
            [MarshalAs(UnmanagedType.LPStr)] string configuration,
            int uploadProcess);

        [DllImport(_libraryName, EntryPoint = "UDCStop", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UDCStop();

        [DllImport(_libraryName, EntryPoint = "UDCLogUsageData", BestFitMapping=false, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UDCLogUsageData(
            [MarshalAs(UnmanagedType.LPStr)] string name,
            [MarshalAs(UnmanagedType.LPStr)] string value,
            [MarshalAs(UnmanagedType.LPStr)] string uniqueIdentifier,
            LogMessageFrequency logFrequency,
            LogMessageSize logSize);
    }
}
