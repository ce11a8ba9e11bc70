/* Stand-in for the three kernel32.dll functions that frmMain calls, for Mono on Linux, whose
 * own kernel32 has none of them. Strings are UTF-16, as on Windows. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static uint16_t *command_line;

/* Appends one UTF-8 argument, decoded to UTF-16, in double quotes. */
static size_t append_quoted(uint16_t *out, size_t n, const unsigned char *s)
{
	out[n++] = '"';
	while (*s) {
		uint32_t c = *s;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more)
			c &= 0x3F >> more;
		s++;
		for (; more > 0 && (*s & 0xC0) == 0x80; more--, s++)
			c = (c << 6) | (*s & 0x3F);
		if (c >= 0x10000) {
			c -= 0x10000;
			out[n++] = (uint16_t)(0xD800 | (c >> 10));
			out[n++] = (uint16_t)(0xDC00 | (c & 0x3FF));
		} else {
			out[n++] = (uint16_t)c;
		}
	}
	out[n++] = '"';
	return n;
}

/* The command line as Windows hands it to a program whose caller quoted every field: the
 * program's path and each argument after it, leaving out the runtime and its options. */
uint16_t *GetCommandLineW(void)
{
	if (command_line)
		return command_line;
	char buf[65536];
	size_t len = 0, got;
	FILE *f = fopen("/proc/self/cmdline", "rb");
	if (f) {
		while (len < sizeof buf - 1 && (got = fread(buf + len, 1, sizeof buf - 1 - len, f)) > 0)
			len += got;
		fclose(f);
	}
	buf[len] = '\0';
	size_t start = 0;
	for (size_t i = 0; i < len; i += strlen(buf + i) + 1) {
		size_t l = strlen(buf + i);
		if (l >= 4 && strcasecmp(buf + i + l - 4, ".exe") == 0) {
			start = i;
			break;
		}
	}
	command_line = calloc(len * 3 + 1, sizeof(uint16_t));
	size_t n = 0;
	for (size_t i = start; i < len; i += strlen(buf + i) + 1) {
		if (n > 0)
			command_line[n++] = ' ';
		n = append_quoted(command_line, n, (const unsigned char *)buf + i);
	}
	command_line[n] = 0;
	return command_line;
}

int lstrlenW(const uint16_t *s)
{
	int n = 0;
	if (s)
		while (s[n])
			n++;
	return n;
}

uint16_t *lstrcpyW(uint16_t *dst, const uint16_t *src)
{
	int i = 0;
	do
		dst[i] = src[i];
	while (src[i++]);
	return dst;
}
