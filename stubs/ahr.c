/* A plain stand-in for the native handwriting recognition engine, and for the C runtime and Win32
   file calls that Module declares; not the engine. It ships no seed models: it answers with the
   nearest trained model. new and delete hand on to libc; malloc and free are libc's own, found
   through this library. Built by gcc into libahr.so beside the programs that use the wrapper. */
#include <ctype.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

enum { ERR, OK, NORESULTS, LIBBLOCKS = 6, NOMOREMODELS = 7 };
#define NP 16      /* points in a model's shape */
#define MAXPTS 4096
#define MAGIC 0x31524841

typedef struct { unsigned short x, y; } point;
typedef struct { unsigned magic, count; } header;
typedef struct { unsigned short code; unsigned char shape[NP][2]; } model;
typedef struct { header *first; unsigned firstSize; model *models; unsigned modelsSize; } loadinfo;
typedef struct { int cxBox, cyBox, cyBase, cySize, xOrigin, yOrigin, cHorzBoxes, cVertBoxes; } boxinfo;
typedef struct { unsigned short start, end; } range;
typedef struct { short res; unsigned short box; } result;

static struct {
    int seg, ling, drift, newline, inStroke, npts, nstrokes, nres;
    unsigned langs, categories;
    unsigned short maxX, maxY;
    range *ranges;
    boxinfo box;
    loadinfo lib;
    point ink[MAXPTS], part[MAXPTS];
    int strokes[MAXPTS];
    result res[MAXPTS];
} s;

void *new(unsigned n) { return malloc(n); }
void delete(void *p) { free(p); }

int AHR_Init(void)
{
    memset(&s, 0, sizeof s);
    s.categories = 255;
    s.maxX = s.maxY = 65535;
    return OK;
}

int AHR_Close(void) { s.lib.first = 0; return OK; }

int AHR_GetMinimal1stBlockSize(int *n) { *n = sizeof(header); return OK; }
int AHR_GetMaximalModelSize(int *n) { *n = sizeof(model); return OK; }

int AHR_LoadLibrary(loadinfo *info, int init, int seed)
{
    s.lib.first = 0;
    if (!info->first || info->firstSize < sizeof(header)) return LIBBLOCKS;
    if (init == 0) info->first->magic = MAGIC, info->first->count = 0;
    else if (info->first->magic != MAGIC || info->first->count > info->modelsSize / sizeof(model)) return LIBBLOCKS;
    s.lib = *info;
    return OK;
}

int AHR_ClearLibrary(void)
{
    if (!s.lib.first) return ERR;
    s.lib.first->count = 0;
    return OK;
}

int AHR_GetLibrarySaveInfo(loadinfo *info, unsigned *bytes, int *models)
{
    if (!s.lib.first) return ERR;
    *info = s.lib;
    *models = s.lib.first->count;
    info->modelsSize = *models * sizeof(model);
    *bytes = info->firstSize + info->modelsSize;
    return OK;
}

int AHR_Config_SetLanguages(unsigned langs)
{
    if (langs & ~63u) return ERR;
    s.langs = langs;
    return OK;
}

int AHR_Config_SetConstraint(int categories, range *ranges) { s.categories = categories; s.ranges = ranges; return OK; }
int AHR_Config_SetMaxXY(unsigned short x, unsigned short y) { s.maxX = x; s.maxY = y; return OK; }
int AHR_Config_SetLing(int on) { s.ling = on; return OK; }
int AHR_Config_SetDrift(int on) { s.drift = on; return OK; }
int AHR_Config_SetEnableNewline(int on) { s.newline = on; return OK; }

int AHR_Config_SetSegmentation(int seg, boxinfo *box)
{
    if (seg == 1 && (box->cxBox <= 0 || box->cyBox <= 0)) return ERR;
    s.seg = seg;
    s.box = *box;
    return OK;
}

int AHR_AddPoint(point *p)
{
    if (p->x > s.maxX || p->y > s.maxY || s.npts == MAXPTS) return ERR;
    if (!s.inStroke) s.strokes[s.nstrokes++] = s.npts, s.inStroke = 1;
    s.ink[s.npts++] = *p;
    return OK;
}

int AHR_EndOfStroke(void) { s.inStroke = 0; return OK; }

int AHR_ResetData(void)
{
    s.npts = s.nstrokes = s.nres = s.inStroke = 0;
    return OK;
}

