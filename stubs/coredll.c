/*
 * Stand-in for the Windows CE device's coredll, built as libcoredll.so so that Mono finds it for
 * DllImport("coredll") and ("coredll.dll"). It is not the device: it keeps the device's storage
 * (special folders, registry, clipboard) in a folder of this machine and takes the rest from
 * settings in the environment, read at each call:
 *   COREDLL_ROOT      the device's storage folder (default: "device" in the current folder)
 *   COREDLL_PLATFORM  the platform name, e.g. PocketPC, SmartPhone, "CEPC Platform" (unset: none)
 *   COREDLL_DEVICEID  the device ID as "PRESET:PLATFORM" in hex (unset: not supported)
 *   COREDLL_BITSPIXEL the display's colour depth (default 16)
 * Strings are UTF-16 (2 bytes a char); failures set errno, which Mono reports as the last error.
 * Only the exports the project calls are here.
 */
#include <ctype.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <wctype.h>

typedef uint16_t wchar16;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_BAD_PATHNAME 161
#define ERROR_MORE_DATA 234
#define IOCTL_HAL_GET_DEVICEID ((257 << 16) | (21 << 2))
#define CF_UNICODETEXT 13

static const char *device_root(void)
{
	const char *root = getenv("COREDLL_ROOT");
	return root != NULL && root[0] != '\0' ? root : "device";
}

/* Creates every folder of path, as mkdir -p does. */
static void make_folders(const char *path)
{
	char buffer[4096];
	snprintf(buffer, sizeof buffer, "%s", path);
	for (char *p = buffer + 1; *p != '\0'; p++) {
		if (*p == '/') {
			*p = '\0';
			mkdir(buffer, 0755);
			*p = '/';
		}
	}
	mkdir(buffer, 0755);
}

static int is_folder(const char *path)
{
	struct stat info;
	return stat(path, &info) == 0 && S_ISDIR(info.st_mode);
}

