/* Stand-in for the Windows functions that CyvebexIE's NativeMethods imports from user32, kernel32,
 * wininet and urlmon, built as libuser32.so, libkernel32.so, libwininet.so and liburlmon.so.
 * There are no Win32 windows here: window queries find none. Cookies set are the cookies got,
 * for the life of the process. */
#define _XOPEN_SOURCE 700
#define _DEFAULT_SOURCE
#include <string.h>
#include <stdlib.h>
#include <time.h>
#include <unistd.h>

typedef struct { int left, top, right, bottom; } RECT;

void *GetParent(void *hwnd) { return 0; }
void *FindWindowEx(void *parent, void *after, const char *cls, const char *title) { return 0; }
int GetWindowRect(void *hwnd, RECT *rect) { return 0; }
int ReleaseCapture(void) { return 1; }
int SendMessage(void *hwnd, int msg, int wparam, int lparam) { return 0; }
void *GetForegroundWindow(void) { return 0; }
unsigned GetCurrentProcessId(void) { return (unsigned)getpid(); }
unsigned GetWindowThreadProcessId(void *hwnd, unsigned *pid) { if (pid) *pid = (unsigned)getpid(); return 0; }
int SetWindowPos(void *hwnd, int after, int x, int y, int cx, int cy, int flags) { return 0; }
int ShowWindow(void *hwnd, int cmd) { return 0; }
int CoInternetSetFeatureEnabled(int feature, int flags, int enable) { return 0; }

#define MAXC 256
static struct { char host[256]; char name[256]; char value[2048]; } jar[MAXC];
static int count;

static void host_of(const char *url, char *host)
{
    const char *p = strstr(url, "://");
    p = p ? p + 3 : url;
    size_t n = strcspn(p, "/:?#");
    if (n > 255) n = 255;
    memcpy(host, p, n);
    host[n] = 0;
}

static int expired(const char *data)
{
    const char *e = strstr(data, "expires=");
    struct tm tm;
    if (!e) return 0;
    memset(&tm, 0, sizeof tm);
    if (!strptime(e + 8, "%a, %d-%b-%Y %H:%M:%S", &tm) && !strptime(e + 8, "%a, %d %b %Y %H:%M:%S", &tm)) return 0;
    return timegm(&tm) < time(0);
}

int InternetSetCookie(const char *url, const char *name, const char *data)
{
    char host[256], cname[256], value[2048];
    int i;
    if (!url || !data) return 0;
    host_of(url, host);
    if (name) { strncpy(cname, name, 255); cname[255] = 0; strncpy(value, data, 2047); }
    else {
        size_t n = strcspn(data, "=");
        if (n > 255) n = 255;
        memcpy(cname, data, n); cname[n] = 0;
        strncpy(value, data[n] ? data + n + 1 : "", 2047);
    }
    value[2047] = 0;
    value[strcspn(value, ";")] = 0;
    for (i = 0; i < count; i++)
        if (!strcmp(jar[i].host, host) && !strcmp(jar[i].name, cname)) break;
    if (expired(data)) {
        if (i < count) jar[i] = jar[--count];
        return 1;
    }
    if (i == count) { if (count == MAXC) return 0; count++; }
    strcpy(jar[i].host, host); strcpy(jar[i].name, cname); strcpy(jar[i].value, value);
    return 1;
}

int InternetGetCookie(const char *url, const char *name, char *data, int *size)
{
    char host[256], out[8192] = "";
    int i;
    host_of(url, host);
    for (i = 0; i < count; i++) {
        size_t hl = strlen(host), cl = strlen(jar[i].host);
        int match = hl >= cl && !strcmp(host + hl - cl, jar[i].host) && (hl == cl || host[hl - cl - 1] == '.');
        if (!match || (name && strcmp(name, jar[i].name))) continue;
        if (strlen(out) + strlen(jar[i].name) + strlen(jar[i].value) + 3 >= sizeof out) break;
        if (out[0]) strcat(out, "; ");
        strcat(out, jar[i].name); strcat(out, "="); strcat(out, jar[i].value);
    }
    if (!out[0]) return 0;
    if (!data || *size <= (int)strlen(out)) { *size = (int)strlen(out) + 1; return 0; }
    strcpy(data, out);
    *size = (int)strlen(out);
    return 1;
}
