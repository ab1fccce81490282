/*
 * Tests the usage-logging singleton by pointing the CEIP_LOG environment variable at a fresh
 * temporary file for each test, then reading that file's lines back as the logger's calls, one
 * tab-separated call per line. Because the instance is shared across tests, each test's Dispose
 * stops logging before it clears the variable and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace NationalInstruments.Help.Preferences.Tests
{
    public class CeipLoggerTests : IDisposable
    {
        private readonly string _log = Path.GetTempFileName();
        private readonly CeipLogger _logger = CeipLogger.Instance;

        public CeipLoggerTests()
        {
            Environment.SetEnvironmentVariable("CEIP_LOG", _log);
        }

        public void Dispose()
        {
            _logger.StopLogging();
            Environment.SetEnvironmentVariable("CEIP_LOG", null);
            File.Delete(_log);
        }

        /// <summary>
        /// Each line is one recorded call, and an empty file yields an empty array.
        /// </summary>
        private string[] Calls() => File.ReadAllLines(_log);

        [Fact]
        public void StartLoggingStartsOnceWithTheClientIdAndVersion()
        {
            _logger.StartLogging();
            // The second start must add nothing, so only the start call and the version record
            // appear.
            _logger.StartLogging();

            var calls = Calls();
            Assert.Equal(2, calls.Length);
            Assert.Equal("UDCStart\tNI Help Preferences\t\t\t0", calls[0]);
            Assert.Matches(@"^UDCLogUsageData\tversion\t20\d\d\teL\\bPY]\t0\t0$", calls[1]);
        }

        [Fact]
        public void LogMessageSendsTheChoiceAsJsonWithTheUniqueId()
        {
            var usageData = new Dictionary<string, bool> { ["Value"] = false, ["Toggled?"] = true };

            _logger.LogMessage("HELP_PREF_USEONLINE", usageData, "WLV_W\\TM_bLY]SS]L");

            Assert.Equal(
                new[] { "UDCLogUsageData\tHELP_PREF_USEONLINE\tJSON.V1::{\"Value\":false,\"Toggled?\":true}\tWLV_W\\TM_bLY]SS]L\t0\t0" },
                Calls());
        }

        [Fact]
        public void AValueThatFailsToSerializeLogsNothing()
        {
            // Reading Value throws, so serialization fails and the logger must write no line at
            // all.
            _logger.LogMessage("HELP_PREF_USEONLINE", new Unserializable(), "id");

            Assert.Empty(Calls());
        }

        [Fact]
        public void StopLoggingStopsOnceAndOnlyAfterAStart()
        {
            // A stop before any start records nothing.
            _logger.StopLogging();
            Assert.Empty(Calls());

            _logger.StartLogging();
            _logger.StopLogging();
            // Dispose after an explicit stop must not emit a second UDCStop.
            _logger.Dispose();

            Assert.Equal(1, Calls().Count(call => call == "UDCStop"));
            Assert.Equal("UDCStop", Calls().Last());
        }

        private class Unserializable
        {
            public bool Value => throw new InvalidOperationException();
        }
    }
}
