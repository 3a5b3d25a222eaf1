/* Stand-in for es200601.dll, the driver of the KeXing 200601 card encoder and its lock database (a
 * device), called by CALDEZO.Lock_KeXing_200601. Success is 0. It holds the one guest card lying on
 * the encoder; the class clears a card by writing room 000000, its empty room. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static struct {
    int made;
    char room[64];
    char begin[32];
    char end[32];
} card;

int OpenDatabase(const char *Username, const char *Password)
{
    return 0;
}

int CloseDatabase(void)
{
    return 0;
}

int WriteGuestCard2(const char *GuestName, int GuestCardType, const char *pcRoomNo, const char *pcBeginTime,
                    const char *pcEndTime, int GetCardNo)
{
    card.made = 1;
    snprintf(card.room, sizeof card.room, "%s", pcRoomNo ? pcRoomNo : "");
    snprintf(card.begin, sizeof card.begin, "%s", pcBeginTime ? pcBeginTime : "");
    snprintf(card.end, sizeof card.end, "%s", pcEndTime ? pcEndTime : "");
    return 0;
}

/* gives the room back as a number */
int ReadCardData2(int GetCardType, int GetCardN, int GuestBatchID, int *RoomNo, const char *Begintime,
                  const char *Endtime)
{
    if (!card.made)
        return 18; /* 卡是空白卡或插卡错误 */
    *RoomNo = atoi(card.room);
    return 0;
}