/* NP of the points, evenly by index, scaled into a 255 box with their aspect kept */
static void shape(const point *p, int n, unsigned char out[NP][2])
{
    int i, x0 = 65535, y0 = 65535, x1 = 0, y1 = 0, size;
    for (i = 0; i < n; i++) {
        if (p[i].x < x0) x0 = p[i].x;
        if (p[i].x > x1) x1 = p[i].x;
        if (p[i].y < y0) y0 = p[i].y;
        if (p[i].y > y1) y1 = p[i].y;
    }
    size = x1 - x0 > y1 - y0 ? x1 - x0 : y1 - y0;
    if (size == 0) size = 1;
    for (i = 0; i < NP; i++) {
        const point *q = p + i * (n - 1) / (NP - 1);
        out[i][0] = (q->x - x0) * 255 / size;
        out[i][1] = (q->y - y0) * 255 / size;
    }
}

int AHR_StartTraining(void) { return AHR_ResetData(); }

int AHR_FinishTraining(unsigned short code, unsigned short *number)
{
    if (!s.npts) return ERR;
    if (!s.lib.first || (s.lib.first->count + 1) * sizeof(model) > s.lib.modelsSize) return NOMOREMODELS;
    model *m = s.lib.models + s.lib.first->count;
    m->code = code;
    shape(s.ink, s.npts, m->shape);
    *number = s.lib.first->count++;
    return AHR_ResetData();
}

static int allowed(unsigned short c)
{
    unsigned category = c >= 'a' && c <= 'z' ? 1 : c >= 'A' && c <= 'Z' ? 2 : c >= '0' && c <= '9' ? 4
        : c < 128 && ispunct(c) ? 8 : 16;
    if (s.categories & category) return 1;
    for (range *r = s.ranges; r && (r->start || r->end); r++)
        if (c >= r->start && c <= r->end) return 1;
    return 0;
}

/* the code of the nearest trained model that the constraint allows, as the result for this box */
static void classify(const point *p, int n, int box)
{
    unsigned char sh[NP][2];
    long best = -1;
    shape(p, n, sh);
    for (unsigned i = 0; s.lib.first && i < s.lib.first->count; i++) {
        model *m = s.lib.models + i;
        long d = 0;
        if (!allowed(m->code)) continue;
        for (int k = 0; k < NP; k++)
            d += (m->shape[k][0] - sh[k][0]) * (m->shape[k][0] - sh[k][0]) + (m->shape[k][1] - sh[k][1]) * (m->shape[k][1] - sh[k][1]);
        if (best < 0 || d < best) best = d, s.res[s.nres].res = m->code;
    }
    if (best >= 0) s.res[s.nres++].box = box;
}

static int boxOf(point p)
{
    int x = (p.x - s.box.xOrigin) / s.box.cxBox, y = (p.y - s.box.yOrigin) / s.box.cyBox;
    if (p.x < s.box.xOrigin || p.y < s.box.yOrigin || x >= s.box.cHorzBoxes || y >= s.box.cVertBoxes) return -1;
    return y * s.box.cHorzBoxes + x;
}

/* run-on: all the ink is one character; boxes: each stroke goes with the box of its first point */
int AHR_RecognizeData(void)
{
    s.nres = 0;
    if (s.seg != 1 && s.npts) classify(s.ink, s.npts, 0);
    for (int b = 0; s.seg == 1 && b < s.box.cHorzBoxes * s.box.cVertBoxes; b++) {
        int n = 0;
        for (int i = 0; i < s.nstrokes; i++) {
            int end = i + 1 < s.nstrokes ? s.strokes[i + 1] : s.npts;
            if (boxOf(s.ink[s.strokes[i]]) != b) continue;
            memcpy(s.part + n, s.ink + s.strokes[i], (end - s.strokes[i]) * sizeof(point));
            n += end - s.strokes[i];
        }
        if (n) classify(s.part, n, b);
    }
    return s.nres ? OK : NORESULTS;
}

short AHR_GetRecognitionResults(result *out)
{
    if (out) memcpy(out, s.res, s.nres * sizeof(result));
    return s.nres;
}

void *CreateFileA(const char *path, unsigned access, unsigned share, void *security, unsigned creation, unsigned flags, void *template)
{
    int fd = open(path, (access & 0x40000000 ? O_WRONLY : O_RDONLY) | (creation == 2 ? O_CREAT | O_TRUNC : 0), 0644);
    return (void *)(intptr_t)fd;
}

int ReadFile(void *handle, void *buffer, unsigned n, unsigned *got, void *overlapped)
{
    ssize_t r = read((intptr_t)handle, buffer, n);
    if (r < 0) return 0;
    *got = r;
    return 1;
}

int WriteFile(void *handle, const void *buffer, unsigned n, unsigned *written, void *overlapped)
{
    ssize_t r = write((intptr_t)handle, buffer, n);
    if (r < 0) return 0;
    *written = r;
    return 1;
}

int CloseHandle(void *handle) { return close((intptr_t)handle) == 0; }
