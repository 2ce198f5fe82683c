/*
 * stubs/win32: stand-in for the Windows DLLs and the licence manager CBLicMgr.dll, for running
 * Brinotro under Mono on Linux. It is not part of the product. Each assembly's .dll.config or
 * .exe.config maps the Windows DLL names here (Mono dllmap), and the build compiles it with gcc
 * into each output folder that needs it.
 *
 * kernel32: LoadLibrary, GetProcAddress and FreeLibrary on dlopen, dlsym and dlclose; a path that
 *   does not exist gives 0, as on Windows. MoveFileEx moves at once, or, with
 *   MOVEFILE_DELAY_UNTIL_REBOOT, records "source<TAB>target" in pending-file-renames.txt beside
 *   this library (there is no reboot here). GetShortPathName gives the path as it is, as on a
 *   volume without short names.
 * user32: ExitWindowsEx records the request ("flags<TAB>reason") in restart-requests.txt beside
 *   this library and never restarts or logs off anything.
 * oleaut32: there is no COM running-object table, so RegisterActiveObject answers as Windows does
 *   when the service is unavailable (MK_E_UNAVAILABLE, cookie 0).
 * CBLicMgr.dll: the vendor's licence manager is outside code. This stand-in lists the licences in
 *   its store and gives a machine identifier (/etc/machine-id), but never verifies a licence:
 *   IsLicenseVerified, VerifyLicense and DisableLicense always refuse with InvalidData.
 *   The store is <CommonApplicationData>/Brinotro/Licensing/<product code>/ (under Mono,
 *   CommonApplicationData is /usr/share), one file <licence id>.lic a licence, of "Key=Value"
 *   lines: ProductName, CompanyName, CustomerName, CustomerEmail, LicenseDate (yyyy-mm-dd),
 *   UpdateSubscription (0 or 1), UpdateExpiration, ProductSubscription, ProductExpiration.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;

static __thread DWORD last_error;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ALREADY_EXISTS 183
#define MOVEFILE_REPLACE_EXISTING 1
#define MOVEFILE_DELAY_UNTIL_REBOOT 4

/* ---------- kernel32 ---------- */

void *LoadLibrary(const char *fileName)
{
	void *h = dlopen(fileName, RTLD_NOW);
	last_error = h ? 0 : ERROR_FILE_NOT_FOUND;
	return h;
}

BOOL FreeLibrary(void *module)
{
	return module && dlclose(module) == 0;
}

void *GetProcAddress(void *module, const char *procName)
{
	return dlsym(module, procName);
}

static DWORD error_mode;

DWORD SetErrorMode(DWORD mode)
{
	DWORD old = error_mode;
	error_mode = mode;
	return old;
}

DWORD GetShortPathName(const char *longPath, char *shortPath, DWORD size)
{
	size_t len = strlen(longPath);
	if (len + 1 > size)
		return (DWORD)(len + 1);
	memcpy(shortPath, longPath, len + 1);
	return (DWORD)len;
}

/* The folder this library was loaded from, with a trailing '/'. */
static void own_folder(char *buf, size_t size)
{
	Dl_info info;
	buf[0] = 0;
	if (dladdr((void *)own_folder, &info) && info.dli_fname) {
		snprintf(buf, size, "%s", info.dli_fname);
		char *slash = strrchr(buf, '/');
		if (slash)
			slash[1] = 0;
		else
			buf[0] = 0;
	}
}

/* Appends a line to a text file beside this library: the requests that only Windows can carry out. */
static BOOL record(const char *fileName, const char *format, ...)
{
	char path[4096];
	own_folder(path, sizeof path - 64);
	strcat(path, fileName);
	FILE *f = fopen(path, "a");
	if (!f) {
		last_error = ERROR_FILE_NOT_FOUND;
		return 0;
	}
	va_list args;
	va_start(args, format);
	vfprintf(f, format, args);
	va_end(args);
	fclose(f);
	return 1;
}

BOOL MoveFileEx(const char *existing, const char *newName, DWORD flags)
{
	if (flags & MOVEFILE_DELAY_UNTIL_REBOOT)
		return record("pending-file-renames.txt", "%s\t%s\n", existing, newName ? newName : "");
	if (!(flags & MOVEFILE_REPLACE_EXISTING) && newName && access(newName, F_OK) == 0) {
		last_error = ERROR_ALREADY_EXISTS;
		return 0;
	}
	if ((newName ? rename(existing, newName) : remove(existing)) != 0) {
		last_error = errno == ENOENT ? ERROR_FILE_NOT_FOUND : (DWORD)errno;
		return 0;
	}
	return 1;
}

long GetLastError(void)
{
	return last_error;
}

/* ---------- user32 ---------- */

BOOL ExitWindowsEx(DWORD flags, DWORD reason)
{
	return record("restart-requests.txt", "%u\t%u\n", flags, reason);
}

/* ---------- oleaut32 ---------- */

#define MK_E_UNAVAILABLE ((int32_t)0x800401E3)

int32_t RegisterActiveObject(void *unknown, void *clsid, DWORD flags, int32_t *cookie)
{
	*cookie = 0;
	return MK_E_UNAVAILABLE;
}

/* ---------- CBLicMgr.dll ---------- */

enum {
	LIC_SUCCESS = 0x20000000,
	LIC_INVALID_DATA = 0x20000001,
	LIC_BUFFER_TOO_SMALL = 0x20000005,
	LIC_NO_ELIGIBLE_PRODUCT = 0x20000006,
	LIC_DATA_STORE = 0x20000007,
	LIC_ARGUMENT = 0x20000008
};

