/* Native stand-in for the iOS background-location plug-in: keeps what the game hands it (started or
 * stopped, user ID, token), prints a line for each call, and lets a test read that state back.
 * Built as lib__Internal.so, which .NET on Linux loads for DllImport("__Internal"). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int running;
static char *user_id;
static char *token;

static void keep(char **slot, const char *value)
{
    free(*slot);
    *slot = value ? strdup(value) : NULL;
}

void startLocationService(void)
{
    running = 1;
    printf("[iOS plug-in] background location started\n");
    fflush(stdout);
}

void stopLocationService(void)
{
    running = 0;
    printf("[iOS plug-in] background location stopped\n");
    fflush(stdout);
}

void authWithFirebase(const char *strToken)
{
    keep(&token, strToken);
    printf("[iOS plug-in] token received (%zu characters)\n", strlen(strToken));
    fflush(stdout);
}

void setUserID(const char *strUserID)
{
    keep(&user_id, strUserID);
    printf("[iOS plug-in] user ID %s\n", strUserID);
    fflush(stdout);
}

/* Read back by the tests. */
int bglocation_running(void)
{
    return running;
}

const char *bglocation_user_id(void)
{
    return user_id;
}

const char *bglocation_token(void)
{
    return token;
}
