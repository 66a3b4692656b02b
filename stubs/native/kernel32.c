/* Stand-in for the Windows kernel32.dll entry points that MessageObject imports
 * (SSLHelper: LoadLibrary, GetProcAddress; TimeHelper: GetSystemDefaultLCID, SetLocaleInfoA).
 * LoadLibrary and GetProcAddress hand on to dlopen and dlsym; the locale formats are kept for
 * this process. Built by MessageObject.csproj with gcc into libkernel32.so. */
#include <dlfcn.h>
#include <stddef.h>
#include <string.h>

#define LOCALE_SSHORTDATE 0x001F
#define LOCALE_SLONGDATE 0x0020
#define LOCALE_STIME 0x1003

static char short_date[80], long_date[80], time_format[80];

void *LoadLibrary(const char *file_name)
{
    return dlopen(file_name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *proc_name)
{
    return module == NULL ? NULL : dlsym(module, proc_name);
}

int GetSystemDefaultLCID(void)
{
    return 0x0409;
}

int SetLocaleInfoA(int locale, int lc_type, const char *lc_data)
{
    char *target;
    switch (lc_type) {
    case LOCALE_SSHORTDATE: target = short_date; break;
    case LOCALE_SLONGDATE: target = long_date; break;
    case LOCALE_STIME: target = time_format; break;
    default: return 0;
    }
    if (lc_data == NULL || strlen(lc_data) >= sizeof short_date)
        return 0;
    strcpy(target, lc_data);
    return 1;
}
