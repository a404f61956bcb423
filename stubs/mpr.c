/* Stand-in for the Windows networking mpr.dll on Linux, with only WNetAddConnection2A, which WindowsNetworking calls.
   It connects nothing: a remote name of the form \\server\share answers NO_ERROR, any other ERROR_BAD_NET_NAME. */
#include <string.h>

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67

typedef struct
{
    unsigned int dwScope, dwType, dwDisplayType, dwUsage;
    char *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCEA;

unsigned int WNetAddConnection2A(NETRESOURCEA *resource, const char *password, const char *userName, unsigned int flags)
{
    const char *name = resource->lpRemoteName;
    const char *share;
    if (name == NULL || strncmp(name, "\\\\", 2) != 0)
        return ERROR_BAD_NET_NAME;
    share = strchr(name + 2, '\\');
    if (share == NULL || share == name + 2 || share[1] == 0 || strchr(share + 1, '\\') != NULL)
        return ERROR_BAD_NET_NAME;
    return NO_ERROR;
}
