/*
 * Stand-in for the user32.dll calls the tray program makes while SageTV records: the shutdown
 * block of a window (ShutdownBlockReasonCreate/Destroy). There is no shutdown to block here; the
 * block is kept and written to $USER32_SHUTDOWN_BLOCK or /tmp/user32.shutdownblock: the window and
 * its reason while a block stands, an empty file once it is destroyed.
 */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>

static void write_block(void *window, const uint16_t *reason)
{
    const char *path = getenv("USER32_SHUTDOWN_BLOCK");
    FILE *f = fopen(path ? path : "/tmp/user32.shutdownblock", "w");
    if (!f)
        return;
    if (reason) {
        fprintf(f, "%p ", window);
        for (; *reason; reason++)
            fputc(*reason < 128 ? *reason : '?', f);
        fputc('\n', f);
    }
    fclose(f);
}

int ShutdownBlockReasonCreate(void *window, const uint16_t *reason)
{
    write_block(window, reason);
    return 1;
}

int ShutdownBlockReasonDestroy(void *window)
{
    write_block(window, NULL);
    return 1;
}
