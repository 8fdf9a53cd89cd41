/*
 * Stand-in for kernel32's private-profile (ini file) functions, for Mono on Linux.
 * IniFile (src/Common/IniFile.cs) imports GetPrivateProfileString, WritePrivateProfileString,
 * GetPrivateProfileSection and WritePrivateProfileSection from "kernel32"/"kernel32.dll"; Linux has
 * no kernel32, so the build compiles this file with gcc into libkernel32.so beside the test output,
 * where Mono finds it for both names. On Windows the real kernel32 is used and this file is not built.
 * Semantics follow Windows: the default value when a key is missing, the file/section/key created on
 * write, a key replaced in place, a null value deleting the key and a null key deleting the section,
 * section and key names compared case-insensitively. Strings are UTF-8 (Mono marshals both ANSI and
 * Auto strings as UTF-8 on Linux); lengths are counted in bytes.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

typedef struct { char **line; int count; int bom; } ini_t;

static char *dup_range(const char *s, size_t n)
{
    char *r = malloc(n + 1);
    memcpy(r, s, n);
    r[n] = 0;
    return r;
}

/* Windows paths from the program (backslashes) are taken as Linux paths. */
static char *fix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

static void add_line(ini_t *ini, int at, char *text)
{
    ini->line = realloc(ini->line, sizeof(char *) * (ini->count + 1));
    memmove(ini->line + at + 1, ini->line + at, sizeof(char *) * (ini->count - at));
    ini->line[at] = text;
    ini->count++;
}

static void remove_lines(ini_t *ini, int from, int to)
{
    int i;
    for (i = from; i < to; i++) free(ini->line[i]);
    memmove(ini->line + from, ini->line + to, sizeof(char *) * (ini->count - to));
    ini->count -= to - from;
}

static void load(const char *path, ini_t *ini)
{
    char *file = fix_path(path), *data = NULL, *p, *end;
    FILE *f = fopen(file, "rb");
    long size = 0;
    ini->line = NULL; ini->count = 0; ini->bom = 0;
    free(file);
    if (!f) return;
    fseek(f, 0, SEEK_END); size = ftell(f); fseek(f, 0, SEEK_SET);
    data = malloc(size + 1);
    size = (long)fread(data, 1, size, f);
    fclose(f);
    data[size] = 0;
    p = data; end = data + size;
    if (size >= 3 && memcmp(p, "\xEF\xBB\xBF", 3) == 0) { ini->bom = 1; p += 3; }
    while (p < end) {
        char *nl = memchr(p, '\n', end - p);
        size_t n = (nl ? nl : end) - p;
        if (n > 0 && p[n - 1] == '\r') n--;
        add_line(ini, ini->count, dup_range(p, n));
        p = nl ? nl + 1 : end;
    }
    free(data);
}

static int save(const char *path, ini_t *ini)
{
    char *file = fix_path(path);
    FILE *f = fopen(file, "wb");
    int i;
    free(file);
    if (!f) return 0;
    if (ini->bom) fputs("\xEF\xBB\xBF", f);
    for (i = 0; i < ini->count; i++) { fputs(ini->line[i], f); fputs("\r\n", f); }
    return fclose(f) == 0;
}

static void release(ini_t *ini)
{
    remove_lines(ini, 0, ini->count);
    free(ini->line);
}

/* Trimmed copy of s[0..n). */
static char *trim(const char *s, size_t n)
{
    while (n > 0 && isspace((unsigned char)*s)) { s++; n--; }
    while (n > 0 && isspace((unsigned char)s[n - 1])) n--;
    return dup_range(s, n);
}

/* Section name of a "[name]" line, or NULL. */
static char *section_name(const char *line)
{
    char *t = trim(line, strlen(line)), *close, *r = NULL;
    if (t[0] == '[' && (close = strchr(t, ']')) != NULL) r = trim(t + 1, close - t - 1);
    free(t);
    return r;
}

/* Key name of a "key=value" line, or NULL for comments and other lines. */
static char *key_name(const char *line)
{
    const char *eq = strchr(line, '=');
    char *t = trim(line, strlen(line));
    int comment = t[0] == ';' || t[0] == '[';
    free(t);
    return (eq && !comment) ? trim(line, eq - line) : NULL;
}

/* Index of the header line of section app, -1 if missing; *end gets the index after its last line. */
static int find_section(ini_t *ini, const char *app, int *end)
{
    int i, start = -1;
    for (i = 0; i < ini->count; i++) {
        char *name = section_name(ini->line[i]);
        if (name) {
            if (start >= 0) { free(name); break; }
            if (strcasecmp(name, app) == 0) start = i;
            free(name);
        }
    }
    *end = i;
    return start;
}

static int find_key(ini_t *ini, int start, int end, const char *key)
{
    int i;
    for (i = start + 1; i < end; i++) {
        char *name = key_name(ini->line[i]);
        int same = name && strcasecmp(name, key) == 0;
        free(name);
        if (same) return i;
    }
    return -1;
}

/* Copies the NUL-separated list in list[0..len) (each item NUL-terminated) into buf, double-NUL
   terminated; returns the length written less the final NUL, or size - 2 when cut short. */
