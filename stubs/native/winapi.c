/*
 * Stand-in for the Windows API calls that HwShellMenu makes (Kernel32, User32, Shcore, Shlwapi),
 * for running under Mono, which maps those DLL names here (HwShareMenu.dll.config). Only the
 * called functions, each doing its work with the Linux equivalents: dlopen for loading a library,
 * a small INI reader/writer kept in UTF-16LE as Windows keeps a Unicode INI file, and stat for
 * paths. The DPI is this stand-in's setting: STUB_DPI in the environment, 96 when unset.
 */
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef uint16_t wchar;

/* Kernel32: libraries. Backslashes in a path are read as folder separators. */
void *LoadLibraryExA(const char *path, void *file, unsigned flags)
{
    char buf[4096];
    snprintf(buf, sizeof buf, "%s", path);
    for (char *p = buf; *p; p++)
        if (*p == '\\') *p = '/';
    return dlopen(buf, RTLD_NOW | RTLD_LOCAL);
}

void *GetProcAddress(void *module, const char *name) { return dlsym(module, name); }

int FreeLibrary(void *module) { return dlclose(module) == 0; }

/* Kernel32: private profile (INI) files. */
static size_t wlen(const wchar *s) { size_t n = 0; while (s && s[n]) n++; return n; }

static int wieq(const wchar *a, size_t an, const wchar *b, size_t bn)
{
    if (an != bn) return 0;
    for (size_t i = 0; i < an; i++) {
        wchar x = a[i] < 128 ? (wchar)tolower(a[i]) : a[i], y = b[i] < 128 ? (wchar)tolower(b[i]) : b[i];
        if (x != y) return 0;
    }
    return 1;
}

