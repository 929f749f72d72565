/*
 * Stand-in for wtsapi32.dll, the Windows session API that the Media Center status sink asks which
 * session it runs in. This machine has one local session, number 1, and every process runs in it.
 * Only the session id (WTSSessionId) can be queried; WTSFreeMemory frees what the query returned.
 */
#include <stdlib.h>

#define WTS_CURRENT_SESSION (-1)
#define WTS_SESSION_ID 4
#define LOCAL_SESSION 1

int WTSQuerySessionInformation(void *server, int session, int info_class, void **buffer, unsigned *bytes)
{
    int *id;
    if (info_class != WTS_SESSION_ID || (session != WTS_CURRENT_SESSION && session != LOCAL_SESSION))
        return 0;
    id = malloc(sizeof *id);
    *id = LOCAL_SESSION;
    *buffer = id;
    *bytes = sizeof *id;
    return 1;
}

void WTSFreeMemory(void *memory)
{
    free(memory);
}

/* kernel32's WTSGetActiveConsoleSessionId: the local session is the console's. */
int WTSGetActiveConsoleSessionId(void)
{
    return LOCAL_SESSION;
}
