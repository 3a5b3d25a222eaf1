/* Stand-in for the one Windows API function of kernel32 the program calls, GetPrivateProfileString
 * (CALDEZO.Lock_BenZhi_V10): a small working replacement that reads an INI file. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = 0;
    return s;
}

/* Copies the value of lpKeyName in [lpAppName] of the INI file lpFileName, else lpDefault, into the
 * nSize bytes at lpReturnedString, cut to fit; answers the characters copied. */
int GetPrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpDefault,
                            char *lpReturnedString, int nSize, const char *lpFileName)
{
    char line[1024], *s, *eq;
    const char *value = lpDefault ? lpDefault : "";
    int inSection = 0;
    FILE *f = fopen(lpFileName, "r");
    if (f) {
        while (fgets(line, sizeof line, f)) {
            s = trim(line);
            if (*s == '[') {
                s[strcspn(s, "]")] = 0;
                inSection = strcasecmp(trim(s + 1), lpAppName) == 0;
            } else if (inSection && (eq = strchr(s, '=')) != NULL) {
                *eq = 0;
                if (strcasecmp(trim(s), lpKeyName) == 0) {
                    value = trim(eq + 1);
                    break;
                }
            }
        }
    }
    if (nSize > 0)
        snprintf(lpReturnedString, nSize, "%s", value);
    if (f)
        fclose(f);
    return nSize > 0 ? (int)strlen(lpReturnedString) : 0;
}
