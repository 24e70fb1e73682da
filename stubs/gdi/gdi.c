/*
 * Stand-in for the parts of Windows GDI (gdi32), user32 and kernel32 that LinearCutter calls through P/Invoke
 * when it draws the layout pictures (NativeGdi.cs, NativeGdiTypes.cs, TextMeasure.cs,
 * FontFactory in LinearCutter_inner.cs, NativeMemory in CalcEngine.cs). Mono finds none
 * of them on Linux; LinearCutter.dll.config maps those DLL names to this library. The functions that are
 * declared there but never reached (drawing into a window, lines, ellipses, hatched brushes) are left out.
 *
 * - Pens, brushes, fonts and the device contexts made here get valid, distinct handles.
 * - Text is measured from the height of the selected font (DrawText only measures): no glyphs are rasterised.
 * - Nothing reaches a screen. What is drawn on a device context that GDI+ hands out (Graphics.GetHdc) is
 *   recorded as Enhanced Metafile records, as Windows records on the device context of a metafile.
 *   GetEnhMetaFileBits gives that recording as the bytes of an .emf file: a metafile handle it does not know
 *   yet is bound to the latest recording (an empty picture if nothing was drawn since the last one).
 * - LocalAlloc/LocalFree allocate and free memory (LMEM_ZEROINIT zeroes it).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#define EXPORT __attribute__((visibility("default")))

typedef intptr_t HANDLE;
typedef struct { int32_t left, top, right, bottom; } RECT;

/* LOGFONTA as FontFactory.LogFont marshals it, followed by the face name */
typedef struct {
	int32_t height, width, escapement, orientation, weight;
	uint8_t italic, underline, strikeout, charset, outprecision, clipprecision, quality, pitchfamily;
	char face[32];
} LOGFONTA;

enum { K_FREE, K_PEN, K_BRUSH, K_FONT, K_DC };

/* stock objects of GDI, by their index */
enum { WHITE_BRUSH = 0, BLACK_PEN = 7, SYSTEM_FONT = 13 };

typedef struct {
	int kind;
	int stock;              /* stock index, -1 for objects made by the program */
	int style, width;       /* pen style and width */
	uint32_t color;
	LOGFONTA font;
	HANDLE sel[3];          /* K_DC: selected pen, brush, font */
	uint32_t textcolor;
	int bkmode;
} Obj;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Obj *objs;
static int nobjs, capobjs;
static HANDLE stockwhite, stockblack, stockfont;

#define HBASE 0x10000
static HANDLE handle_of(int i) { return HBASE + (HANDLE)i * 4; }

static Obj *get(HANDLE h)
{
	if (h < HBASE || (h - HBASE) % 4 != 0 || (h - HBASE) / 4 >= nobjs)
		return NULL;
	Obj *o = &objs[(h - HBASE) / 4];
	return o->kind == K_FREE ? NULL : o;
}

static HANDLE make(int kind)
{
	int i;
	for (i = 0; i < nobjs; i++)
		if (objs[i].kind == K_FREE)
			break;
	if (i == nobjs) {
		if (nobjs == capobjs) {
			capobjs = capobjs ? capobjs * 2 : 64;
			objs = realloc(objs, capobjs * sizeof(Obj));
		}
		nobjs++;
	}
	memset(&objs[i], 0, sizeof(Obj));
	objs[i].kind = kind;
	objs[i].stock = -1;
	return handle_of(i);
}

static void init(void)
{
	if (objs)
		return;
	stockwhite = make(K_BRUSH); get(stockwhite)->stock = WHITE_BRUSH; get(stockwhite)->color = 0xFFFFFF;
	stockblack = make(K_PEN); get(stockblack)->stock = BLACK_PEN; get(stockblack)->width = 1;
	stockfont = make(K_FONT); get(stockfont)->stock = SYSTEM_FONT; get(stockfont)->font.height = 16;
	get(stockfont)->font.weight = 700; strcpy(get(stockfont)->font.face, "System");
}

static void dc_defaults(Obj *dc)
{
	dc->sel[0] = stockblack;
	dc->sel[1] = stockwhite;
	dc->sel[2] = stockfont;
	dc->bkmode = 2;
}

/* ---- the recording: one device context of GDI+ at a time ---- */

