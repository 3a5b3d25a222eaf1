/* Stand-in for LockDll.dll, the driver of the card encoder used by CALDEZO.Lock_HLG_V8 and
 * CALDEZO.Lock_JinWei_V98 (a device). Success is 0. It holds the one guest card lying on the encoder.
 * The two classes' NewKey imports differ after RoomNo, so only Port and RoomNo are read. */
#include <stdio.h>
#include <string.h>

static struct {
    int made;
    char room[64];
} card;

int StartSession(int Software, const char *Server, const char *LogUser, int Version)
{
    return 0;
}

int StartSession_v2(int Software, int Version, const char *Server, const char *LogUser)
{
    return 0;
}

int EndSession(void)
{
    return 0;
}

int BeepControl(int Port, int Success)
{
    return 0;
}

static int write_key(const char *RoomNo)
{
    card.made = 1;
    snprintf(card.room, sizeof card.room, "%s", RoomNo);
    return 0;
}

int NewKey(int Port, const char *RoomNo)
{
    return write_key(RoomNo);
}

int DupKey(int Port, const char *RoomNo)
{
    return write_key(RoomNo);
}

/* RoomNo is the class's StringBuilder of default capacity (16, and the terminator) */
int ReadKeyCard(int Port, char *RoomNo)
{
    if (!card.made)
        return 1; /* 卡型错误 */
    snprintf(RoomNo, 17, "%s", card.room);
    return 0;
}

int EraseKeyCard(int Port, int CardNo)
{
    memset(&card, 0, sizeof card);
    return 0;
}
