/* Stand-in for Windows' hid.dll and the whiteboard's feature collection (col01): not the real
 * driver nor the device. The device is a file, opened by the plug-in; its feature memory lives in
 * the file itself, one 64-byte slot per command ID and first data byte, at
 * (command ID * 256 + first data byte) * 64. Reports are laid out as DataPacket.cs writes down.
 * A set command is kept in its slot and answered with an ACK; a get command is answered from its
 * slot with an ACK, or with a NAK while the slot is empty. A slot cut short by the end of the file
 * reads as if padded with zeros. A file that cannot be read at an offset
 * (a FIFO) fails the call. */
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define REPORT_SIZE 64
#define REPORT_ID 0xAA
#define SET_PACKET 0x01
#define GET_PACKET 0x02
#define ACK_PACKET 0x06
#define NAK_PACKET 0x15
#define MAX_HANDLES 4096

typedef struct
{
    uint32_t data1;
    uint16_t data2, data3;
    uint8_t data4[8];
} GUID;

/* The answer to the last command of each open handle, which HidD_GetFeature gives. */
static unsigned char answers[MAX_HANDLES][REPORT_SIZE];
static int answered[MAX_HANDLES];

static off_t slot_of(const unsigned char *report)
{
    return ((off_t)report[2] * 256 + report[3]) * REPORT_SIZE;
}

int HidD_SetFeature(intptr_t handle, const unsigned char *report, int length)
{
    unsigned char *answer;
    if (handle < 0 || handle >= MAX_HANDLES || length != REPORT_SIZE || report[0] != REPORT_ID)
    {
        return 0;
    }
    answer = answers[handle];
    answered[handle] = 0;
    if (report[1] == SET_PACKET)
    {
        memcpy(answer, report, REPORT_SIZE);
        answer[1] = ACK_PACKET;
        if (pwrite((int)handle, answer, REPORT_SIZE, slot_of(report)) != REPORT_SIZE)
        {
            return 0;
        }
    }
    else if (report[1] == GET_PACKET)
    {
        ssize_t n = pread((int)handle, answer, REPORT_SIZE, slot_of(report));
        if (n < 0)
        {
            return 0;
        }
        memset(answer + n, 0, REPORT_SIZE - n);
        if (answer[0] != REPORT_ID)
        {
            memset(answer, 0, REPORT_SIZE);
            memcpy(answer, report, 4);
            answer[1] = NAK_PACKET;
        }
    }
    else
    {
        return 0;
    }
    answered[handle] = 1;
    return 1;
}

int HidD_GetFeature(intptr_t handle, unsigned char *report, int length)
{
    if (handle < 0 || handle >= MAX_HANDLES || length != REPORT_SIZE || !answered[handle])
    {
        return 0;
    }
    memcpy(report, answers[handle], REPORT_SIZE);
    return 1;
}

void HidD_GetHidGuid(GUID *guid)
{
    static const GUID hid = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
    *guid = hid;
}
