/* Stand-in for the one kernel32 entry point that Mono on Linux lacks and AutoUpgrade (001) calls:
   GetPrivateProfileString reads a value from an ini file's [section]. Built into libkernel32.so (stubs/native/native.targets). */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <stdint.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

static long copy_out(const char *value, char *out, int size)
{
    if (size <= 0) return 0;
    strncpy(out, value ? value : "", size - 1);
    out[size - 1] = 0;
    return (long)strlen(out);
}

/* Mono marshals the C# strings as UTF-8 char* and the StringBuilder as a char buffer of 'size' bytes. */
int64_t GetPrivateProfileString(const char *section, const char *key, const char *def,
                                char *out, int size, const char *file)
{
    char line[4096];
    char path[4096], *p;
    int in_section = 0;
    FILE *f;
    if (!file) return copy_out(def, out, size);
    /* Windows callers join paths with backslashes; MONO_IOMAP does not reach native code, so map them here. */
    strncpy(path, file, sizeof path - 1);
    path[sizeof path - 1] = 0;
    for (p = path; *p; p++) if (*p == '\\') *p = '/';
    f = fopen(path, "r");
    if (!f) return copy_out(def, out, size);
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line), *eq;
        if (*s == '[') {
            char *end = strchr(s, ']');
            if (end) *end = 0;
            in_section = section && strcasecmp(trim(s + 1), section) == 0;
        } else if (in_section && *s != ';' && (eq = strchr(s, '=')) != NULL) {
            *eq = 0;
            if (key && strcasecmp(trim(s), key) == 0) {
                fclose(f);
                return copy_out(trim(eq + 1), out, size);
            }
        }
    }
    fclose(f);
    return copy_out(def, out, size);
}
