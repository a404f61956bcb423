/* Stand-in for the C runtime msvcr110.dll on Linux: only strcpy_s, which Module1.ExportString calls. */
#include <string.h>

#define EINVAL 22
#define ERANGE 34

int strcpy_s(char *dest, unsigned int size, const char *src)
{
    if (dest == NULL || size == 0)
        return EINVAL;
    if (src == NULL)
    {
        dest[0] = 0;
        return EINVAL;
    }
    if (strlen(src) >= size)
    {
        dest[0] = 0;
        return ERANGE;
    }
    strcpy(dest, src);
    return 0;
}
