/* Stand-in for the INI calls of the Windows kernel32 (libkernel32.so, found by Mono for
 * [DllImport("kernel32")]): GetPrivateProfileString and WritePrivateProfileString over real INI files
 * ([section] lines and key=value lines, names matched without regard to case). Only the calls with a
 * section, a key and a value are served; that is how 004_nsDBView's cIniFile calls them. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* the file's text, or an empty string when there is no file; the caller frees it */
static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    long size = 0;
    char *text;
    if (f && fseek(f, 0, SEEK_END) == 0) size = ftell(f), rewind(f);
    text = calloc(size + 1, 1);
    if (f) { size = fread(text, 1, size, f); fclose(f); text[size] = 0; }
    return text;
}

/* the next line of text from *at: start and length without the line end, or -1 at the end */
static int next_line(const char **at, const char **start)
{
    const char *end;
    if (!**at) return -1;
    *start = *at;
    end = strchr(*at, '\n');
    if (!end) end = *at + strlen(*at);
    *at = *end ? end + 1 : end;
    while (end > *start && (end[-1] == '\r')) end--;
    return (int)(end - *start);
}

/* skips blanks on both sides of [*s, *s + *n) */
static void trim(const char **s, int *n)
{
    while (*n > 0 && isspace((unsigned char)**s)) (*s)++, (*n)--;
    while (*n > 0 && isspace((unsigned char)(*s)[*n - 1])) (*n)--;
}

static int same(const char *s, int n, const char *name)
{
    return (int)strlen(name) == n && strncasecmp(s, name, n) == 0;
}

/* is the line "[section]" (returns 1), another section (returns 2), or none (0) */
static int section_line(const char *s, int n, const char *section)
{
    trim(&s, &n);
    if (n < 2 || s[0] != '[' || s[n - 1] != ']') return 0;
    s++, n -= 2;
    trim(&s, &n);
    return same(s, n, section) ? 1 : 2;
}

/* the value of the line "key=value" in *value, or 0 when the line is not that key */
static int key_line(const char *s, int n, const char *key, const char **value, int *value_n)
{
    const char *eq = memchr(s, '=', n), *name = s;
    int name_n = eq ? (int)(eq - s) : 0;
    if (!eq) return 0;
    trim(&name, &name_n);
    if (!same(name, name_n, key)) return 0;
    *value = eq + 1;
    *value_n = (int)(s + n - *value);
    return 1;
}

/* finds key in section: the line where the key is (or 0), and the end of the section's last line */
static const char *find(const char *text, const char *section, const char *key, int *value_n,
                        const char **key_start, const char **key_end, const char **section_end)
{
    const char *at = text, *line, *value;
    int n, in = 0;
    *key_start = *key_end = *section_end = 0;
    while ((n = next_line(&at, &line)) >= 0)
    {
        int kind = section_line(line, n, section);
        if (kind) { in = kind == 1; if (in) *section_end = at; continue; }
        if (!in) continue;
        if (n > 0) *section_end = at;
        if (!*key_start && key_line(line, n, key, &value, value_n))
        {
            *key_start = line, *key_end = at;
            return value;
        }
    }
    return 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char *text = read_file(path);
    const char *key_start, *key_end, *section_end;
    int n;
    const char *value = find(text, section, key, &n, &key_start, &key_end, &section_end);
    if (value)
        trim(&value, &n);
    else
    {
        value = def ? def : "";
        n = (int)strlen(value);
    }
    if (size <= 0) { free(text); return 0; }
    if (n > size - 1) n = size - 1;
    memcpy(ret, value, n);
    ret[n] = 0;
    free(text);
    return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = read_file(path);
    const char *key_start, *key_end, *section_end, *rest;
    const char *head_end;
    int n;
    FILE *f;
    find(text, section, key, &n, &key_start, &key_end, &section_end);
    f = fopen(path, "wb");
    if (!f) { free(text); return 0; }
    if (key_start)                      /* the key's line is replaced */
        head_end = key_start, rest = key_end;
    else if (section_end)               /* the key is added after the section's last line */
        head_end = rest = section_end;
    else                                /* a new section at the end */
        head_end = rest = text + strlen(text);
    fwrite(text, 1, head_end - text, f);
    if (head_end > text && head_end[-1] != '\n') fputs("\r\n", f);
    if (!key_start && !section_end) fprintf(f, "[%s]\r\n", section);
    fprintf(f, "%s=%s\r\n", key, value);
    fputs(rest, f);
    free(text);
    return fclose(f) == 0;
}
