/*
 * Stands in for kernel32.dll (Windows) on Linux/Mono, beside kernel32.c: the functions ManagerTool's
 * MTSoftwareManager and MTFirmwareManager call to read a resource out of an installer .exe, and to read the
 * ini text they write from it:
 *   LoadLibraryEx(file, 0, LOAD_LIBRARY_AS_DATAFILE) reads the PE file into memory; FindResource(module,
 *   name, type) walks its resource directory (type, then name, then the first language; "#n" names a number,
 *   other names compare without case as on Windows); LoadResource / LockResource give the resource's bytes,
 *   SizeofResource its size; FreeResource does nothing (as on Windows);
 *   GetPrivateProfileString(section, key, default, buffer, size, file) reads an ini file.
 * Strings come as UTF-8 (Mono's marshalling of LPTStr off Windows). Data-file modules get handles of their own
 * (0x10000 + slot), apart from kernel32.c's LoadLibrary handles (1..64); kernel32.c's FreeLibrary does not know
 * them, so a slot's image is released when the slot is taken again (the ring holds the last 64 images; each
 * caller is done with its image within one method).
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define LOAD_LIBRARY_AS_DATAFILE 0x00000002
#define LOAD_LIBRARY_AS_DATAFILE_EXCLUSIVE 0x00000040
#define LOAD_LIBRARY_AS_IMAGE_RESOURCE 0x00000020
#define DATAFILE_BASE 0x10000
#define DATAFILE_SLOTS 64

int LoadLibrary(const char *lpLibFileName); /* kernel32.c */

struct image {
    unsigned char *data;   /* the whole file, one zero byte after it */
    size_t size;
    uint32_t rsrc_rva;     /* resource directory */
    uint32_t rsrc_off;     /* its file offset */
    const unsigned char *sections;
    unsigned nsections;
};

static struct image images[DATAFILE_SLOTS];
static unsigned next_slot;

static uint16_t rd16(const unsigned char *p) { return (uint16_t)(p[0] | p[1] << 8); }
static uint32_t rd32(const unsigned char *p) { return (uint32_t)p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24; }

/* File offset of an RVA, or 0 when no section holds it. */
static uint32_t rva_to_off(const struct image *im, uint32_t rva, uint32_t len)
{
    unsigned i;
    for (i = 0; i < im->nsections; i++) {
        const unsigned char *s = im->sections + 40 * i;
        uint32_t va = rd32(s + 12), vsize = rd32(s + 8), rawsize = rd32(s + 16), raw = rd32(s + 20);
        uint32_t span = vsize > rawsize ? vsize : rawsize;
        if (rva >= va && rva - va < span) {
            uint32_t off = raw + (rva - va);
            if ((uint64_t)off + len > im->size || rva - va + len > rawsize)
                return 0;
            return off;
        }
    }
    return 0;
}

static int parse_pe(struct image *im)
{
    const unsigned char *d = im->data;
    uint32_t pe, opt, dirs_off, ndirs;
    uint16_t magic, optsize;

    if (im->size < 0x40 || d[0] != 'M' || d[1] != 'Z')
        return 0;
    pe = rd32(d + 0x3C);
    if ((uint64_t)pe + 24 > im->size || memcmp(d + pe, "PE\0\0", 4) != 0)
        return 0;
    im->nsections = rd16(d + pe + 6);
    optsize = rd16(d + pe + 20);
    opt = pe + 24;
    if ((uint64_t)opt + optsize + 40ull * im->nsections > im->size)
        return 0;
    im->sections = d + opt + optsize;
    magic = rd16(d + opt);
    if (magic == 0x10b) { dirs_off = opt + 96; ndirs = rd32(d + opt + 92); }
    else if (magic == 0x20b) { dirs_off = opt + 112; ndirs = rd32(d + opt + 108); }
    else return 0;
    if (ndirs <= 2 || dirs_off + 3 * 8 > opt + optsize)
        return 1; /* a PE without resources */
    im->rsrc_rva = rd32(d + dirs_off + 2 * 8);
    if (im->rsrc_rva)
        im->rsrc_off = rva_to_off(im, im->rsrc_rva, 16);
    return 1;
}

static struct image *image_of(intptr_t h)
{
    if (h < DATAFILE_BASE || h >= DATAFILE_BASE + DATAFILE_SLOTS || !images[h - DATAFILE_BASE].data)
        return NULL;
    return &images[h - DATAFILE_BASE];
}

intptr_t LoadLibraryEx(const char *lpLibFileName, intptr_t hFile, int dwFlags)
{
    struct image im;
    FILE *f;
    long len;
    unsigned slot;

    (void)hFile;
    if (!(dwFlags & (LOAD_LIBRARY_AS_DATAFILE | LOAD_LIBRARY_AS_DATAFILE_EXCLUSIVE | LOAD_LIBRARY_AS_IMAGE_RESOURCE)))
        return LoadLibrary(lpLibFileName);
    if (!lpLibFileName || !(f = fopen(lpLibFileName, "rb")))
        return 0;
    memset(&im, 0, sizeof im);
    if (fseek(f, 0, SEEK_END) != 0 || (len = ftell(f)) < 0 || fseek(f, 0, SEEK_SET) != 0
        || !(im.data = malloc((size_t)len + 1))) {
        fclose(f);
        return 0;
    }
    im.size = (size_t)len;
    if (fread(im.data, 1, im.size, f) != im.size) {
        fclose(f);
        free(im.data);
        return 0;
    }
    fclose(f);
    im.data[im.size] = 0;
    if (!parse_pe(&im)) {
        free(im.data);
        return 0;
    }
    slot = next_slot;
    next_slot = (next_slot + 1) % DATAFILE_SLOTS;
    free(images[slot].data);
    images[slot] = im;
    return DATAFILE_BASE + slot;
}

