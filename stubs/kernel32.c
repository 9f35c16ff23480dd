/*
 * Stand-in for Windows' kernel32 under Mono: only WritePrivateProfileString and
 * GetPrivateProfileString, the two calls that CM_Ini makes for cl_env.ini.
 * It reads and writes a plain ini file ([Section], Key=Value; names compared
 * without case), accepts the backslash path that CM_Ini builds, and is built
 * into libkernel32.so beside VeldeRel.exe, where Mono finds it.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_LINES 4096
#define LINE_LEN 2048

/* バックスラッシュを / に置き換えたパス */
static void to_unix_path(const char *src, char *dst, size_t size)
{
    size_t i;
    for (i = 0; src[i] != '\0' && i + 1 < size; i++) {
        dst[i] = (src[i] == '\\') ? '/' : src[i];
    }
    dst[i] = '\0';
}

/* 前後の空白を除いた部分 (文字列を書き換える) */
static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) {
        s++;
    }
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) {
        *--end = '\0';
    }
    return s;
}

/* 行がセクション見出しならその名前、違えば NULL (buf に書く) */
static const char *section_name(const char *line, char *buf)
{
    char *close;
    strncpy(buf, line, LINE_LEN - 1);
    buf[LINE_LEN - 1] = '\0';
    char *s = trim(buf);
    if (*s != '[' || (close = strchr(s, ']')) == NULL) {
        return NULL;
    }
    *close = '\0';
    return trim(s + 1);
}

/* 行が key=value ならキーを返し、value に値を指す (buf に書く) */
static const char *key_of(const char *line, char *buf, char **value)
{
    char *eq;
    strncpy(buf, line, LINE_LEN - 1);
    buf[LINE_LEN - 1] = '\0';
    if ((eq = strchr(buf, '=')) == NULL) {
        return NULL;
    }
    *eq = '\0';
    *value = trim(eq + 1);
    return trim(buf);
}

/* ファイルを行に読み込む。ファイルが無ければ 0 行 */
static int read_lines(const char *path, char **lines)
{
    char buf[LINE_LEN];
    int n = 0;
    FILE *fp = fopen(path, "r");
    if (fp == NULL) {
        return 0;
    }
    while (n < MAX_LINES && fgets(buf, sizeof(buf), fp) != NULL) {
        buf[strcspn(buf, "\r\n")] = '\0';
        lines[n++] = strdup(buf);
    }
    fclose(fp);
    return n;
}

static void free_lines(char **lines, int n)
{
    while (n > 0) {
        free(lines[--n]);
    }
}

int GetPrivateProfileString(const char *app, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    char path[LINE_LEN], buf[LINE_LEN];
    char *lines[MAX_LINES];
    char *value = NULL;
    const char *name, *found = def ? def : "";
    int i, n, in_section = 0;

    to_unix_path(file, path, sizeof(path));
    n = read_lines(path, lines);
    for (i = 0; i < n; i++) {
        if ((name = section_name(lines[i], buf)) != NULL) {
            in_section = strcasecmp(name, app) == 0;
        } else if (in_section && (name = key_of(lines[i], buf, &value)) != NULL
                   && strcasecmp(name, key) == 0) {
            found = value;
            break;
        }
    }
    if (size <= 0) {
        free_lines(lines, n);
        return 0;
    }
    strncpy(ret, found, (size_t)size - 1);
    ret[size - 1] = '\0';
    free_lines(lines, n);
    return (int)strlen(ret);
}

int WritePrivateProfileString(const char *app, const char *key, const char *str,
                              const char *file)
{
    char path[LINE_LEN], buf[LINE_LEN], entry[LINE_LEN];
    char *lines[MAX_LINES];
    char *value;
    const char *name;
    int i, n, section = -1, last = -1, replace = -1;
    FILE *fp;

    to_unix_path(file, path, sizeof(path));
    n = read_lines(path, lines);
    for (i = 0; i < n; i++) {
        if ((name = section_name(lines[i], buf)) != NULL) {
            if (section >= 0) {
                break;
            }
            if (strcasecmp(name, app) == 0) {
                section = last = i;
            }
        } else if (section >= 0 && trim(strcpy(buf, lines[i]))[0] != '\0') {
            last = i;
            if ((name = key_of(lines[i], buf, &value)) != NULL && strcasecmp(name, key) == 0) {
                replace = i;
            }
        }
    }
    if ((fp = fopen(path, "w")) == NULL) {
        free_lines(lines, n);
        return 0;
    }
    snprintf(entry, sizeof(entry), "%s=%s", key, str);
    for (i = 0; i < n; i++) {
        fprintf(fp, "%s\r\n", i == replace ? entry : lines[i]);
        if (i == last && replace < 0) {
            fprintf(fp, "%s\r\n", entry);
        }
    }
    if (section < 0) {
        fprintf(fp, "[%s]\r\n%s\r\n", app, entry);
    }
    fclose(fp);
    free_lines(lines, n);
    return 1;
}
