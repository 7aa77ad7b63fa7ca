/*
 * Stand-in for the Datarules library, which cannot be had here.
 * The administration database is the text file m_config (the table's name) in the
 * working directory, one row a line, name=value: EngineServerHost, LicenseServerHost
 * and SchedServerPort.
 */

#include <stdio.h>
#include <string.h>

static const char *adminDB = "m_config";

// Copies src into the caller's buffer of len bytes, terminating zero included.

static void Copy(char *dst, int len, const char *src)
{
	if (len <= 0)
		return;
	strncpy(dst, src, len - 1);
	dst[len - 1] = 0;
}

static FILE *OpenAdminDB(const char *mode, char *message, int len)
{
	FILE *f = fopen(adminDB, mode);
	Copy(message, len, f != NULL ? "" : *mode == 'r'
		? "The administration database (file m_config) cannot be opened."
		: "The administration database (file m_config) cannot be written.");
	return f;
}

// Copies the value of the row 'name' (empty if absent) into the caller's buffer.

static void GetRow(const char *name, char *value, int len)
{
	char line[1024];
	size_t n = strlen(name);
	FILE *f = fopen(adminDB, "r");

	Copy(value, len, "");
	if (f == NULL)
		return;
	while (fgets(line, sizeof line, f) != NULL)
	{
		line[strcspn(line, "\r\n")] = 0;
		if (strncmp(line, name, n) == 0 && line[n] == '=')
			Copy(value, len, line + n + 1);
	}
	fclose(f);
}

void ApplyAdminDBOneShot(char *prmReturnMessage, int prmBufLen)
{
	FILE *f = OpenAdminDB("r", prmReturnMessage, prmBufLen);
	if (f != NULL)
		fclose(f);
}

void GetAdminDBConfigParams(char *prmEngineServerHost, int prmEngineServerHostBufferLen,
	char *prmLicenseServerHost, int prmLicenseServerHostBufferLen,
	char *prmSchedServerPort, int prmSchedServerPortBufferLen)
{
	GetRow("EngineServerHost", prmEngineServerHost, prmEngineServerHostBufferLen);
	GetRow("LicenseServerHost", prmLicenseServerHost, prmLicenseServerHostBufferLen);
	GetRow("SchedServerPort", prmSchedServerPort, prmSchedServerPortBufferLen);
}

// Writes the license server's host and port, keeping the other rows.

void SetSocketLicenseServerConnectionParams(const char *prmHost, const char *prmPort,
	char *errorMsgBuffer, int errorMsgBufferLen)
{
	char rows[64 * 1024] = "", line[1024];
	FILE *f = OpenAdminDB("r", errorMsgBuffer, errorMsgBufferLen);

	if (f == NULL)
		return;
	while (fgets(line, sizeof line, f) != NULL)
	{
		line[strcspn(line, "\r\n")] = 0;
		if (strncmp(line, "LicenseServerHost=", 18) != 0 && strncmp(line, "SchedServerPort=", 16) != 0
			&& strlen(rows) + strlen(line) + 1 < sizeof rows)
			strcat(strcat(rows, line), "\n");
	}
	fclose(f);

	f = OpenAdminDB("w", errorMsgBuffer, errorMsgBufferLen);
	if (f == NULL)
		return;
	fprintf(f, "%sLicenseServerHost=%s\nSchedServerPort=%s\n", rows, prmHost, prmPort);
	fclose(f);
}