static __thread DWORD lic_error = LIC_SUCCESS;

#pragma pack(push, 1)
typedef struct { int16_t year, month, dayOfWeek, day, hour, minute, second, milliseconds; } SYSTEMTIME;
typedef struct {
	int32_t nSize;
	char productName[128], companyName[128], customerName[128], customerEmail[128];
	SYSTEMTIME licenseDate;
	BOOL isUpdateSubscription;
	SYSTEMTIME updateExpiration;
	BOOL isProductSubscription;
	SYSTEMTIME productExpiration;
	char id[64], productCode[64];
} LicenseData;
#pragma pack(pop)

#define STORE "/usr/share/Brinotro/Licensing/"

DWORD GetLastErrorCode(void)
{
	return lic_error;
}

BOOL GetMachineIdentifier(char *identifier)
{
	/* The callers hand in a 64-character buffer. */
	FILE *f = fopen("/etc/machine-id", "r");
	if (!f || !fgets(identifier, 64, f)) {
		if (f)
			fclose(f);
		lic_error = LIC_DATA_STORE;
		return 0;
	}
	fclose(f);
	identifier[strcspn(identifier, "\r\n")] = 0;
	lic_error = LIC_SUCCESS;
	return 1;
}

/* Every refusal: no code ever verifies or disables a licence here. */
static BOOL refuse(void)
{
	lic_error = LIC_INVALID_DATA;
	return 0;
}

BOOL IsLicenseVerified(const char *productCode, const char *identifier) { return refuse(); }
BOOL VerifyLicense(const char *productCode, const char *identifier, const char *code) { return refuse(); }
BOOL DisableLicense(const char *productCode, const char *identifier, const char *code) { return refuse(); }

static int bad_name(const char *s)
{
	return !s || !*s || strchr(s, '/') || strcmp(s, ".") == 0 || strcmp(s, "..") == 0;
}

/* Gives the licence id that sorts next after lastId (or the first one when lastId is empty). */
BOOL GetNextLicenseId(const char *productCode, const char *lastId, char *licenseId, BOOL currentOnly)
{
	char folder[512], best[256] = "";
	if (bad_name(productCode)) {
		lic_error = LIC_ARGUMENT;
		return 0;
	}
	snprintf(folder, sizeof folder, STORE "%s", productCode);
	DIR *dir = opendir(folder);
	if (!dir) {
		lic_error = LIC_NO_ELIGIBLE_PRODUCT;
		return 0;
	}
	struct dirent *e;
	while ((e = readdir(dir)) != NULL) {
		size_t len = strlen(e->d_name);
		if (len <= 4 || len >= sizeof best || strcmp(e->d_name + len - 4, ".lic") != 0)
			continue;
		char id[256];
		memcpy(id, e->d_name, len - 4);
		id[len - 4] = 0;
		if (lastId && *lastId && strcmp(id, lastId) <= 0)
			continue;
		if (!*best || strcmp(id, best) < 0)
			strcpy(best, id);
	}
	closedir(dir);
	if (!*best) {
		lic_error = LIC_NO_ELIGIBLE_PRODUCT;
		return 0;
	}
	if (strlen(best) >= 64) {
		lic_error = LIC_BUFFER_TOO_SMALL;
		return 0;
	}
	strcpy(licenseId, best);
	lic_error = LIC_SUCCESS;
	return 1;
}

static void read_date(const char *value, SYSTEMTIME *t)
{
	int y = 0, m = 0, d = 0;
	sscanf(value, "%d-%d-%d", &y, &m, &d);
	memset(t, 0, sizeof *t);
	t->year = (int16_t)y;
	t->month = (int16_t)m;
	t->day = (int16_t)d;
}

BOOL GetLicenseInfo(const char *productCode, const char *licenseId, LicenseData *data)
{
	char path[1024], line[512];
	if (bad_name(productCode) || bad_name(licenseId) || strlen(productCode) >= 64 || strlen(licenseId) >= 64) {
		lic_error = LIC_ARGUMENT;
		return 0;
	}
	snprintf(path, sizeof path, STORE "%s/%s.lic", productCode, licenseId);
	FILE *f = fopen(path, "r");
	if (!f) {
		lic_error = LIC_NO_ELIGIBLE_PRODUCT;
		return 0;
	}
	memset(data, 0, sizeof *data);
	data->nSize = sizeof *data;
	strcpy(data->id, licenseId);
	strcpy(data->productCode, productCode);
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		char *value = strchr(line, '=');
		if (!value)
			continue;
		*value++ = 0;
		if (strcmp(line, "ProductName") == 0) snprintf(data->productName, 128, "%s", value);
		else if (strcmp(line, "CompanyName") == 0) snprintf(data->companyName, 128, "%s", value);
		else if (strcmp(line, "CustomerName") == 0) snprintf(data->customerName, 128, "%s", value);
		else if (strcmp(line, "CustomerEmail") == 0) snprintf(data->customerEmail, 128, "%s", value);
		else if (strcmp(line, "LicenseDate") == 0) read_date(value, &data->licenseDate);
		else if (strcmp(line, "UpdateSubscription") == 0) data->isUpdateSubscription = atoi(value) != 0;
		else if (strcmp(line, "UpdateExpiration") == 0) read_date(value, &data->updateExpiration);
		else if (strcmp(line, "ProductSubscription") == 0) data->isProductSubscription = atoi(value) != 0;
		else if (strcmp(line, "ProductExpiration") == 0) read_date(value, &data->productExpiration);
	}
	fclose(f);
	lic_error = LIC_SUCCESS;
	return 1;
}
