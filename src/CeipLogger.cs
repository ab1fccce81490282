using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;

namespace NationalInstruments.Help.Preferences
{
    /// <summary>
    /// Process-wide singleton over the native usage-data client. Every native call goes through
    /// SafeCeipNativeCall, so a failing or absent client never throws to callers.
    /// </summary>
    public class CeipLogger : IDisposable
    {
        /// <summary>
        /// 0 means stopped and 1 means started. It changes only through Interlocked.Exchange, so
        /// concurrent start or stop calls each run their native work once.
        /// </summary>
        private int _isStarted;
        private static readonly Lazy<CeipLogger> _lazy = new Lazy<CeipLogger>(() => new CeipLogger());
        private const string CeipClientID = "NI Help Preferences";

        /// <summary>
        /// Reference loops are skipped instead of throwing, and null members are left out of the
        /// payload.
        /// </summary>
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings()
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MaxDepth = 4,
            NullValueHandling = NullValueHandling.Ignore
        };

        public static CeipLogger Instance => _lazy.Value;

        private CeipLogger()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Get rid of managed resources
                AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;
                StopLogging();
            }
        }

        public void StartLogging()
        {
            // Only the caller that flips 0 to 1 starts the client. Later calls do nothing until
            // StopLogging resets the flag.
            if (Interlocked.Exchange(ref _isStarted, 1) == 0)
            {
                SafeCeipNativeCall(() =>
                {
                    NativeMethods.UDCStart(CeipClientID, "", "", 0);
                });
                // The major file version is zero-padded after "20". For example, 7 gives "2007",
                // and 123 gives "20123".
                var version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMajorPart;
                string productVersion = string.Format("20{0:D2}", version);
                SafeCeipNativeCall(() =>
                {
                    NativeMethods.UDCLogUsageData("version", productVersion, "eL\\bPY]", NativeMethods.LogMessageFrequency.OncePerSession, NativeMethods.LogMessageSize.Small);
                });
                // Registered on each successful flag flip, so UDCStop still runs if the process
                // exits without Dispose.
                AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
            }
        }

        public void StopLogging()
        {
            // Stops only if started. A call before StartLogging, or a second call, does nothing.
            if (Interlocked.Exchange(ref _isStarted, 0) == 1)
            {
                SafeCeipNativeCall(NativeMethods.UDCStop);
            }
        }

        public void LogMessage(string key, object value, string uniqueIdentifier)
        {
            // If serialization fails nothing is logged, and the error text in serializedValue is
            // discarded.
            if (TrySerializeUsageDataEventValue(value, out string serializedValue, true))
            {
                SafeCeipNativeCall(() =>
                {
                    NativeMethods.UDCLogUsageData(key, serializedValue, uniqueIdentifier, NativeMethods.LogMessageFrequency.OncePerSession, NativeMethods.LogMessageSize.Small);
                });
            }
        }

        /// <summary>
        /// Attempts to make a native call to CEIP.  This is wrapped in a try catch block to ensure that
        /// CEIP calls do not crash the app.
        /// </summary>
        /// <param name="nativeAction">Native CEIP Action to perform.</param>
        /// <returns>True if the CEIP native call succeeds, false if it failed throwing an exception.</returns>
        private bool SafeCeipNativeCall(Action nativeAction)
        {
            try
            {
                nativeAction();
                return true;
            }
            catch (Exception)
            {
                // Eat exceptions here since CEIP is a secondary object that should not interrupt normal operation.
                return false;
            }
        }

        /// <summary>
        /// Harmless after Dispose or an earlier stop, because the flag turns a second stop into a
        /// no-op.
        /// </summary>
        private void OnProcessExit(object sender, EventArgs eventArgs)
        {
            StopLogging();
        }

        /// <summary>
        /// Attempts to serialize a usage data event value.  If serialization fails, a string is returned
        /// error information and false is returned along with a string containing error details.
        /// </summary>
        /// <param name="usageData">The usage data object to serialize.</param>
        /// <param name="serializedValue">The string value that the object is serialized to or on failure a helpful error message.</param>
        /// <param name="includePrefix"><code>true</code> to include the JSON.V1:: prefix in the serialized Value for standardized content parsing, else <code>false</code>.  Defaults to false.</param>
        /// <returns><code>true</code> if serialization is successful, else <code>false</code>.</returns>
        private bool TrySerializeUsageDataEventValue(object usageData, out string serializedValue, bool includePrefix = false)
        {
            try
            {
                // For example, {"Value":true} is sent as "JSON.V1::{\"Value\":true}".
                var prefix = includePrefix ? "JSON.V1::" : string.Empty;
                serializedValue = prefix + JsonConvert.SerializeObject(usageData, _settings);
                return true;
            }
            catch (JsonException jEx)
            {
                serializedValue = "JSON.Error::" + jEx.Message;
                return false;
            }
        }
    }
}