/* Does a directory entry's name match "#n" / a number / a string name? */
static int entry_matches(const struct image *im, const unsigned char *entry, const char *want)
{
    uint32_t name = rd32(entry);
    if ((uintptr_t)want < 0x10000) /* MAKEINTRESOURCE */
        return !(name & 0x80000000u) && name == (uint32_t)(uintptr_t)want;
    if (want[0] == '#') {
        char *end;
        unsigned long id = strtoul(want + 1, &end, 10);
        return *end == 0 && !(name & 0x80000000u) && name == id;
    }
    if (name & 0x80000000u) {
        uint32_t off = im->rsrc_off + (name & 0x7FFFFFFFu);
        uint16_t n, i;
        if ((uint64_t)off + 2 > im->size)
            return 0;
        n = rd16(im->data + off);
        if ((uint64_t)off + 2 + 2ull * n > im->size || strlen(want) != n)
            return 0;
        for (i = 0; i < n; i++) {
            uint16_t c = rd16(im->data + off + 2 + 2 * i);
            if (c > 0x7F || toupper((unsigned char)c) != toupper((unsigned char)want[i]))
                return 0;
        }
        return 1;
    }
    return 0;
}

/* Offset (from the resource directory) of the entry's target in a directory, 0 when none matches.
   want NULL takes the first entry. */
static uint32_t find_entry(const struct image *im, uint32_t dir, const char *want)
{
    uint32_t off = im->rsrc_off + dir, i, n;
    if ((uint64_t)off + 16 > im->size)
        return 0;
    n = (uint32_t)rd16(im->data + off + 12) + rd16(im->data + off + 14);
    if ((uint64_t)off + 16 + 8ull * n > im->size)
        return 0;
    for (i = 0; i < n; i++) {
        const unsigned char *e = im->data + off + 16 + 8 * i;
        if (!want || entry_matches(im, e, want))
            return rd32(e + 4);
    }
    return 0;
}

/* HRSRC: pointer to the IMAGE_RESOURCE_DATA_ENTRY in the image. */
const unsigned char *FindResource(intptr_t hModule, const char *lpName, const char *lpType)
{
    struct image *im = image_of(hModule);
    uint32_t t, nm, lang;
    if (!im || !im->rsrc_off || !lpName || !lpType)
        return NULL;
    t = find_entry(im, 0, lpType);
    if (!(t & 0x80000000u))
        return NULL;
    nm = find_entry(im, t & 0x7FFFFFFFu, lpName);
    if (!(nm & 0x80000000u))
        return NULL;
    lang = find_entry(im, nm & 0x7FFFFFFFu, NULL);
    if (!lang || (lang & 0x80000000u) || (uint64_t)im->rsrc_off + lang + 16 > im->size)
        return NULL;
    return im->data + im->rsrc_off + lang;
}

static int owns(const struct image *im, const unsigned char *p)
{
    return im && p >= im->data && p + 16 <= im->data + im->size;
}

const unsigned char *LoadResource(intptr_t hModule, const unsigned char *hResInfo)
{
    struct image *im = image_of(hModule);
    uint32_t off;
    if (!owns(im, hResInfo))
        return NULL;
    off = rva_to_off(im, rd32(hResInfo), rd32(hResInfo + 4));
    return off ? im->data + off : NULL;
}

const unsigned char *LockResource(const unsigned char *hResData)
{
    return hResData;
}

int SizeofResource(intptr_t hModule, const unsigned char *hResInfo)
{
    struct image *im = image_of(hModule);
    return owns(im, hResInfo) ? (int)rd32(hResInfo + 4) : 0;
}

int FreeResource(const unsigned char *hResData)
{
    (void)hResData;
    return 0;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

static unsigned copy_out(const char *value, char *out, unsigned size)
{
    size_t n = strlen(value);
    if (!out || size == 0)
        return 0;
    if (n > size - 1)
        n = size - 1;
    memcpy(out, value, n);
    out[n] = 0;
    return (unsigned)n;
}

/* The value of key in [section] (names without case, surrounding blanks and one pair of quotes dropped),
   else the default; cut to size - 1 characters. Returns the characters copied. */
unsigned GetPrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpDefault,
                                 char *lpReturnedString, unsigned nSize, const char *lpFileName)
{
    FILE *f;
    char line[4096];
    int in_section = 0;
    const char *def = lpDefault ? lpDefault : "";

    if (!lpAppName || !lpKeyName || !lpFileName || !(f = fopen(lpFileName, "r")))
        return copy_out(def, lpReturnedString, nSize);
    while (fgets(line, sizeof line, f)) {
        char *s = line, *eq;
        if ((unsigned char)s[0] == 0xEF && (unsigned char)s[1] == 0xBB && (unsigned char)s[2] == 0xBF)
            s += 3;
        s = trim(s);
        if (*s == '[') {
            char *close = strchr(s, ']');
            if (close) {
                *close = 0;
                in_section = strcasecmp(trim(s + 1), lpAppName) == 0;
            }
            continue;
        }
        if (!in_section || *s == ';' || !(eq = strchr(s, '=')))
            continue;
        *eq = 0;
        if (strcasecmp(trim(s), lpKeyName) == 0) {
            char *v = trim(eq + 1);
            size_t n = strlen(v);
            unsigned r;
            if (n >= 2 && ((v[0] == '"' && v[n - 1] == '"') || (v[0] == '\'' && v[n - 1] == '\''))) {
                v[n - 1] = 0;
                v++;
            }
            r = copy_out(v, lpReturnedString, nSize);
            fclose(f);
            return r;
        }
    }
    fclose(f);
    return copy_out(def, lpReturnedString, nSize);
}