/* The path in UTF-8, with backslashes read as folder separators. */
static char *unix_path(const wchar *path)
{
    size_t n = wlen(path), o = 0;
    char *s = malloc(3 * n + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = path[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (path[++i] - 0xDC00);
        if (c == '\\') s[o++] = '/';
        else if (c < 0x80) s[o++] = (char)c;
        else if (c < 0x800) { s[o++] = (char)(0xC0 | c >> 6); s[o++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { s[o++] = (char)(0xE0 | c >> 12); s[o++] = (char)(0x80 | (c >> 6 & 0x3F)); s[o++] = (char)(0x80 | (c & 0x3F)); }
        else { s[o++] = (char)(0xF0 | c >> 18); s[o++] = (char)(0x80 | (c >> 12 & 0x3F)); s[o++] = (char)(0x80 | (c >> 6 & 0x3F)); s[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    s[o] = 0;
    return s;
}

/* Reads the file as UTF-16 (after a FF FE mark) or as 8-bit text into *out; returns its length. */
static size_t read_ini(const wchar *path, wchar **out)
{
    char *name = unix_path(path);
    FILE *f = fopen(name, "rb");
    free(name);
    *out = NULL;
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *bytes = malloc(size + 2);
    size = (long)fread(bytes, 1, size, f);
    fclose(f);
    size_t n = 0;
    *out = malloc((size + 1) * sizeof(wchar));
    if (size >= 2 && bytes[0] == 0xFF && bytes[1] == 0xFE)
        for (long i = 2; i + 1 < size; i += 2) (*out)[n++] = bytes[i] | bytes[i + 1] << 8;
    else
        for (long i = 0; i < size; i++) (*out)[n++] = bytes[i];
    free(bytes);
    return n;
}

/* Finds the line range [*start, *end) of the next line from pos; returns 0 at the end. */
static int next_line(const wchar *t, size_t n, size_t *pos, size_t *start, size_t *end)
{
    if (*pos >= n) return 0;
    *start = *pos;
    while (*pos < n && t[*pos] != '\n') (*pos)++;
    *end = *pos;
    if (*end > *start && t[*end - 1] == '\r') (*end)--;
    if (*pos < n) (*pos)++;
    return 1;
}

static void trim(const wchar *t, size_t *s, size_t *e)
{
    while (*s < *e && (t[*s] == ' ' || t[*s] == '\t')) (*s)++;
    while (*e > *s && (t[*e - 1] == ' ' || t[*e - 1] == '\t')) (*e)--;
}

/* Locates key in section: the line of the key (or where a new key goes) and the value's range. */
typedef struct { size_t section_end, key_start, key_end, value_start, value_end; int has_section, has_key; } Found;

static Found find(const wchar *t, size_t n, const wchar *section, const wchar *key)
{
    Found r = {n, 0, 0, 0, 0, 0, 0};
    size_t pos = 0, s, e, in_section = 0;
    while (next_line(t, n, &pos, &s, &e)) {
        size_t ls = s, le = e;
        trim(t, &s, &e);
        if (s < e && t[s] == '[') {
            if (in_section) { r.section_end = ls; return r; }
            size_t ne = s + 1;
            while (ne < e && t[ne] != ']') ne++;
            in_section = wieq(t + s + 1, ne - s - 1, section, wlen(section));
            if (in_section) { r.has_section = 1; r.section_end = n; }
        } else if (in_section && key) {
            size_t eq = s;
            while (eq < e && t[eq] != '=') eq++;
            size_t ks = s, ke = eq;
            trim(t, &ks, &ke);
            if (eq < e && wieq(t + ks, ke - ks, key, wlen(key))) {
                size_t vs = eq + 1, ve = e;
                trim(t, &vs, &ve);
                r.has_key = 1; r.key_start = ls; r.key_end = pos; r.value_start = vs; r.value_end = ve;
                (void)le;
                return r;
            }
        }
    }
    return r;
}

int GetPrivateProfileStringW(const wchar *section, const wchar *key, const wchar *def, wchar *ret, int size, const wchar *path)
{
    wchar *t;
    size_t n = read_ini(path, &t), len;
    const wchar *src = def ? def : (const wchar *)u"";
    Found f = find(t, n, section ? section : (const wchar *)u"", key);
    len = wlen(src);
    if (f.has_key) { src = t + f.value_start; len = f.value_end - f.value_start; }
    if (size <= 0) { free(t); return 0; }
    if (len > (size_t)size - 1) len = size - 1;
    memcpy(ret, src, len * sizeof(wchar));
    ret[len] = 0;
    free(t);
    return (int)len;
}

static void put(FILE *f, const wchar *s, size_t n) { fwrite(s, sizeof(wchar), n, f); }

/* Writes, replaces or (with a null value) deletes a key; a null key deletes the section. */
int64_t WritePrivateProfileStringW(const wchar *section, const wchar *key, const wchar *value, const wchar *path)
{
    static const wchar bom = 0xFEFF, nl[] = {'\r', '\n'}, open = '[', close = ']', eq = '=';
    wchar *t;
    size_t n = read_ini(path, &t);
    if (!section) { free(t); return 0; }
    Found f = find(t, n, section, key);
    char *name = unix_path(path);
    FILE *out = fopen(name, "wb");
    free(name);
    if (!out) { free(t); return 0; }
    put(out, &bom, 1);
    if (!key) {
        /* Drop the section's header and keys. */
        size_t pos = 0, s, e, skipping = 0;
        while (next_line(t, n, &pos, &s, &e)) {
            size_t ts = s, te = e;
            trim(t, &ts, &te);
            if (ts < te && t[ts] == '[') {
                size_t ne = ts + 1;
                while (ne < te && t[ne] != ']') ne++;
                skipping = wieq(t + ts + 1, ne - ts - 1, section, wlen(section));
            }
            if (!skipping) { put(out, t + s, e - s); put(out, nl, 2); }
        }
    } else if (f.has_key) {
        put(out, t, f.key_start);
        if (value) { put(out, key, wlen(key)); put(out, &eq, 1); put(out, value, wlen(value)); put(out, nl, 2); }
        put(out, t + f.key_end, n - f.key_end);
    } else if (value) {
        size_t at = f.section_end;
        put(out, t, at);
        if (at > 0 && t[at - 1] != '\n') put(out, nl, 2);
        if (!f.has_section) { put(out, &open, 1); put(out, section, wlen(section)); put(out, &close, 1); put(out, nl, 2); }
        put(out, key, wlen(key)); put(out, &eq, 1); put(out, value, wlen(value)); put(out, nl, 2);
        put(out, t + at, n - at);
    } else {
        put(out, t, n);
    }
    fclose(out);
    free(t);
    return 1;
}

/* User32 and Shcore: the display's DPI. */
static int stub_dpi(void) { const char *v = getenv("STUB_DPI"); return v && atoi(v) > 0 ? atoi(v) : 96; }

int GetDpiForSystem(void) { return stub_dpi(); }

typedef struct { int x, y; } POINTSTRUCT;

void *MonitorFromPoint(POINTSTRUCT pt, int flags) { return (void *)1; }

void *GetDpiForMonitor(void *monitor, int type, int *x, int *y)
{
    *x = *y = stub_dpi();
    return 0;
}

/* Shlwapi (the wide forms): a UNC path (\\server\share) is a network path; a folder is a directory. */
int PathIsNetworkPathW(const wchar *path)
{
    return path && ((path[0] == '\\' && path[1] == '\\') || (path[0] == '/' && path[1] == '/'));
}

int PathIsDirectoryW(const wchar *path)
{
    char *name = unix_path(path);
    struct stat st;
    int is_dir = stat(name, &st) == 0 && S_ISDIR(st.st_mode);
    free(name);
    return is_dir;
}
