/* Stand-in for NI's CEIP usage-data library (niceiplib): the three functions that
   NativeMethods calls. Each call appends one tab-separated line to the file named by
   the environment variable CEIP_LOG, else to ceip.log in the working folder. */
#include <stdio.h>
#include <stdlib.h>

static FILE *open_log(void)
{
    const char *path = getenv("CEIP_LOG");
    return fopen(path && *path ? path : "ceip.log", "a");
}

void UDCStart(const char *clientID, const char *locationID, const char *configuration, int uploadProcess)
{
    FILE *log = open_log();
    if (!log)
        return;
    fprintf(log, "UDCStart\t%s\t%s\t%s\t%d\n", clientID, locationID, configuration, uploadProcess);
    fclose(log);
}

void UDCStop(void)
{
    FILE *log = open_log();
    if (!log)
        return;
    fputs("UDCStop\n", log);
    fclose(log);
}

void UDCLogUsageData(const char *name, const char *value, const char *uniqueIdentifier, int logFrequency, int logSize)
{
    FILE *log = open_log();
    if (!log)
        return;
    fprintf(log, "UDCLogUsageData\t%s\t%s\t%s\t%d\t%d\n", name, value, uniqueIdentifier, logFrequency, logSize);
    fclose(log);
}
