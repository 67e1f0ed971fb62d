/*
 * Stand-in for the host system's private profile functions (KERNEL32.DLL's
 * GetPrivateProfileStringW / WritePrivateProfileStringW), for Mono on Linux;
 * built by the add-in's build with gcc and mapped by a dllmap in
 * CADdyAddIn.dll.config.
 * Strings are UTF-16 (Linux wchar_t is 4 bytes); the INI file is UTF-8.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

enum { OTHER, SECTION, KEY };
typedef struct { const char *s; size_t n; const char *eol; } Line;
typedef struct { char *data; size_t bom, n; Line *l; } Ini;
typedef struct { uint16_t *p; size_t n, cap; } U16;

static void push(U16 *o, uint16_t c)
{
    if (o->n == o->cap) {
        size_t cap = o->cap * 2 + 64;
        uint16_t *p = realloc(o->p, cap * sizeof *p);
        if (!p) return;
        o->p = p, o->cap = cap;
    }
    o->p[o->n++] = c;
}

static void put_utf8(U16 *o, const unsigned char *s, size_t n)
{
    for (size_t i = 0; i < n;) {
        uint32_t c = s[i];
        int need = c < 0x80 ? 0 : c < 0xC2 ? -1 : c < 0xE0 ? 1 : c < 0xF0 ? 2 : c < 0xF5 ? 3 : -1;
        if (need > 0) c &= 0x3F >> need;
        for (int k = 1; need > 0 && k <= need; k++) {
            if (i + k >= n || (s[i + k] & 0xC0) != 0x80) { need = -1; break; }
            c = c << 6 | (s[i + k] & 0x3F);
        }
        if (need < 0 || (need == 2 && c < 0x800) || (need == 3 && (c < 0x10000 || c > 0x10FFFF))
            || (c >= 0xD800 && c < 0xE000))
            c = 0xFFFD, need = 0;
        if (c >= 0x10000) push(o, 0xD800 + ((c - 0x10000) >> 10)), c = 0xDC00 + ((c - 0x10000) & 0x3FF);
        push(o, c);
        i += need + 1;
    }
}

static char *to_utf8(const uint16_t *s)
{
    size_t len = 0, o = 0;
    if (!s) return NULL;
    while (s[len]) len++;
    char *r = malloc(3 * len + 1);
    if (!r) return NULL;
    for (size_t i = 0; i < len; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        else if (c >= 0xD800 && c < 0xE000)
            c = 0xFFFD;
        int extra = c < 0x80 ? 0 : c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
        r[o++] = (extra ? 0xFF00 >> (extra + 1) & 0xFF : 0) | c >> (6 * extra);
        while (extra--) r[o++] = 0x80 | (c >> (6 * extra) & 0x3F);
    }
    r[o] = 0;
    return r;
}

static int is_ws(char c) { return c == ' ' || c == '\t' || c == '\r' || c == '\v' || c == '\f'; }

static void trim(const char **s, const char **e)
{
    while (*s < *e && is_ws(**s)) ++*s;
    while (*e > *s && is_ws((*e)[-1])) --*e;
}

static char *arg(const uint16_t *s)
{
    char *r = to_utf8(s);
    const char *b = r, *e = r ? r + strlen(r) : r;
    trim(&b, &e);
    if (r) memmove(r, b, e - b), r[e - b] = 0;
    return r;
}

static char lc(char c) { return c >= 'A' && c <= 'Z' ? c + 32 : c; }

static int same(const char *a, size_t n, const char *b)
{
    if (!b || strlen(b) != n) return 0;
    for (size_t i = 0; i < n; i++)
        if (lc(a[i]) != lc(b[i])) return 0;
    return 1;
}

static int parse(const Line *L, const char **name, size_t *nlen, const char **val, size_t *vlen)
{
    const char *s = L->s, *e = s + L->n, *c;
    trim(&s, &e);
    if (s == e || *s == ';') return OTHER;
    if (*s == '[') {
        if (!(c = memchr(s, ']', e - s))) return OTHER;
        s++;
        trim(&s, &c);
        *name = s, *nlen = c - s;
        return SECTION;
    }
    if (!(c = memchr(s, '=', e - s))) return OTHER;
    const char *v = c + 1;
    trim(&s, &c);
    trim(&v, &e);
    *name = s, *nlen = c - s, *val = v, *vlen = e - v;
    return KEY;
}

static void load(Ini *f, const char *path)
{
    size_t len = 0;
    FILE *fp = path ? fopen(path, "rb") : NULL;
    memset(f, 0, sizeof *f);
    long sz;
    if (fp && !fseek(fp, 0, SEEK_END) && (sz = ftell(fp)) > 0 && (f->data = malloc(sz))) {
        rewind(fp);
        len = fread(f->data, 1, sz, fp);
    }
    if (fp) fclose(fp);
    if (!len || !(f->l = malloc((len + 1) * sizeof *f->l))) return;
    const char *p = f->data, *end = p + len, *nl;
    if (len >= 3 && !memcmp(p, "\xEF\xBB\xBF", 3)) p += f->bom = 3;
    for (; p < end; f->n++) {
        Line *L = &f->l[f->n];
        L->s = p;
        if (!(nl = memchr(p, '\n', end - p))) L->n = end - p, L->eol = "", p = end;
        else L->n = nl - p, L->eol = "\n", p = nl + 1;
        if (*L->eol && L->n && L->s[L->n - 1] == '\r') L->n--, L->eol = "\r\n";
    }
}

static size_t find_section(const Ini *f, const char *app, size_t *end)
{
    const char *nm, *v;
    size_t nn, vn, i, s = f->n;
    for (i = 0; i < f->n; i++)
        if (parse(&f->l[i], &nm, &nn, &v, &vn) == SECTION) {
            if (s < f->n) break;
            if (same(nm, nn, app)) s = i;
        }
    *end = i;
    return s;
}

static size_t find_key(const Ini *f, size_t i, size_t end, const char *key, const char **v, size_t *vn)
{
    const char *nm;
    size_t nn;
    for (; i < end; i++)
        if (parse(&f->l[i], &nm, &nn, v, vn) == KEY && same(nm, nn, key)) break;
    return i;
}

EXPORT int GetPrivateProfileStringW(const uint16_t *app, const uint16_t *key, const uint16_t *def,
                                    uint16_t *buf, int size, const uint16_t *file)
{
    Ini f;
    U16 o = { 0 };
    char *path = to_utf8(file), *a = arg(app), *k = arg(key);
    const char *nm, *v;
    size_t nn, vn, end, s, i, lim = size > 0 ? (size_t)size : 0;
    int r = 0, list = !app || !key, want = app ? KEY : SECTION;
    load(&f, path);
    s = app ? find_section(&f, a, &end) : 0;
    if (!app) end = f.n;
    if (list) {
        for (i = app ? s + 1 : 0; i < end; i++)
            if (parse(&f.l[i], &nm, &nn, &v, &vn) == want) {
                put_utf8(&o, (const unsigned char *)nm, nn);
                push(&o, 0);
            }
    } else if (s < f.n && (i = find_key(&f, s + 1, end, k, &v, &vn)) < end)
        put_utf8(&o, (const unsigned char *)v, vn);
    else
        for (i = 0; def && def[i]; i++) push(&o, def[i]);
    if (buf && lim) {
        size_t n = o.n < lim ? o.n : list ? (lim > 2 ? lim - 2 : 0) : lim - 1;
        if (n < o.n && n && o.p[n - 1] >= 0xD800 && o.p[n - 1] < 0xDC00) n--;
        if (n) memcpy(buf, o.p, n * sizeof *buf);
        buf[r = n] = 0;
        if (list && n < o.n && n + 1 < lim) buf[n + 1] = 0;
    }
    free(o.p), free(f.l), free(f.data), free(path), free(a), free(k);
    return r;
}

EXPORT int WritePrivateProfileStringW(const uint16_t *app, const uint16_t *key, const uint16_t *value,
                                      const uint16_t *file)
{
    Ini f;
    char *path = to_utf8(file), *a = arg(app), *k = arg(key), *v = to_utf8(value);
    const char *nl, *val = NULL;
    size_t end, s, i, vn, skip0, skip1, at = (size_t)-1, rep = (size_t)-1;
    int ok = path && a && (!key || k) && (!value || v);
    FILE *fp = NULL;
    load(&f, ok ? path : NULL);
    nl = f.n && f.l[0].eol[0] == '\r' ? "\r\n" : "\n";
    s = find_section(&f, a, &end);
    i = key && s < f.n ? find_key(&f, s + 1, end, k, &val, &vn) : end;
    int changed = ok && (key ? value || i < end : s < f.n);
    skip0 = skip1 = f.n;
    if (!key) skip0 = s, skip1 = end;
    else if (i < end && value) rep = i;
    else if (i < end) skip0 = i, skip1 = i + 1;
    else if (value)
        for (at = i = s < f.n ? s + 1 : f.n; i < end; i++) {
            const char *b = f.l[i].s, *e = b + f.l[i].n;
            trim(&b, &e);
            if (b < e) at = i + 1;
        }
    if (changed && !(fp = fopen(path, "wb"))) ok = 0;
    if (fp) {
        if (f.bom) fwrite(f.data, 1, 3, fp);
        for (i = 0; i <= f.n; i++) {
            if (i == at) {
                if (s == f.n) fprintf(fp, "[%s]%s", a, nl);
                fprintf(fp, "%s=%s%s", k, v, nl);
            }
            if (i == f.n) break;
            if (i >= skip0 && i < skip1) continue;
            Line *L = &f.l[i];
            fwrite(L->s, 1, i == rep ? (size_t)(val - L->s) : L->n, fp);
            if (i == rep) fputs(v, fp);
            fputs(*L->eol ? L->eol : i + 1 < f.n || at == f.n ? nl : "", fp);
        }
        ok = !ferror(fp) & (fclose(fp) == 0);
    }
    free(f.l), free(f.data), free(path), free(a), free(k), free(v);
    return ok;
}