/* UTF-16 (up to its NUL or count units) to UTF-8; lower-cases each char when lower is set. */
static void to_utf8(const wchar16 *text, size_t count, int lower, char *out, size_t size)
{
	size_t n = 0;
	for (size_t i = 0; text != NULL && i < count && text[i] != 0 && n + 5 < size; i++) {
		uint32_t c = text[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < count && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000) {
			c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
		} else if (lower) {
			c = (uint32_t)towlower((wint_t)c);
		}
		if (c < 0x80) {
			out[n++] = (char)c;
		} else if (c < 0x800) {
			out[n++] = (char)(0xC0 | (c >> 6));
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			out[n++] = (char)(0xE0 | (c >> 12));
			out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			out[n++] = (char)(0xF0 | (c >> 18));
			out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
			out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	out[n] = '\0';
}

/* UTF-8 to UTF-16 with a NUL, at most count units in all; returns the units written before it. */
static size_t to_utf16(const char *text, wchar16 *out, size_t count)
{
	size_t n = 0;
	const unsigned char *s = (const unsigned char *)text;
	while (*s != '\0' && n + 1 < count) {
		uint32_t c = *s++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
		for (; more > 0 && (*s & 0xC0) == 0x80; more--) {
			c = (c << 6) | (*s++ & 0x3F);
		}
		if (c >= 0x10000) {
			if (n + 2 >= count) {
				break;
			}
			out[n++] = (wchar16)(0xD800 + ((c - 0x10000) >> 10));
			c = 0xDC00 + ((c - 0x10000) & 0x3FF);
		}
		out[n++] = (wchar16)c;
	}
	out[n] = 0;
	return n;
}

static size_t utf16_length(const wchar16 *text)
{
	size_t n = 0;
	while (text[n] != 0) {
		n++;
	}
	return n;
}

/* ---- system ---- */

int SystemParametersInfo(int action, int size, wchar16 *buffer, int mode)
{
	const char *platform = getenv("COREDLL_PLATFORM");
	(void)mode;
	if (action != 257 || platform == NULL || buffer == NULL || size < 2) {
		return 0;
	}
	to_utf16(platform, buffer, (size_t)size / 2);
	return 1;
}

int GetSystemMetrics(int index)
{
	return index == 2 ? 13 : 0; /* SM_CXVSCROLL */
}

void *LocalAlloc(unsigned flags, unsigned bytes)
{
	(void)flags;
	return calloc(1, bytes > 0 ? bytes : 1);
}

static void clipboard_lost(void *memory);

void *LocalFree(void *memory)
{
	clipboard_lost(memory);
	free(memory);
	return NULL;
}

void *GetDC(void *window)
{
	(void)window;
	return (void *)1;
}

int ReleaseDC(void *window, void *context)
{
	(void)window;
	return context != NULL;
}

int GetDeviceCaps(void *context, int index)
{
	const char *depth = getenv("COREDLL_BITSPIXEL");
	(void)context;
	if (index != 12) { /* BITSPIXEL */
		return 0;
	}
	return depth != NULL && depth[0] != '\0' ? atoi(depth) : 16;
}

int SHGetSpecialFolderPath(void *owner, wchar16 *buffer, int folder, int create)
{
	const char *name;
	char path[4096];
	(void)owner;
	(void)create;
	switch (folder) {
	case 0x00: name = "Windows/Desktop"; break;
	case 0x02: name = "Windows/Start Menu/Programs"; break;
	case 0x05: name = "My Documents"; break;
	case 0x06: name = "Windows/Favorites"; break;
	case 0x07: name = "Windows/StartUp"; break;
	case 0x0B: name = "Windows/Start Menu"; break;
	case 0x14: name = "Windows/Fonts"; break;
	case 0x24: name = "Windows"; break;
	case 0x26: name = "Program Files"; break;
	default: return 0;
	}
	snprintf(path, sizeof path, "%s/%s", device_root(), name);
	make_folders(path); /* the device has its folders */
	if (!is_folder(path)) {
		return 0;
	}
	to_utf16(path, buffer, 260);
	return 1;
}

/* ---- device ID ---- */

/* Parses hex digits into bytes; returns the byte count, or -1 when the text is not whole bytes. */
static int parse_hex(const char *text, size_t length, unsigned char *out)
{
	if (length == 0 || length % 2 != 0) {
		return -1;
	}
	for (size_t i = 0; i < length; i += 2) {
		char pair[3] = { text[i], text[i + 1], '\0' };
		if (!isxdigit((unsigned char)pair[0]) || !isxdigit((unsigned char)pair[1])) {
			return -1;
		}
		out[i / 2] = (unsigned char)strtol(pair, NULL, 16);
	}
	return (int)(length / 2);
}

int KernelIoControl(int code, void *in, int inSize, unsigned char *out, int outSize, int *bytesReturned)
{
	const char *id = getenv("COREDLL_DEVICEID");
	const char *colon = id != NULL ? strchr(id, ':') : NULL;
	unsigned char preset[256], platform[256];
	int presetSize, platformSize, needed;
	(void)in;
	(void)inSize;
	if (code != IOCTL_HAL_GET_DEVICEID || colon == NULL || (size_t)(colon - id) > 2 * sizeof preset
		|| strlen(colon + 1) > 2 * sizeof platform) {
		errno = ERROR_NOT_SUPPORTED;
		return 0;
	}
	presetSize = parse_hex(id, (size_t)(colon - id), preset);
	platformSize = parse_hex(colon + 1, strlen(colon + 1), platform);
	if (presetSize < 0 || platformSize < 0) {
		errno = ERROR_NOT_SUPPORTED;
		return 0;
	}
	needed = 20 + presetSize + platformSize;
	if (out == NULL || outSize < needed) {
		if (out != NULL && outSize >= 4) {
			memcpy(out, &needed, 4);
		}
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	/* DEVICE_ID: size, preset offset and length, platform offset and length, then the bytes */
	int header[5] = { needed, 20, presetSize, 20 + presetSize, platformSize };
	memcpy(out, header, sizeof header);
	memcpy(out + 20, preset, (size_t)presetSize);
	memcpy(out + 20 + presetSize, platform, (size_t)platformSize);
	if (bytesReturned != NULL) {
		*bytesReturned = needed;
	}
	return 1;
}

/* ---- registry: a folder per key under <root>/registry, a file per value ---- */

static char **key_paths;
static int key_count;

static const char *hive_name(uint32_t key)
{
	switch (key) {
	case 0x80000000u: return "hkey_classes_root";
	case 0x80000001u: return "hkey_current_user";
	case 0x80000002u: return "hkey_local_machine";
	default: return NULL;
	}
}

/* The folder of a key that open_handle gave out and is still open, or NULL. */
static const char *open_key_path(uint32_t key)
{
	return key >= 1 && key <= (uint32_t)key_count ? key_paths[key - 1] : NULL;
}

/* The folder of an open key or a root; 0 for an unknown handle. */
static int key_folder(uint32_t key, char *out, size_t size)
{
	const char *hive = hive_name(key);
	const char *path;
	if (hive != NULL) {
		snprintf(out, size, "%s/registry/%s", device_root(), hive);
		return 1;
	}
	path = open_key_path(key);
	if (path == NULL) {
		return 0;
	}
	snprintf(out, size, "%s", path);
	return 1;
}

/* Appends each non-empty part of a subkey name, lower-cased, with '/', '%' and '.' written as %XX;
 * 0 for a name that starts with a backslash, which the device refuses. */
static int append_subkey(char *path, size_t size, const wchar16 *subkey)
{
	char name[4096];
	to_utf8(subkey, (size_t)-1, 1, name, sizeof name);
	if (name[0] == '\\') {
		return 0;
	}
	for (char *part = strtok(name, "\\"); part != NULL; part = strtok(NULL, "\\")) {
		size_t n = strlen(path);
		if (n + 2 >= size) {
			return 1;
		}
		path[n++] = '/';
		for (const char *c = part; *c != '\0' && n + 4 < size; c++) {
			if (*c == '/' || *c == '%' || *c == '.') {
				n += (size_t)sprintf(path + n, "%%%02X", *c);
			} else {
				path[n++] = *c;
			}
		}
		path[n] = '\0';
	}
	return 1;
}

/* The folder of a subkey of an open key or a root, in path: 0, or the error that refuses it. */
static int subkey_folder(uint32_t key, const wchar16 *subkey, char *path, size_t size)
{
	if (!key_folder(key, path, size)) {
		return ERROR_INVALID_HANDLE;
	}
	return append_subkey(path, size, subkey) ? 0 : ERROR_BAD_PATHNAME;
}

static int open_handle(const char *path)
{
	int slot = 0;
	while (slot < key_count && key_paths[slot] != NULL) {
		slot++;
	}
	if (slot == key_count) {
		key_paths = realloc(key_paths, sizeof(char *) * (size_t)(++key_count));
	}
	key_paths[slot] = strdup(path);
	return slot + 1;
}

int RegOpenKeyExW(uint32_t key, const wchar16 *subkey, int options, int access, int *result)
{
	char path[4096];
	int error = subkey_folder(key, subkey, path, sizeof path);
	(void)options;
	(void)access;
	if (error != 0) {
		return error;
	}
	if (!is_folder(path)) {
		return ERROR_FILE_NOT_FOUND;
	}
	*result = open_handle(path);
	return 0;
}

int RegCreateKeyExW(uint32_t key, const wchar16 *subkey, int reserved, const wchar16 *className, int options,
	int access, void *security, int *result, int *disposition)
{
	char path[4096];
	int error = subkey_folder(key, subkey, path, sizeof path);
	(void)reserved;
	(void)className;
	(void)options;
	(void)access;
	(void)security;
	if (error != 0) {
		return error;
	}
	if (disposition != NULL) {
		*disposition = is_folder(path) ? 2 : 1; /* REG_OPENED_EXISTING_KEY : REG_CREATED_NEW_KEY */
	}
	make_folders(path);
	*result = open_handle(path);
	return 0;
}

int RegCloseKey(uint32_t key)
{
	if (hive_name(key) != NULL) {
		return 0;
	}
	if (open_key_path(key) == NULL) {
		return ERROR_INVALID_HANDLE;
	}
	free(key_paths[key - 1]);
	key_paths[key - 1] = NULL;
	return 0;
}

/* A value's file: "=" and the lower-cased name in hex, so any name (the default "" too) fits. */
static int value_file(uint32_t key, const wchar16 *name, char *out, size_t size)
{
	char text[1024];
	size_t n;
	if (!key_folder(key, out, size)) {
		return 0;
	}
	to_utf8(name, (size_t)-1, 1, text, sizeof text);
	n = strlen(out);
	n += (size_t)snprintf(out + n, size - n, "/=");
	for (const char *c = text; *c != '\0' && n + 3 < size; c++) {
		n += (size_t)sprintf(out + n, "%02x", (unsigned char)*c);
	}
	return 1;
}

int RegQueryValueExW(uint32_t key, const wchar16 *name, int reserved, int *type, unsigned char *data, int *size)
{
	char path[4096];
	FILE *file;
	int32_t storedType = 0;
	long length;
	(void)reserved;
	if (!value_file(key, name, path, sizeof path)) {
		return ERROR_INVALID_HANDLE;
	}
	file = fopen(path, "rb");
	if (file == NULL) {
		return ERROR_FILE_NOT_FOUND;
	}
	fseek(file, 0, SEEK_END);
	length = ftell(file) - 4;
	fseek(file, 0, SEEK_SET);
	if (fread(&storedType, 4, 1, file) != 1 || length < 0) {
		length = 0;
	}
	if (type != NULL) {
		*type = storedType;
	}
	if (data != NULL && (size == NULL || *size < length)) {
		fclose(file);
		if (size != NULL) {
			*size = (int)length;
		}
		return ERROR_MORE_DATA;
	}
	if (data != NULL) {
		length = (long)fread(data, 1, (size_t)length, file);
	}
	if (size != NULL) {
		*size = (int)length;
	}
	fclose(file);
	return 0;
}

int RegSetValueExW(uint32_t key, const wchar16 *name, int reserved, int type, const unsigned char *data, int size)
{
	char path[4096];
	FILE *file;
	int32_t storedType = type;
	(void)reserved;
	if (!value_file(key, name, path, sizeof path)) {
		return ERROR_INVALID_HANDLE;
	}
	file = fopen(path, "wb");
	if (file == NULL) {
		return ERROR_FILE_NOT_FOUND;
	}
	fwrite(&storedType, 4, 1, file);
	if (data != NULL && size > 0) {
		fwrite(data, 1, (size_t)size, file);
	}
	fclose(file);
	return 0;
}

/* ---- clipboard: Unicode text kept as UTF-8 in <root>/clipboard.txt ----
 * As on the device, the clipboard owns the handle that SetClipboardData takes and the one that
 * GetClipboardData hands out, until it is emptied or set again; a program that frees that handle
 * with LocalFree frees the clipboard's content, which is then gone. */

static int clipboard_open;
static void *clipboard_data;

static void clipboard_file(char *out, size_t size)
{
	make_folders(device_root());
	snprintf(out, size, "%s/clipboard.txt", device_root());
}

int OpenClipboard(void *owner)
{
	(void)owner;
	clipboard_open = 1;
	return 1;
}

int CloseClipboard(void)
{
	int wasOpen = clipboard_open;
	clipboard_open = 0;
	return wasOpen;
}

int EmptyClipboard(void)
{
	char path[4096];
	if (!clipboard_open) {
		return 0;
	}
	free(clipboard_data);
	clipboard_data = NULL;
	clipboard_file(path, sizeof path);
	remove(path);
	return 1;
}

/* Called by LocalFree: when memory is the clipboard's own handle, its content is gone. */
static void clipboard_lost(void *memory)
{
	char path[4096];
	if (memory != NULL && memory == clipboard_data) {
		clipboard_data = NULL;
		clipboard_file(path, sizeof path);
		remove(path);
	}
}

int IsClipboardFormatAvailable(int format)
{
	char path[4096];
	struct stat info;
	clipboard_file(path, sizeof path);
	return format == CF_UNICODETEXT && stat(path, &info) == 0;
}

void *SetClipboardData(int format, void *data)
{
	char path[4096];
	FILE *file;
	char *text;
	size_t length;
	if (!clipboard_open || format != CF_UNICODETEXT || data == NULL) {
		return NULL;
	}
	length = utf16_length(data);
	text = malloc(length * 3 + 6);
	to_utf8(data, length, 0, text, length * 3 + 6);
	clipboard_file(path, sizeof path);
	file = fopen(path, "wb");
	if (file != NULL) {
		fputs(text, file);
		fclose(file);
	}
	free(text);
	if (file == NULL) {
		return NULL;
	}
	if (data != clipboard_data) {
		free(clipboard_data);
		clipboard_data = data;
	}
	return data;
}

void *GetClipboardData(int format)
{
	char path[4096];
	FILE *file;
	char *text;
	wchar16 *copy;
	long length;
	if (!clipboard_open || format != CF_UNICODETEXT) {
		return NULL;
	}
	clipboard_file(path, sizeof path);
	file = fopen(path, "rb");
	if (file == NULL) {
		return NULL;
	}
	fseek(file, 0, SEEK_END);
	length = ftell(file);
	fseek(file, 0, SEEK_SET);
	text = calloc(1, (size_t)length + 1);
	length = (long)fread(text, 1, (size_t)length, file);
	fclose(file);
	copy = LocalAlloc(0x40, (unsigned)(length + 1) * 2);
	to_utf16(text, copy, (size_t)length + 1);
	free(text);
	free(clipboard_data);
	clipboard_data = copy;
	return copy;
}