static HANDLE recdc;            /* the foreign device context being recorded, 0 if none */
static Obj recstate;            /* its state */
static uint8_t *rec;            /* records after the header */
static size_t reclen, reccap;
static int recn;                /* number of records */
static int32_t bl, bt, br, bb;  /* bounds of what was drawn, inclusive */
static int hasbounds;
static HANDLE *slots;           /* metafile object index -> handle, index 0 unused */
static int nslots;

typedef struct Claimed { HANDLE h; uint8_t *bytes; int size; struct Claimed *next; } Claimed;
static Claimed *claimed;

static void rec_reset(void)
{
	reclen = 0;
	recn = 0;
	hasbounds = 0;
	nslots = 1;
	if (!slots)
		slots = calloc(256, sizeof(HANDLE));
	memset(slots, 0, 256 * sizeof(HANDLE));
}

static uint8_t *rec_add(uint32_t type, uint32_t size)
{
	if (reclen + size > reccap) {
		reccap = (reclen + size) * 2 + 4096;
		rec = realloc(rec, reccap);
	}
	uint8_t *p = rec + reclen;
	memset(p, 0, size);
	memcpy(p, &type, 4);
	memcpy(p + 4, &size, 4);
	reclen += size;
	recn++;
	return p;
}

static void put(uint8_t *p, int offset, int32_t v) { memcpy(p + offset, &v, 4); }

static void rec_words(uint32_t type, int n, const int32_t *w)
{
	uint8_t *p = rec_add(type, 8 + 4 * n);
	memcpy(p + 8, w, 4 * n);
}

static void bound(int32_t l, int32_t t, int32_t r, int32_t b)
{
	if (!hasbounds) {
		bl = l; bt = t; br = r; bb = b;
		hasbounds = 1;
		return;
	}
	if (l < bl) bl = l;
	if (t < bt) bt = t;
	if (r > br) br = r;
	if (b > bb) bb = b;
}

/* the state of a device context; a device context of GDI+ starts a recording of its own */
static Obj *dc_of(HANDLE h, int record)
{
	Obj *o = get(h);
	if (o)
		return o->kind == K_DC ? o : NULL;
	if (h == 0)
		return NULL;
	if (h == recdc)
		return &recstate;
	if (!record)
		return NULL;
	recdc = h;
	memset(&recstate, 0, sizeof(Obj));
	recstate.kind = K_DC;
	dc_defaults(&recstate);
	rec_reset();
	return &recstate;
}

/* the metafile index of an object, making it in the recording the first time */
static uint32_t rec_object(HANDLE h)
{
	Obj *o = get(h);
	int i;
	if (o->stock >= 0)
		return 0x80000000u | o->stock;
	for (i = 1; i < nslots; i++)
		if (slots[i] == h)
			return i;
	for (i = 1; i < nslots && slots[i]; i++)
		;
	if (i == nslots) {
		if (nslots == 256)
			return 0x80000000u | (o->kind == K_PEN ? BLACK_PEN : o->kind == K_BRUSH ? WHITE_BRUSH : SYSTEM_FONT);
		nslots++;
	}
	slots[i] = h;
	if (o->kind == K_PEN) {
		int32_t w[5] = { i, o->style, o->width, 0, (int32_t)o->color };
		rec_words(38, 5, w);                                    /* EMR_CREATEPEN */
	} else if (o->kind == K_BRUSH) {
		int32_t w[4] = { i, 0, (int32_t)o->color, 0 };
		rec_words(39, 4, w);                                    /* EMR_CREATEBRUSHINDIRECT, BS_SOLID */
	} else {
		uint8_t *p = rec_add(82, 12 + 320);                     /* EMR_EXTCREATEFONTINDIRECTW, LogFontPanose */
		int k;
		put(p, 8, i);
		memcpy(p + 12, &o->font, 28);
		for (k = 0; k < 31 && o->font.face[k]; k++)
			p[40 + 2 * k] = (uint8_t)o->font.face[k];
	}
	return i;
}

static void rec_select(HANDLE h)
{
	int32_t w[1] = { (int32_t)rec_object(h) };
	rec_words(37, 1, w);                                            /* EMR_SELECTOBJECT */
}

static int fits16(const int32_t *pts, int n)
{
	int i;
	for (i = 0; i < 2 * n; i++)
		if (pts[i] < -32768 || pts[i] > 32767)
			return 0;
	return 1;
}

