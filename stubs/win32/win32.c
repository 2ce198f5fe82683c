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
 * gdi32 and user32 drawing: under Mono an HDC from Graphics.GetHdc() is libgdiplus's GpGraphics*
 *   and an HFONT from Font.ToHfont() is its GpFont*, so text measuring and drawing, fills and
 *   lines are handed on to libgdiplus's flat API (loaded with dlopen); fills and lines go as
 *   regions, which it still fills while the HDC is out. GetDeviceCaps answers 72 dots an inch
 *   for a print surface, which counts points, and 96 otherwise. Each HDC keeps the state
 *   that GDI keeps for it: the selected font, pen and brush, text and background colours and
 *   mode, the current position, and the mapping mode with its window and viewport extents, which
 *   scale what is drawn. GetDC(0) gives a screen-sized context at 96 dpi.
 * Caret: there is no system caret here; the caret calls keep its state (size, position, shown,
 *   blink time) and nothing more.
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
#include <math.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;

#define MOVEFILE_REPLACE_EXISTING 1
#define MOVEFILE_DELAY_UNTIL_REBOOT 4

/* ---------- kernel32 ---------- */

void *LoadLibrary(const char *fileName)
{
	return dlopen(fileName, RTLD_NOW);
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
	if (!f)
		return 0;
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
	if (!(flags & MOVEFILE_REPLACE_EXISTING) && newName && access(newName, F_OK) == 0)
		return 0;
	return (newName ? rename(existing, newName) : remove(existing)) == 0;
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

/* ---------- gdi32 / user32 drawing on libgdiplus ---------- */

typedef struct { float X, Y, Width, Height; } RectF;
typedef struct { int32_t X, Y, Width, Height; } RectI;
typedef struct { float X, Y; } PointF;
typedef struct { int32_t Left, Top, Right, Bottom; } RECT;
typedef struct { int32_t x, y; } POINT;
typedef struct { int32_t cx, cy; } SIZE;
typedef uint16_t WCHAR;

#define LOGPIXELSX 88
#define LOGPIXELSY 90
#define MM_TEXT 1
#define MM_ANISOTROPIC 8
#define TRANSPARENT 1
#define DT_CENTER 0x1
#define DT_RIGHT 0x2
#define DT_VCENTER 0x4
#define DT_BOTTOM 0x8
#define DT_CALCRECT 0x400
#define PS_DASH 1
#define PS_DOT 2
#define PS_NULL 5
#define STRING_FORMAT_MEASURE_TRAILING_SPACES 0x800
#define STRING_FORMAT_NO_WRAP 0x1000
#define STRING_FORMAT_NO_CLIP 0x4000
#define DT_NOCLIP 0x100

/* The libgdiplus flat API, looked up once. */
static struct {
	int loaded;
	int (*MeasureString)(void *, const WCHAR *, int, void *, const RectF *, void *, RectF *, int *, int *);
	int (*DrawString)(void *, const WCHAR *, int, void *, const RectF *, void *, void *);
	int (*CreateSolidFill)(uint32_t, void **);
	int (*DeleteBrush)(void *);
	int (*CreateRegionRectI)(const RectI *, void **);
	int (*CreateRegionPath)(void *, void **);
	int (*FillRegion)(void *, void *, void *);
	int (*DeleteRegion)(void *);
	int (*CreatePath)(int, void **);
	int (*AddPathPolygon)(void *, const PointF *, int);
	int (*DeletePath)(void *);
	int (*GetFontHeight)(void *, void *, float *);
	int (*GetFamily)(void *, void **);
	int (*GetFontStyle)(void *, int *);
	int (*GetCellAscent)(void *, int, uint16_t *);
	int (*GetCellDescent)(void *, int, uint16_t *);
	int (*GetEmHeight)(void *, int, uint16_t *);
	int (*GetLineSpacing)(void *, int, uint16_t *);
	int (*DeleteFontFamily)(void *);
	int (*StringFormatGetGenericTypographic)(void **);
	int (*CloneStringFormat)(void *, void **);
	int (*SetStringFormatFlags)(void *, int);
	int (*CreateBitmapFromScan0)(int, int, int, int, void *, void **);
	int (*GetImageGraphicsContext)(void *, void **);
	int (*DeleteGraphics)(void *);
	int (*DisposeImage)(void *);
	int (*ScaleWorldTransform)(void *, float, float, int);
	void *format;
} gp;

static int gdiplus(void)
{
	if (gp.loaded)
		return gp.loaded > 0;
	void *lib = dlopen("libgdiplus.so.0", RTLD_NOW);
	if (!lib)
		lib = dlopen("libgdiplus.so", RTLD_NOW);
	gp.loaded = -1;
	if (!lib)
		return 0;
#define GP(name) if (!(*(void **)&gp.name = dlsym(lib, "Gdip" #name))) return 0
	GP(MeasureString); GP(DrawString); GP(CreateSolidFill); GP(DeleteBrush); GP(CreateRegionRectI);
	GP(CreateRegionPath); GP(FillRegion); GP(DeleteRegion); GP(CreatePath); GP(AddPathPolygon);
	GP(DeletePath); GP(GetFontHeight);
	GP(GetFamily); GP(GetFontStyle); GP(GetCellAscent); GP(GetCellDescent); GP(GetEmHeight);
	GP(GetLineSpacing); GP(DeleteFontFamily); GP(StringFormatGetGenericTypographic);
	GP(CloneStringFormat); GP(SetStringFormatFlags);
	GP(CreateBitmapFromScan0); GP(GetImageGraphicsContext); GP(DeleteGraphics); GP(DisposeImage);
	GP(ScaleWorldTransform);
#undef GP
	void *typographic;
	gp.StringFormatGetGenericTypographic(&typographic);
	gp.CloneStringFormat(typographic, &gp.format);
	gp.SetStringFormatFlags(gp.format, STRING_FORMAT_MEASURE_TRAILING_SPACES | STRING_FORMAT_NO_WRAP);
	gp.loaded = 1;
	return 1;
}

/* GDI objects made here: pens and brushes. Anything else selected into an HDC is a font. */
#define OBJ_MAGIC 0x42524e4f
enum { OBJ_PEN = 1, OBJ_BRUSH = 2 };
typedef struct { uint32_t magic; int kind; uint32_t color; int width; int style; } GdiObject;

static GdiObject *as_object(void *h)
{
	GdiObject *o = (GdiObject *)h;
	return (o && o->magic == OBJ_MAGIC) ? o : NULL;
}

static void *new_object(int kind, uint32_t color, int width, int style)
{
	GdiObject *o = calloc(1, sizeof *o);
	o->magic = OBJ_MAGIC;
	o->kind = kind;
	o->color = color;
	o->width = width;
	o->style = style;
	return o;
}

void *CreateSolidBrush(uint32_t color) { return new_object(OBJ_BRUSH, color, 0, 0); }
void *CreatePen(DWORD style, int width, uint32_t color) { return new_object(OBJ_PEN, color, width, style & 0xff); }

typedef struct { DWORD lbStyle; uint32_t lbColor; intptr_t lbHatch; } LOGBRUSH;
void *ExtCreatePen(DWORD style, DWORD width, const LOGBRUSH *brush, DWORD count, const DWORD *styles)
{
	return new_object(OBJ_PEN, brush->lbColor, (int)width, style & 0xff);
}

/* The state GDI keeps for one device context. */
typedef struct Dc {
	void *hdc;
	void *font, *pen, *brush;
	uint32_t textColor, bkColor;
	int bkMode, mapMode;
	SIZE windowExt, viewportExt;
	POINT pos;
	float scaleX, scaleY; /* the mapping's scale applied to the world transform */
	void *bitmap; /* for GetDC(0) */
	int screen;
	struct Dc *next;
} Dc;

static Dc *dcs;

static Dc *dc_of(void *hdc)
{
	Dc *d;
	for (d = dcs; d; d = d->next)
		if (d->hdc == hdc)
			return d;
	d = calloc(1, sizeof *d);
	d->hdc = hdc;
	d->bkColor = 0xffffff;
	d->bkMode = 2;
	d->mapMode = MM_TEXT;
	d->windowExt.cx = d->windowExt.cy = d->viewportExt.cx = d->viewportExt.cy = 1;
	d->scaleX = d->scaleY = 1;
	d->next = dcs;
	dcs = d;
	return d;
}

static void forget_dc(void *hdc)
{
	for (Dc **p = &dcs; *p; p = &(*p)->next)
		if ((*p)->hdc == hdc) {
			Dc *d = *p;
			*p = d->next;
			free(d);
			return;
		}
}

static uint32_t argb(uint32_t colorref)
{
	return 0xff000000u | ((colorref & 0xff) << 16) | (colorref & 0xff00) | ((colorref >> 16) & 0xff);
}

/*
 * While the HDC is out, libgdiplus refuses to fill rectangles or draw lines on its Graphics
 * (ObjectBusy) but still fills regions, as it still draws strings: every fill and line here is
 * filled as a region. The region is deleted.
 */
static void fill_region(void *hdc, uint32_t colorref, void *region)
{
	void *brush;
	gp.CreateSolidFill(argb(colorref), &brush);
	gp.FillRegion(hdc, brush, region);
	gp.DeleteBrush(brush);
	gp.DeleteRegion(region);
}

static void fill_rect(void *hdc, uint32_t colorref, int x, int y, int width, int height)
{
	RectI r = { x, y, width, height };
	void *region;
	if (gp.CreateRegionRectI(&r, &region) == 0)
		fill_region(hdc, colorref, region);
}

BOOL DeleteObject(void *h)
{
	GdiObject *o = as_object(h);
	if (o) {
		for (Dc *d = dcs; d; d = d->next) {
			if (d->pen == h) d->pen = NULL;
			if (d->brush == h) d->brush = NULL;
		}
		o->magic = 0;
		free(o);
	}
	/* A font is libgdiplus's own object, freed with the managed Font. */
	return 1;
}

void *SelectObject(void *hdc, void *h)
{
	Dc *d = dc_of(hdc);
	GdiObject *o = as_object(h);
	void *old;
	if (o && o->kind == OBJ_PEN) { old = d->pen; d->pen = h; }
	else if (o) { old = d->brush; d->brush = h; }
	else { old = d->font; d->font = h; }
	return old;
}

uint32_t SetTextColor(void *hdc, uint32_t color) { Dc *d = dc_of(hdc); uint32_t old = d->textColor; d->textColor = color; return old; }
uint32_t SetBkColor(void *hdc, uint32_t color) { Dc *d = dc_of(hdc); uint32_t old = d->bkColor; d->bkColor = color; return old; }
int SetBkMode(void *hdc, int mode) { Dc *d = dc_of(hdc); int old = d->bkMode; d->bkMode = mode; return old; }

/* UTF-8, as Mono hands strings over, to at most count UTF-16 units. */
static WCHAR *utf16(const char *s, int count, int *length)
{
	WCHAR *out = malloc(sizeof(WCHAR) * (strlen(s) + 1) * 2);
	int n = 0;
	const unsigned char *p = (const unsigned char *)s;
	while (*p && (count < 0 || n < count)) {
		uint32_t c = *p++;
		int extra = c >= 0xf0 ? 3 : c >= 0xe0 ? 2 : c >= 0xc0 ? 1 : 0;
		if (extra)
			c &= 0x3f >> extra;
		while (extra-- && (*p & 0xc0) == 0x80)
			c = (c << 6) | (*p++ & 0x3f);
		if (c >= 0x10000) {
			c -= 0x10000;
			out[n++] = (WCHAR)(0xd800 + (c >> 10));
			if (count >= 0 && n >= count)
				break;
			out[n++] = (WCHAR)(0xdc00 + (c & 0x3ff));
		} else
			out[n++] = (WCHAR)c;
	}
	out[n] = 0;
	*length = n;
	return out;
}

static float measure(void *hdc, void *font, const WCHAR *text, int length)
{
	RectF layout = { 0, 0, 1e7f, 1e7f }, box = { 0, 0, 0, 0 };
	if (length <= 0)
		return 0;
	gp.MeasureString(hdc, text, length, font, &layout, gp.format, &box, NULL, NULL);
	return box.Width;
}

int GetDeviceCaps(void *hdc, int index);

typedef struct {
	int32_t tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth,
		tmMaxCharWidth, tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
} TEXTMETRIC_INTS;

BOOL GetTextMetrics(void *hdc, TEXTMETRIC_INTS *tm)
{
	Dc *d = dc_of(hdc);
	void *family;
	int style;
	uint16_t ascent, descent, em, spacing;
	float height;
	if (!d->font || !gdiplus() || gp.GetFontHeight(d->font, hdc, &height) != 0)
		return 0;
	gp.GetFamily(d->font, &family);
	gp.GetFontStyle(d->font, &style);
	gp.GetCellAscent(family, style, &ascent);
	gp.GetCellDescent(family, style, &descent);
	gp.GetEmHeight(family, style, &em);
	gp.GetLineSpacing(family, style, &spacing);
	gp.DeleteFontFamily(family);
	if (!spacing)
		spacing = 1;
	tm->tmAscent = (int32_t)(height * ascent / spacing + 0.5f);
	tm->tmDescent = (int32_t)(height * descent / spacing + 0.5f);
	tm->tmHeight = tm->tmAscent + tm->tmDescent;
	tm->tmInternalLeading = tm->tmHeight - (int32_t)(height * em / spacing + 0.5f);
	tm->tmExternalLeading = (int32_t)(height + 0.5f) - tm->tmHeight;
	static const WCHAR x[] = { 'x' }, w[] = { 'W' };
	tm->tmAveCharWidth = (int32_t)(measure(hdc, d->font, x, 1) + 0.5f);
	tm->tmMaxCharWidth = (int32_t)(measure(hdc, d->font, w, 1) + 0.5f);
	tm->tmWeight = (style & 1) ? 700 : 400;
	tm->tmOverhang = 0;
	tm->tmDigitizedAspectX = tm->tmDigitizedAspectY = GetDeviceCaps(hdc, LOGPIXELSX);
	return 1;
}

BOOL GetTextExtentExPoint(void *hdc, const char *str, int count, int maxExtent, int *fit, int *dx, SIZE *size)
{
	Dc *d = dc_of(hdc);
	TEXTMETRIC_INTS tm;
	int length;
	if (!d->font || !gdiplus() || !GetTextMetrics(hdc, &tm))
		return 0;
	WCHAR *text = utf16(str, count, &length);
	int fitted = 0;
	float width = 0;
	for (int i = 1; i <= length; i++) {
		width = measure(hdc, d->font, text, i);
		int extent = (int)(width + 0.5f);
		if (maxExtent >= 0 && extent > maxExtent)
			break;
		if (dx)
			dx[i - 1] = extent;
		fitted = i;
	}
	if (fit)
		*fit = fitted;
	size->cx = (int)(measure(hdc, d->font, text, length) + 0.5f);
	size->cy = tm.tmHeight;
	free(text);
	return 1;
}

int DrawText(void *hdc, const char *str, int count, RECT *rect, DWORD format)
{
	Dc *d = dc_of(hdc);
	TEXTMETRIC_INTS tm;
	int length;
	if (!d->font || !gdiplus() || !GetTextMetrics(hdc, &tm))
		return 0;
	WCHAR *text = utf16(str, count, &length);
	float width = measure(hdc, d->font, text, length);
	if (format & DT_CALCRECT) {
		rect->Right = rect->Left + (int)(width + 0.5f);
		rect->Bottom = rect->Top + tm.tmHeight;
		free(text);
		return tm.tmHeight;
	}
	float x = (float)rect->Left, y = (float)rect->Top;
	if (format & DT_CENTER) x = (rect->Left + rect->Right - width) / 2;
	else if (format & DT_RIGHT) x = rect->Right - width;
	if (format & DT_VCENTER) y = (rect->Top + rect->Bottom - tm.tmHeight) / 2.0f;
	else if (format & DT_BOTTOM) y = (float)(rect->Bottom - tm.tmHeight);
	void *brush;
	if (d->bkMode != TRANSPARENT)
		fill_rect(hdc, d->bkColor, (int)x, (int)y, (int)(width + 0.5f), tm.tmHeight);
	RectF layout = { x, y, width + 1, (float)tm.tmHeight };
	/* libgdiplus draws nothing of a clipped string on a print surface. */
	gp.SetStringFormatFlags(gp.format, STRING_FORMAT_MEASURE_TRAILING_SPACES | STRING_FORMAT_NO_WRAP | (format & DT_NOCLIP ? STRING_FORMAT_NO_CLIP : 0));
	gp.CreateSolidFill(argb(d->textColor), &brush);
	gp.DrawString(hdc, text, length, d->font, &layout, gp.format, brush);
	gp.DeleteBrush(brush);
	free(text);
	return tm.tmHeight;
}

int FillRect(void *hdc, const RECT *rect, void *hbr)
{
	GdiObject *o = as_object(hbr);
	if (!o || !gdiplus())
		return 0;
	fill_rect(hdc, o->color, rect->Left, rect->Top, rect->Right - rect->Left, rect->Bottom - rect->Top);
	return 1;
}

BOOL MoveToEx(void *hdc, int x, int y, POINT *old)
{
	Dc *d = dc_of(hdc);
	if (old)
		*old = d->pos;
	d->pos.x = x;
	d->pos.y = y;
	return 1;
}

BOOL LineTo(void *hdc, int x, int y)
{
	Dc *d = dc_of(hdc);
	GdiObject *o = as_object(d->pen);
	/* With no pen selected GDI draws with its stock black pen. */
	uint32_t color = o ? o->color : 0;
	int style = o ? o->style : 0;
	float dx = (float)(x - d->pos.x), dy = (float)(y - d->pos.y), length = sqrtf(dx * dx + dy * dy);
	if (style != PS_NULL && length > 0 && gdiplus()) {
		/* The pen's width across the line, from pixel centres; dashes 3 widths on and 1 off,
		 * dots 1 on and 1 off. */
		float w = (float)(o && o->width > 0 ? o->width : 1), ux = dx / length, uy = dy / length;
		float nx = -uy * w / 2, ny = ux * w / 2, x0 = d->pos.x + 0.5f, y0 = d->pos.y + 0.5f;
		float on = style == PS_DASH ? 3 * w : style == PS_DOT ? w : length, off = style == PS_DASH || style == PS_DOT ? w : 0;
		for (float a = 0; a < length; a += on + off) {
			float b = a + on < length ? a + on : length;
			PointF quad[4] = {
				{ x0 + ux * a + nx, y0 + uy * a + ny }, { x0 + ux * b + nx, y0 + uy * b + ny },
				{ x0 + ux * b - nx, y0 + uy * b - ny }, { x0 + ux * a - nx, y0 + uy * a - ny } };
			void *path, *region;
			gp.CreatePath(0, &path);
			gp.AddPathPolygon(path, quad, 4);
			if (gp.CreateRegionPath(path, &region) == 0)
				fill_region(hdc, color, region);
			gp.DeletePath(path);
		}
	}
	d->pos.x = x;
	d->pos.y = y;
	return 1;
}

void *GetDC(void *hwnd)
{
	void *bitmap, *graphics;
	/* Every window shares the screen here: a screen-sized context. */
	if (!gdiplus() || gp.CreateBitmapFromScan0(1920, 1080, 0, 0x26200A /* 32bpp ARGB */, NULL, &bitmap) != 0)
		return NULL;
	gp.GetImageGraphicsContext(bitmap, &graphics);
	Dc *d = dc_of(graphics);
	d->bitmap = bitmap;
	d->screen = 1;
	return graphics;
}

int ReleaseDC(void *hwnd, void *hdc)
{
	Dc *d = dc_of(hdc);
	void *bitmap = d->bitmap;
	if (!d->screen) {
		forget_dc(hdc);
		return 0;
	}
	forget_dc(hdc);
	gp.DeleteGraphics(hdc);
	gp.DisposeImage(bitmap);
	return 1;
}

/*
 * Whether the HDC draws on a cairo surface that counts in points, 72 an inch: the PostScript,
 * PDF or SVG surface that printing goes to. libgdiplus's Graphics begins with its backend and
 * its cairo_t; other surfaces (windows, bitmaps, print preview pages) count pixels.
 */
static int draws_in_points(void *hdc)
{
	static void *(*get_target)(void *);
	static int (*surface_type)(void *);
	if (!get_target) {
		void *cairo = dlopen("libcairo.so.2", RTLD_NOW);
		if (!cairo || !(*(void **)&surface_type = dlsym(cairo, "cairo_surface_get_type")))
			return 0;
		*(void **)&get_target = dlsym(cairo, "cairo_get_target");
	}
	int type = get_target ? surface_type(get_target(*(void **)((char *)hdc + sizeof(void *)))) : -1;
	return type == 1 || type == 2 || type == 4;
}

/* The resolution of the surface the HDC draws on; a screen is 96 dots an inch. */
int GetDeviceCaps(void *hdc, int index)
{
	Dc *d = dc_of(hdc);
	if (index != LOGPIXELSX && index != LOGPIXELSY)
		return 0;
	return !d->screen && draws_in_points(hdc) ? 72 : 96;
}

/*
 * Applies the mapping mode: under MM_ANISOTROPIC, logical units scale by viewport / window. The
 * world transform cannot be read or set while the HDC is out, but it can be scaled, so the
 * change from the scale applied before is scaled in.
 */
static void apply_mapping(Dc *d)
{
	float sx = 1, sy = 1;
	if (!gdiplus())
		return;
	if (d->mapMode == MM_ANISOTROPIC && d->windowExt.cx && d->windowExt.cy && d->viewportExt.cx && d->viewportExt.cy) {
		sx = (float)d->viewportExt.cx / d->windowExt.cx;
		sy = (float)d->viewportExt.cy / d->windowExt.cy;
	}
	if (sx != d->scaleX || sy != d->scaleY)
		gp.ScaleWorldTransform(d->hdc, sx / d->scaleX, sy / d->scaleY, 0);
	d->scaleX = sx;
	d->scaleY = sy;
}

int SetMapMode(void *hdc, int mode)
{
	Dc *d = dc_of(hdc);
	int old = d->mapMode;
	/* Entering a mapping mode starts from extents of 1, as the context had no scale. */
	if (old == MM_TEXT && mode != MM_TEXT) {
		d->windowExt.cx = d->windowExt.cy = d->viewportExt.cx = d->viewportExt.cy = 1;
		d->scaleX = d->scaleY = 1;
	}
	d->mapMode = mode;
	apply_mapping(d);
	return old;
}

/* Sets the window or viewport extent; only MM_ANISOTROPIC takes it, as in GDI. */
static BOOL set_extent(Dc *d, SIZE *extent, int x, int y, SIZE *old)
{
	if (old)
		*old = *extent;
	if (d->mapMode == MM_ANISOTROPIC) {
		extent->cx = x;
		extent->cy = y;
		apply_mapping(d);
	}
	return 1;
}

BOOL SetWindowExtEx(void *hdc, int x, int y, SIZE *old)
{
	Dc *d = dc_of(hdc);
	return set_extent(d, &d->windowExt, x, y, old);
}

BOOL SetViewportExtEx(void *hdc, int x, int y, SIZE *old)
{
	Dc *d = dc_of(hdc);
	return set_extent(d, &d->viewportExt, x, y, old);
}

BOOL DPtoLP(void *hdc, POINT *points, int count)
{
	Dc *d = dc_of(hdc);
	if (d->mapMode != MM_ANISOTROPIC || !d->viewportExt.cx || !d->viewportExt.cy)
		return 1;
	for (int i = 0; i < count; i++) {
		points[i].x = (int)((int64_t)points[i].x * d->windowExt.cx / d->viewportExt.cx);
		points[i].y = (int)((int64_t)points[i].y * d->windowExt.cy / d->viewportExt.cy);
	}
	return 1;
}

/* ---------- user32 caret ---------- */

static struct { void *hwnd; int width, height, x, y, shown; DWORD blink; } caret = { NULL, 0, 0, 0, 0, 0, 500 };

BOOL CreateCaret(void *hwnd, void *bitmap, int width, int height)
{
	caret.hwnd = hwnd;
	caret.width = width;
	caret.height = height;
	caret.shown = 0;
	return 1;
}

BOOL DestroyCaret(void) { caret.hwnd = NULL; caret.shown = 0; return 1; }
BOOL SetCaretPos(int x, int y) { caret.x = x; caret.y = y; return caret.hwnd != NULL; }
BOOL ShowCaret(void *hwnd) { if (caret.hwnd != hwnd) return 0; caret.shown = 1; return 1; }
BOOL HideCaret(void *hwnd) { if (caret.hwnd != hwnd) return 0; caret.shown = 0; return 1; }
BOOL SetCaretBlinkTime(DWORD ms) { caret.blink = ms; return 1; }
