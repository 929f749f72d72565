/*
 * Stand-in for an LCD Smartie display driver DLL: exports the DISPLAYDLL_* functions that Smartie
 * binds and keeps the screen it is given instead of driving a display. After every call it rewrites
 * the screen file, $LCDSMARTIE_SCREEN or /tmp/LcdSmartieDisplay.screen:
 *   size: <columns>x<rows> (from Init), start: <Init's parameter>
 *   backlight: on|off, brightness: N, contrast: N, done: 0|1
 *   row N: <text>          (rows and columns counted from 1, as SetPosition takes them;
 *                           codes below 32 as \N)
 *   char N: <8 hex bytes>  (the custom characters 1 to 8)
 * Custom character N is written to the screen as code N.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_ROWS 4
#define MAX_COLUMNS 40

static int columns, rows, x = 1, y = 1, backlight, brightness, contrast, done;
static char start[256];
static unsigned char screen[MAX_ROWS][MAX_COLUMNS], chars[9][8];

static void dump(void)
{
    /* Written beside the screen file and renamed over it, so a reader never sees half a screen. */
    const char *path = getenv("LCDSMARTIE_SCREEN");
    char temp[4096];
    FILE *f;
    path = path ? path : "/tmp/LcdSmartieDisplay.screen";
    snprintf(temp, sizeof temp, "%s.tmp", path);
    if (!(f = fopen(temp, "w")))
        return;
    fprintf(f, "size: %dx%d\nstart: %s\nbacklight: %s\nbrightness: %d\ncontrast: %d\ndone: %d\n",
            columns, rows, start, backlight ? "on" : "off", brightness, contrast, done);
    for (int r = 0; r < rows; r++) {
        fprintf(f, "row %d: ", r + 1);
        for (int c = 0; c < columns; c++) {
            if (screen[r][c] < 32)
                fprintf(f, "\\%d", screen[r][c]);
            else
                fputc(screen[r][c], f);
        }
        fputc('\n', f);
    }
    for (int n = 1; n <= 8; n++) {
        fprintf(f, "char %d:", n);
        for (int i = 0; i < 8; i++)
            fprintf(f, " %02x", chars[n][i]);
        fputc('\n', f);
    }
    fclose(f);
    rename(temp, path);
}

const char *DISPLAYDLL_DriverName(void)
{
    return "LcdWriter stand-in display";
}

const char *DISPLAYDLL_Usage(void)
{
    return "Any start parameter; the screen is kept in a file.";
}

const char *DISPLAYDLL_Init(unsigned char size_x, unsigned char size_y, const char *start_parameter, int *ok)
{
    columns = size_x < MAX_COLUMNS ? size_x : MAX_COLUMNS;
    rows = size_y < MAX_ROWS ? size_y : MAX_ROWS;
    snprintf(start, sizeof start, "%s", start_parameter ? start_parameter : "");
    memset(screen, ' ', sizeof screen);
    x = y = 1;
    done = 0;
    *ok = 1;
    dump();
    return "";
}

void DISPLAYDLL_Done(void)
{
    done = 1;
    dump();
}

void DISPLAYDLL_SetBacklight(int on)
{
    backlight = on;
    dump();
}

void DISPLAYDLL_SetContrast(unsigned char value)
{
    contrast = value;
    dump();
}

void DISPLAYDLL_SetBrightness(unsigned char value)
{
    brightness = value;
    dump();
}

void DISPLAYDLL_SetPosition(unsigned char column, unsigned char row)
{
    x = column;
    y = row;
}

/* The text ends at its terminating zero or at the end of the row. */
void DISPLAYDLL_Write(const unsigned char *text)
{
    for (; *text && y >= 1 && y <= rows && x >= 1 && x <= columns; text++, x++)
        screen[y - 1][x - 1] = *text;
    dump();
}

void DISPLAYDLL_CustomChar(unsigned char index, const unsigned char *bitmap)
{
    if (index >= 1 && index <= 8)
        memcpy(chars[index], bitmap, 8);
    dump();
}

unsigned char DISPLAYDLL_CustomCharIndex(unsigned char index)
{
    return index;
}