/* EMR_POLYGON16, or EMR_POLYGON when a point does not fit in 16 bits */
static void rec_polygon(const int32_t *pts, int n)
{
	int32_t l = pts[0], t = pts[1], r = pts[0], b = pts[1];
	int i;
	for (i = 1; i < n; i++) {
		if (pts[2 * i] < l) l = pts[2 * i];
		if (pts[2 * i] > r) r = pts[2 * i];
		if (pts[2 * i + 1] < t) t = pts[2 * i + 1];
		if (pts[2 * i + 1] > b) b = pts[2 * i + 1];
	}
	bound(l, t, r, b);                                              /* the code's pens are 1 pixel wide */
	if (fits16(pts, n)) {
		uint8_t *p = rec_add(86, 28 + ((4 * n + 3) & ~3));
		put(p, 8, l); put(p, 12, t); put(p, 16, r); put(p, 20, b); put(p, 24, n);
		for (i = 0; i < 2 * n; i++) {
			int16_t v = (int16_t)pts[i];
			memcpy(p + 28 + 2 * i, &v, 2);
		}
	} else {
		uint8_t *p = rec_add(3, 28 + 8 * n);
		put(p, 8, l); put(p, 12, t); put(p, 16, r); put(p, 20, b); put(p, 24, n);
		memcpy(p + 28, pts, 8 * n);
	}
}

/* ---- text ---- */

static int font_em(const Obj *f)
{
	int h = f->font.height;
	if (h < 0)
		return -h;
	if (h == 0)
		return 13;
	return (h * 8 + 4) / 9;
}

