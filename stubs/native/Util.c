/*
 * Stand-in for the host's native Util.dll, which tells the menu which plug-ins and properties the
 * installed product supports. Its answers are this stand-in's settings, read from the environment
 * at each call:
 *   UTIL_SUPPORT_PLUGINS     plug-in names, comma-separated (GetSupportPlugin)
 *   UTIL_SUPPORT_PROPERTIES  plugin:property pairs, comma-separated (IsSupportProperty)
 *   UTIL_IT_VERSION          1 for the IT version (JudgeITVersion)
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int listed(const char *setting, const char *item)
{
    const char *list = getenv(setting);
    size_t n = strlen(item);
    while (list && *list) {
        const char *end = strchr(list, ',');
        size_t len = end ? (size_t)(end - list) : strlen(list);
        if (len == n && strncmp(list, item, n) == 0) return 1;
        list = end ? end + 1 : NULL;
    }
    return 0;
}

int GetSupportPlugin(const char *plugin) { return listed("UTIL_SUPPORT_PLUGINS", plugin); }

int JudgeITVersion(void) { const char *v = getenv("UTIL_IT_VERSION"); return v && strcmp(v, "1") == 0; }

int IsSupportProperty(const char *plugin, const char *property)
{
    char pair[512];
    snprintf(pair, sizeof pair, "%s:%s", plugin, property);
    return listed("UTIL_SUPPORT_PROPERTIES", pair);
}
