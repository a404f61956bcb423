/* Stand-in for the Windows spooler winspool.drv on Linux, with only the functions that ZplPrinter calls:
   a printer is the file "<printer name>.prn" in the current folder, and each document's bytes are appended to it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { char *pDocName; char *pOutputFile; char *pDatatype; } DOCINFOA;

int OpenPrinterA(const char *name, FILE **printer, void *defaults)
{
    char *path;
    *printer = NULL;
    if (name == NULL || name[0] == 0)
        return 0;
    path = malloc(strlen(name) + 5);
    sprintf(path, "%s.prn", name);
    *printer = fopen(path, "ab");
    free(path);
    return *printer != NULL;
}

unsigned int StartDocPrinterA(FILE *printer, unsigned int level, DOCINFOA *info)
{
    return printer != NULL && info != NULL;
}

int StartPagePrinter(FILE *printer)
{
    return printer != NULL;
}

int WritePrinter(FILE *printer, const void *bytes, unsigned int count, unsigned int *written)
{
    *written = (unsigned int)fwrite(bytes, 1, count, printer);
    return *written == count;
}

int EndPagePrinter(FILE *printer)
{
    return printer != NULL;
}

int EndDocPrinter(FILE *printer)
{
    return fflush(printer) == 0;
}

int ClosePrinter(FILE *printer)
{
    return fclose(printer) == 0;
}