static unsigned int copy_list(const char *list, size_t len, char *buf, unsigned int size)
{
    if (size < 2) { if (size) buf[0] = 0; return 0; }
    if (len + 1 > size) {
        memcpy(buf, list, size - 2);
        buf[size - 2] = 0; buf[size - 1] = 0;
        return size - 2;
    }
    memcpy(buf, list, len);
    buf[len] = 0;
    if (len == 0 && size > 1) buf[1] = 0;
    return (unsigned int)len;
}

static void append(char **list, size_t *len, const char *item)
{
    size_t n = strlen(item) + 1;
    *list = realloc(*list, *len + n + 1);
    memcpy(*list + *len, item, n);
    *len += n;
}

unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def,
                                     char *buf, unsigned int size, const char *path)
{
    ini_t ini;
    char *value = NULL, *list = NULL;
    size_t len = 0, n;
    int start, end, i;
    unsigned int result;
    load(path, &ini);
    if (app == NULL || key == NULL) {
        /* Names of all sections, or of all keys in section app. */
        if (app == NULL) {
            for (i = 0; i < ini.count; i++) {
                char *name = section_name(ini.line[i]);
                if (name) { append(&list, &len, name); free(name); }
            }
        } else if ((start = find_section(&ini, app, &end)) >= 0) {
            for (i = start + 1; i < end; i++) {
                char *name = key_name(ini.line[i]);
                if (name) { append(&list, &len, name); free(name); }
            }
        }
        result = copy_list(list ? list : "", len, buf, size);
        free(list);
        release(&ini);
        return result;
    }
    if ((start = find_section(&ini, app, &end)) >= 0 && (i = find_key(&ini, start, end, key)) >= 0) {
        const char *eq = strchr(ini.line[i], '=') + 1;
        value = trim(eq, strlen(eq));
        n = strlen(value);
        if (n >= 2 && (value[0] == '"' || value[0] == '\'') && value[n - 1] == value[0]) {
            memmove(value, value + 1, n - 2);
            value[n - 2] = 0;
        }
    } else {
        const char *d = def ? def : "";
        n = strlen(d);
        while (n > 0 && d[n - 1] == ' ') n--;
        value = dup_range(d, n);
    }
    release(&ini);
    if (size == 0) { free(value); return 0; }
    n = strlen(value);
    if (n > size - 1) n = size - 1;
    memcpy(buf, value, n);
    buf[n] = 0;
    free(value);
    return (unsigned int)n;
}

long WritePrivateProfileString(const char *app, const char *key, const char *value, const char *path)
{
    ini_t ini;
    int start, end, i, ok;
    char *line;
    if (app == NULL) return 0;
    load(path, &ini);
    start = find_section(&ini, app, &end);
    if (key == NULL) {
        /* A null key deletes the whole section. */
        if (start >= 0) remove_lines(&ini, start, end);
    } else if (value == NULL) {
        /* A null value deletes the key. */
        if (start >= 0 && (i = find_key(&ini, start, end, key)) >= 0) remove_lines(&ini, i, i + 1);
    } else {
        line = malloc(strlen(key) + strlen(value) + 2);
        sprintf(line, "%s=%s", key, value);
        if (start < 0) {
            char *header = malloc(strlen(app) + 3);
            sprintf(header, "[%s]", app);
            add_line(&ini, ini.count, header);
            add_line(&ini, ini.count, line);
        } else if ((i = find_key(&ini, start, end, key)) >= 0) {
            free(ini.line[i]);
            ini.line[i] = line;
        } else {
            /* After the section's last non-blank line. */
            while (end > start + 1 && ini.line[end - 1][strspn(ini.line[end - 1], " \t")] == 0) end--;
            add_line(&ini, end, line);
        }
    }
    ok = save(path, &ini);
    release(&ini);
    return ok;
}

unsigned int GetPrivateProfileSection(const char *app, char *buf, unsigned int size, const char *path)
{
    ini_t ini;
    char *list = NULL;
    size_t len = 0;
    int start, end, i;
    unsigned int result;
    load(path, &ini);
    if ((start = find_section(&ini, app, &end)) >= 0) {
        for (i = start + 1; i < end; i++) {
            char *t = trim(ini.line[i], strlen(ini.line[i]));
            if (t[0] && t[0] != ';') append(&list, &len, t);
            free(t);
        }
    }
    result = copy_list(list ? list : "", len, buf, size);
    free(list);
    release(&ini);
    return result;
}

int WritePrivateProfileSection(const char *app, const char *items, const char *path)
{
    ini_t ini;
    int start, end, at, ok;
    const char *p;
    load(path, &ini);
    start = find_section(&ini, app, &end);
    if (items == NULL) {
        /* A null string deletes the section. */
        if (start >= 0) remove_lines(&ini, start, end);
    } else {
        if (start < 0) {
            char *header = malloc(strlen(app) + 3);
            sprintf(header, "[%s]", app);
            add_line(&ini, ini.count, header);
            start = ini.count - 1;
        } else {
            remove_lines(&ini, start + 1, end);
        }
        /* items is a list of "key=value" strings, each NUL-terminated, ended by an empty one. */
        for (p = items, at = start + 1; *p; p += strlen(p) + 1) add_line(&ini, at++, strdup(p));
    }
    ok = save(path, &ini);
    release(&ini);
    return ok;
}
