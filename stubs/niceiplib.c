/* Stand-in for NI's CEIP usage-data library (niceiplib): the three functions that
   NativeMethods calls. Each call appends one tab-separated line to the file named by
   the environment variable CEIP_LOG, else to ceip.log in the working folder. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void record(const char *format, ...)
{
    const char *path = getenv("CEIP_LOG");
    FILE *log = fopen(path && *path ? path : "ceip.log", "a");
    va_list args;
    if (!log)
        return;
    va_start(args, format);
    vfprintf(log, format, args);
    va_end(args);
    fclose(log);
}

void UDCStart(const char *clientID, const char *locationID, const char *configuration, int uploadProcess)
{
    record("UDCStart\t%s\t%s\t%s\t%d\n", clientID, locationID, configuration, uploadProcess);
}

void UDCStop(void)
{
    record("UDCStop\n");
}

void UDCLogUsageData(const char *name, const char *value, const char *uniqueIdentifier, int logFrequency, int logSize)
{
    record("UDCLogUsageData\t%s\t%s\t%s\t%d\t%d\n", name, value, uniqueIdentifier, logFrequency, logSize);
}