/* UTF-8 (how Mono passes an ANSI string) to UTF-16, at most max units */
static int to_utf16(const char *s, int max, uint16_t *out)
{
	int n = 0;
	const uint8_t *p = (const uint8_t *)s;
	while (*p && n < max) {
		uint32_t c = *p++;
		if (c >= 0xC0) {
			int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : 1;
			c &= 0x3F >> more;
			while (more-- && (*p & 0xC0) == 0x80)
				c = (c << 6) | (*p++ & 0x3F);
		}
		if (c >= 0x10000 && n + 1 < max) {
			out[n++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
			c = 0xDC00 + ((c - 0x10000) & 0x3FF);
		}
		out[n++] = (uint16_t)c;
	}
	return n;
}

/* advance of one character, from the em height of the font and the rough proportions of a sans serif face */
static int advance(uint16_t c, const Obj *f, int *carry)
{
	int permille;
	if (c && c < 128 && strchr(" .,:;'!|il1jI()[]ft", c))
		permille = 300;
	else if (c && c < 128 && strchr("MWmw@%", c))
		permille = 830;
	else if (c >= 'A' && c <= 'Z')
		permille = 670;
	else
		permille = 556;
	if (f->font.weight >= 700)
		permille += permille / 10;
	*carry += permille * font_em(f);
	int w = *carry / 1000;
	*carry -= w * 1000;
	return w;
}

static int text_height(const Obj *f)
{
	int em = font_em(f);
	return (em * 905 + 500) / 1000 + (em * 212 + 500) / 1000;
}

static int measure(Obj *dc, const uint16_t *u, int n, int32_t *dx)
{
	Obj *f = get(dc->sel[2]);
	int i, w = 0, carry = 0;
	if (!f)
		f = get(stockfont);
	for (i = 0; i < n; i++) {
		int a = advance(u[i], f, &carry);
		if (dx)
			dx[i] = a;
		w += a;
	}
	return w;
}

static void rec_text(int32_t x, int32_t y, const uint16_t *u, int n)
{
	int32_t *dx = malloc(sizeof(int32_t) * (n + 1));
	int w = measure(&recstate, u, n, dx);
	Obj *f = get(recstate.sel[2]);
	int h = text_height(f ? f : get(stockfont));
	int32_t l = x, t = y, r = x + w - 1, b = y + h - 1;
	int strsize = (2 * n + 3) & ~3;
	if (f && f->font.escapement == 900) {
		l = x; t = y - w; r = x + h - 1; b = y - 1;
	}
	bound(l, t, r, b);
	uint8_t *p = rec_add(84, 76 + strsize + 4 * n);                 /* EMR_EXTTEXTOUTW */
	float scale = 2540.0f / 96.0f;
	put(p, 8, l); put(p, 12, t); put(p, 16, r); put(p, 20, b);
	put(p, 24, 1);                                                   /* GM_COMPATIBLE */
	memcpy(p + 28, &scale, 4);
	memcpy(p + 32, &scale, 4);
	put(p, 36, x); put(p, 40, y); put(p, 44, n); put(p, 48, 76);     /* no options */
	put(p, 56, 0); put(p, 60, 0); put(p, 64, -1); put(p, 68, -1);   /* no clipping */
	put(p, 72, 76 + strsize);
	memcpy(p + 76, u, 2 * n);
	memcpy(p + 76 + strsize, dx, 4 * n);
	free(dx);
}

/* ---- the bytes of the metafile ---- */

static Claimed *claim(HANDLE h)
{
	Claimed *c;
	for (c = claimed; c; c = c->next)
		if (c->h == h)
			return c;
	c = calloc(1, sizeof(Claimed));
	c->h = h;
	c->next = claimed;
	claimed = c;
	if (!recdc)
		rec_reset();
	int32_t l = 0, t = 0, r = -1, b = -1;
	if (hasbounds) {
		l = bl; t = bt; r = br; b = bb;
	}
	c->size = 108 + (int)reclen + 20;
	c->bytes = calloc(1, c->size);
	uint8_t *p = c->bytes;
	put(p, 0, 1); put(p, 4, 108);                                    /* EMR_HEADER */
	put(p, 8, l); put(p, 12, t); put(p, 16, r); put(p, 20, b);
	put(p, 24, l * 2540 / 96); put(p, 28, t * 2540 / 96);
	put(p, 32, (r + 1) * 2540 / 96); put(p, 36, (b + 1) * 2540 / 96);
	put(p, 40, 0x464D4520);                                          /* " EMF" */
	put(p, 44, 0x10000);
	put(p, 48, c->size);
	put(p, 52, recn + 2);
	int16_t handles = (int16_t)nslots;
	memcpy(p + 56, &handles, 2);
	put(p, 72, 1920); put(p, 76, 1440);                              /* reference device: 96 dpi */
	put(p, 80, 508); put(p, 84, 381);
	put(p, 100, 508000); put(p, 104, 381000);
	memcpy(p + 108, rec, reclen);
	p += 108 + reclen;
	put(p, 0, 14); put(p, 4, 20); put(p, 12, 16); put(p, 16, 20);   /* EMR_EOF */
	recdc = 0;
	rec_reset();
	return c;
}

/* ---- gdi32 ---- */

#define LOCKED(type, ...) { type result; pthread_mutex_lock(&lock); init(); __VA_ARGS__; pthread_mutex_unlock(&lock); return result; }

EXPORT HANDLE CreatePen(int style, int width, int color)
LOCKED(HANDLE, {
	result = make(K_PEN);
	Obj *o = get(result);
	o->style = style; o->width = width; o->color = (uint32_t)color;
})

EXPORT HANDLE CreateSolidBrush(int color)
LOCKED(HANDLE, {
	result = make(K_BRUSH);
	get(result)->color = (uint32_t)color;
})

EXPORT HANDLE CreateFontIndirectA(const LOGFONTA *font)
LOCKED(HANDLE, {
	result = 0;
	if (font) {
		result = make(K_FONT);
		get(result)->font = *font;
		get(result)->font.face[31] = 0;
	}
})

EXPORT HANDLE CreateCompatibleDC(HANDLE dc)
LOCKED(HANDLE, {
	result = make(K_DC);
	dc_defaults(get(result));
})

static int delete_object(HANDLE h)
{
	Obj *o = get(h);
	int i;
	if (!o)
		return 0;
	if (o->stock >= 0)
		return 1;
	for (i = 1; recdc && i < nslots; i++)
		if (slots[i] == h) {
			int32_t w[1] = { i };
			rec_words(40, 1, w);                            /* EMR_DELETEOBJECT */
			slots[i] = 0;
		}
	o->kind = K_FREE;
	return 1;
}

EXPORT int DeleteObject(HANDLE h) LOCKED(int, result = delete_object(h))

EXPORT int DeleteDC(HANDLE h) LOCKED(int, result = get(h) && get(h)->kind == K_DC ? delete_object(h) : 0)

EXPORT HANDLE SelectObject(HANDLE hdc, HANDLE h)
LOCKED(HANDLE, {
	Obj *o = get(h);
	Obj *dc = dc_of(hdc, 1);
	int slot = !o ? -1 : o->kind == K_PEN ? 0 : o->kind == K_BRUSH ? 1 : o->kind == K_FONT ? 2 : -1;
	result = 0;
	if (dc && slot >= 0) {
		result = dc->sel[slot];
		dc->sel[slot] = h;
		if (dc == &recstate)
			rec_select(h);
	}
})

EXPORT int SetBkMode(HANDLE hdc, int mode)
LOCKED(int, {
	Obj *dc = dc_of(hdc, 1);
	result = 0;
	if (dc) {
		result = dc->bkmode;
		dc->bkmode = mode;
		if (dc == &recstate) {
			int32_t w[1] = { mode };
			rec_words(18, 1, w);                            /* EMR_SETBKMODE */
		}
	}
})

EXPORT int SetTextColor(HANDLE hdc, int color)
LOCKED(int, {
	Obj *dc = dc_of(hdc, 1);
	result = -1;
	if (dc) {
		result = (int)dc->textcolor;
		dc->textcolor = (uint32_t)color;
		if (dc == &recstate) {
			int32_t w[1] = { color };
			rec_words(24, 1, w);                            /* EMR_SETTEXTCOLOR */
		}
	}
})

/* LOGPIXELSX, LOGPIXELSY: a 96 dpi device, the reference device of the metafile */
EXPORT int GetDeviceCaps(HANDLE hdc, int index) { return index == 88 || index == 90 ? 96 : 0; }

static int box(HANDLE hdc, uint32_t type, int l, int t, int r, int b)
{
	Obj *dc = dc_of(hdc, 1);
	if (dc == &recstate) {
		int32_t w[4] = { l, t, r, b };
		bound(l, t, r - 1, b - 1);
		rec_words(type, 4, w);
	}
	return dc != NULL;
}

EXPORT int Rectangle(HANDLE hdc, int l, int t, int r, int b) LOCKED(int, result = box(hdc, 43, l, t, r, b))

EXPORT int Polygon(HANDLE hdc, const int32_t *points, int count)
LOCKED(int, {
	Obj *dc = dc_of(hdc, 1);
	result = dc != NULL && points && count >= 2;
	if (result && dc == &recstate)
		rec_polygon(points, count);
})

/* with no options, no clipping rectangle and no spacing, as the code calls it */
EXPORT int ExtTextOut(HANDLE hdc, int x, int y, int options, const RECT *clip, const char *text, int length, const int32_t *dx)
LOCKED(int, {
	Obj *dc = dc_of(hdc, 1);
	result = dc != NULL && text;
	if (result && dc == &recstate && length > 0) {
		uint16_t *u = malloc(sizeof(uint16_t) * (length + 1));
		int n = to_utf16(text, length, u);
		rec_text(x, y, u, n);
		free(u);
	}
})

EXPORT int GetEnhMetaFileBits(HANDLE metafile, int size, uint8_t *buffer)
LOCKED(int, {
	Claimed *c = claim(metafile);
	result = c->size;
	if (buffer && size > 0) {
		result = size < c->size ? size : c->size;
		memcpy(buffer, c->bytes, result);
	}
})

EXPORT int DeleteEnhMetaFile(HANDLE metafile)
LOCKED(int, {
	Claimed **c = &claimed;
	result = 0;
	while (*c && (*c)->h != metafile)
		c = &(*c)->next;
	if (*c) {
		Claimed *gone = *c;
		*c = gone->next;
		free(gone->bytes);
		free(gone);
		result = 1;
	}
})

/* ---- user32 ---- */

/* DT_CALCRECT, the only use the code makes of it: the size of the line in the selected font, from the rectangle's left and top */
EXPORT int DrawText(HANDLE hdc, const char *text, int length, RECT *rect, uint32_t format)
LOCKED(int, {
	Obj *dc = dc_of(hdc, 0);
	Obj state;
	result = 0;
	if (!dc) {
		memset(&state, 0, sizeof(Obj));
		dc_defaults(&state);
		dc = &state;
	}
	if (text && rect && (format & 0x400)) {
		int max = length < 0 ? (int)strlen(text) : length;
		uint16_t *u = malloc(sizeof(uint16_t) * (max + 1));
		int n = to_utf16(text, max, u);
		Obj *f = get(dc->sel[2]);
		rect->right = rect->left + measure(dc, u, n, NULL);
		result = text_height(f ? f : get(stockfont));
		rect->bottom = rect->top + result;
		free(u);
	}
})

/* ---- kernel32 ---- */

EXPORT void *LocalAlloc(int flags, int bytes)
{
	if (bytes < 0)
		return NULL;
	return (flags & 0x40) ? calloc(1, bytes ? bytes : 1) : malloc(bytes ? bytes : 1);
}

EXPORT void *LocalFree(void *memory)
{
	free(memory);
	return NULL;
}
