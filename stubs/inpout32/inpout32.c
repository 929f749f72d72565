/*
 * Stand-in for inpout32.dll, the parallel port driver, with an HD44780 LCD controller wired to the
 * port the way the HD44780 writer drives it: the data port (the port's base) carries the byte, the
 * control port (base + 2) carries RS in bit 2 and an inverted E in bit 0, and the controller takes the byte
 * when E falls. It keeps what the controller was told (DDRAM, CGRAM, display on/off) and after
 * every byte rewrites the screen file, $INPOUT32_SCREEN or /tmp/inpout32.screen:
 *   display on|off
 *   row 0: <text>        (20 characters from each row's start; codes below 32 as \N)
 *   row 1: <text>
 *   char N: <8 hex bytes> (the custom characters in CGRAM)
 *   instructions: <count>
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int control = 0x01, instructions = 0;
static unsigned char data, ddram[128], cgram[64], address, in_cgram, display_on;

static void dump(void)
{
    /* Written beside the screen file and renamed over it, so a reader never sees half a screen. */
    const char *path = getenv("INPOUT32_SCREEN");
    char temp[4096];
    FILE *f;
    path = path ? path : "/tmp/inpout32.screen";
    snprintf(temp, sizeof temp, "%s.tmp", path);
    if (!(f = fopen(temp, "w")))
        return;
    fprintf(f, "display %s\n", display_on ? "on" : "off");
    for (int row = 0; row < 2; row++) {
        fprintf(f, "row %d: ", row);
        for (int i = 0; i < 20; i++) {
            unsigned char c = ddram[row * 0x40 + i];
            if (c < 32)
                fprintf(f, "\\%d", c);
            else
                fputc(c, f);
        }
        fputc('\n', f);
    }
    for (int n = 0; n < 8; n++) {
        fprintf(f, "char %d:", n);
        for (int i = 0; i < 8; i++)
            fprintf(f, " %02x", cgram[n * 8 + i]);
        fputc('\n', f);
    }
    fprintf(f, "instructions: %d\n", instructions);
    fclose(f);
    rename(temp, path);
}

static void take(int is_data, unsigned char b)
{
    if (is_data) {
        if (in_cgram)
            cgram[address++ & 63] = b;
        else
            ddram[address++ & 127] = b;
    } else {
        instructions++;
        if (b & 0x80) {
            in_cgram = 0;
            address = b & 0x7f;
        } else if (b & 0x40) {
            in_cgram = 1;
            address = b & 0x3f;
        } else if (b & 0x08) {
            display_on = (b & 0x04) != 0;
        } else if (b == 0x01) {
            memset(ddram, ' ', sizeof ddram);
            address = 0;
            in_cgram = 0;
        } else if ((b & 0xfe) == 0x02) {
            address = 0;
            in_cgram = 0;
        }
    }
    dump();
}

void Out32(int port, int value)
{
    /* A parallel port's base (0x378, 0x278, 0x3BC) is the data port; base + 2 is the control port. */
    if ((port & 3) == 0) {
        data = (unsigned char)value;
    } else if ((port & 3) == 2) {
        if ((control & 0x01) == 0 && (value & 0x01) != 0)
            take((value & 0x04) != 0, data);
        control = value;
    }
}

int Inp32(int port)
{
    return (port & 3) == 0 ? data : (port & 3) == 2 ? control : 0;
}
