/*
 * Stand-in for the LicenseServer library, a license server that cannot be had here.
 * It always refuses: it grants no license and stores nothing. Only its clock is real.
 */

#include <string.h>
#include <sys/time.h>
#include <time.h>

// This computer's local time, in days since 1899-12-30 (an OLE Automation date).

double GetServerDateTime(void)
{
	struct timeval now;
	struct tm local;

	gettimeofday(&now, NULL);
	localtime_r(&now.tv_sec, &local);
	return 25569.0 + (now.tv_sec + local.tm_gmtoff + now.tv_usec / 1e6) / 86400.0;
}

void GetServerTransaction2(const char *AClientID, char *ABufferTransaction, int bufferLen)
{
	if (bufferLen > 0)
		ABufferTransaction[0] = 0;
}

void AddServerTransaction2(const char *AClientID, const char *ALicenceTransaction)
{
}

// Writes its line into the caller's buffer and returns NULL: the caller frees a returned string.

char *GetInfo2(char *buffer, int bufferLen)
{
	if (bufferLen > 0)
	{
		strncpy(buffer, "This license server stand-in grants no license.", bufferLen - 1);
		buffer[bufferLen - 1] = 0;
	}
	return NULL;
}

void UseLicenseType2(const char *AClientID, int ALicenseType)
{
}
