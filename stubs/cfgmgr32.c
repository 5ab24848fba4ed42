/* Stand-in for Windows' device interface list (cfgmgr32.dll): not the real one. It lists the files
 * in the folder named by the environment variable HID_DEVICE_DIR as present device interfaces of any
 * class, each by its full path, in UTF-16 and double-null ended; without that folder there are none.
 * A file there stands for a plugged-in device: creating it plugs the device in, deleting it pulls it
 * out. */
#include <dirent.h>
#include <stdint.h>
#include <stdlib.h>

#define CR_SUCCESS 0x00
#define CR_BUFFER_SMALL 0x1A

/* Appends one UTF-16 unit where there is room, and counts it either way. */
static uint32_t put(uint16_t *buffer, uint32_t capacity, uint32_t n, uint32_t unit)
{
    if (buffer != NULL && n < capacity)
    {
        buffer[n] = (uint16_t)unit;
    }
    return n + 1;
}

/* Appends a UTF-8 string as UTF-16. */
static uint32_t put_text(uint16_t *buffer, uint32_t capacity, uint32_t n, const char *text)
{
    const unsigned char *s = (const unsigned char *)text;
    while (*s)
    {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0xFF;
        for (; more > 0 && (*s & 0xC0) == 0x80; more--)
        {
            c = (c << 6) | (*s++ & 0x3F);
        }
        if (c >= 0x10000)
        {
            n = put(buffer, capacity, n, 0xD800 + ((c - 0x10000) >> 10));
            c = 0xDC00 + ((c - 0x10000) & 0x3FF);
        }
        n = put(buffer, capacity, n, c);
    }
    return n;
}

/* Writes the list where there is room and returns its whole length in UTF-16 units. */
static uint32_t list_devices(uint16_t *buffer, uint32_t capacity)
{
    const char *folder = getenv("HID_DEVICE_DIR");
    DIR *dir = folder != NULL && *folder ? opendir(folder) : NULL;
    struct dirent *entry;
    uint32_t n = 0;
    while (dir != NULL && (entry = readdir(dir)) != NULL)
    {
        if (entry->d_name[0] == '.')
        {
            continue;
        }
        n = put_text(buffer, capacity, n, folder);
        n = put(buffer, capacity, n, '/');
        n = put_text(buffer, capacity, n, entry->d_name);
        n = put(buffer, capacity, n, 0);
    }
    if (dir != NULL)
    {
        closedir(dir);
    }
    return put(buffer, capacity, n, 0);
}

uint32_t CM_Get_Device_Interface_List_SizeW(uint32_t *length, const void *interfaceClass, const uint16_t *deviceId, uint32_t flags)
{
    *length = list_devices(NULL, 0);
    return CR_SUCCESS;
}

uint32_t CM_Get_Device_Interface_ListW(const void *interfaceClass, const uint16_t *deviceId, uint16_t *buffer, uint32_t length, uint32_t flags)
{
    return list_devices(buffer, length) > length ? CR_BUFFER_SMALL : CR_SUCCESS;
}
