/*
 * Stand-in for the device's USB driver vcusbdll.dll: no device is behind it.
 * It replays a device from the file named by VCUSB_DEVICE, one transfer a line
 * as hex bytes (spaces allowed; blank lines and lines starting with # skipped),
 * and appends each written buffer as one hex line to the file named by VCUSB_SENT.
 * When VCUSB_WRITES holds a number, the device takes that many writes after
 * VCUSBInit and fails the rest, as one that stops answering.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

static FILE *device;
static int writes;

int VCUSBInit(void)
{
	const char *name = getenv("VCUSB_DEVICE");
	writes = 0;
	if (device)
		fclose(device);
	device = name ? fopen(name, "r") : NULL;
	return device ? 0 : 1;
}

int VCUSBDone(void)
{
	if (device)
		fclose(device);
	device = NULL;
	return 0;
}

int VCUSBRead(unsigned char *pBuffer, int cbBuffer, int *cbRead, int uTimeout)
{
	static char line[65536];
	*cbRead = 0;
	while (device && fgets(line, sizeof line, device))
	{
		char *p = line;
		int n = 0;
		while (isspace((unsigned char)*p))
			p++;
		if (*p == '\0' || *p == '#')
			continue;
		for (; isxdigit((unsigned char)p[0]) && isxdigit((unsigned char)p[1]); p += 2)
		{
			char hex[3] = { p[0], p[1], 0 };
			if (n < cbBuffer)
				pBuffer[n++] = (unsigned char)strtoul(hex, NULL, 16);
			while (p[2] == ' ' || p[2] == '\t')
				p++;
		}
		*cbRead = n;
		return 0;
	}
	return 1;
}

int VCUSBWrite(unsigned char *pBuffer, int cbBuffer, int *cbWritten, int uTimeout)
{
	const char *name = getenv("VCUSB_SENT");
	const char *limit = getenv("VCUSB_WRITES");
	*cbWritten = 0;
	if (limit && *limit && writes++ >= atoi(limit))
		return 1;
	if (name)
	{
		FILE *sent = fopen(name, "a");
		int i;
		if (sent)
		{
			for (i = 0; i < cbBuffer; i++)
				fprintf(sent, i ? " %02X" : "%02X", pBuffer[i]);
			fputc('\n', sent);
			fclose(sent);
		}
	}
	*cbWritten = cbBuffer;
	return 0;
}
