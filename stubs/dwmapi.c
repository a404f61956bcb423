/* Stand-in for the Desktop Window Manager's dwmapi.dll on Linux, with only DwmSetWindowAttribute, which Dwm calls.
   There is no window behind a handle here: it checks its arguments and answers as the real call does. */
#define S_OK 0
#define E_HANDLE ((int)0x80070006)
#define E_INVALIDARG ((int)0x80070057)
#define DWMWA_USE_IMMERSIVE_DARK_MODE 20

int DwmSetWindowAttribute(void *window, unsigned int attribute, const void *value, unsigned int size)
{
    if (window == 0)
        return E_HANDLE;
    if (attribute != DWMWA_USE_IMMERSIVE_DARK_MODE || value == 0 || size != 4)
        return E_INVALIDARG;
    return S_OK;
}
