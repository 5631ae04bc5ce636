/* A stand-in for the native library Zallelia.Ecosystems.Steam.External (the bridge to Steam) that SteamAPI calls:
   no Steam client, no account; it keeps the achievements set in this run in memory. */
#include <stdint.h>
#include <string.h>

#define MAX_ACHIEVEMENTS 256
#define MAX_ID 128

typedef void (*log_function)(const char *);

static log_function print_log, print_warning, print_error;
static int initialized, stats_received, count;
static char achievements[MAX_ACHIEVEMENTS][MAX_ID];

static int find(const char *id)
{
    for (int i = 0; i < count; i++)
        if (strcmp(achievements[i], id) == 0) return i;
    return -1;
}

void ExternalSetLogFunctions(log_function log, log_function warning, log_function error)
{
    print_log = log; print_warning = warning; print_error = error;
}

int ExternalInitSteam(void) { initialized = 1; return 1; }
int ExternalIsInitialized(void) { return initialized; }
int ExternalRequestStats(void) { stats_received = initialized; return initialized; }
int ExternalHasAchievements(void) { return stats_received; }

int ExternalSetAchievement(const char *id)
{
    if (!stats_received || strlen(id) >= MAX_ID) return 0;
    if (find(id) >= 0) return 1;
    if (count == MAX_ACHIEVEMENTS) return 0;
    strcpy(achievements[count++], id);
    return 1;
}

int ExternalGetAchievement(const char *id) { return stats_received && find(id) >= 0; }

int ExternalClearAchievement(const char *id)
{
    int i = find(id);
    if (!stats_received || i < 0) return 0;
    memmove(achievements[i], achievements[i + 1], (size_t)(count - i - 1) * MAX_ID);
    count--;
    return 1;
}

int ExternalResetAllStats(void) { count = 0; return stats_received; }
void ExternalActivateGameOverlay(const char *overlay) { (void)overlay; }
void ExternalActivateGameOverlayToWebPage(const char *url) { (void)url; }
int ExternalIsOverlayEnabled(void) { return 0; }
/* no store behind it: no app is owned */
int ExternalIsSubscribedApp(uint32_t app_id) { (void)app_id; return 0; }
uint64_t ExternalGet64BitAccountID(void) { return 0; }
uint64_t ExternalGetStaticAccountKey(void) { return 0; }
void ExternalUpdateSteam(void) {}
void ExternalShutdownSteam(void) { initialized = 0; stats_received = 0; }
