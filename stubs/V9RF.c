/* Stand-in for V9RF.dll, the driver of the proUSB V9 card encoder (a device), called by
 * CALDEZO.Lock_proUSB_V9. Success is 0. It holds the one guest card lying on the encoder. */
#include <stdio.h>
#include <string.h>

static struct {
    int made;
    char room[50];
    char edate[32];
} card;

int Buzzer(int sc)
{
    return 0;
}

int WriteGuestCardA(int dlscoid, unsigned char cardno, unsigned char dai, unsigned char llock,
                    const char *EDate, const char *RoomNo, char *cardhexstr)
{
    card.made = 1;
    snprintf(card.room, sizeof card.room, "%s", RoomNo);
    snprintf(card.edate, sizeof card.edate, "%s", EDate);
    return 0;
}

/* lockno is the class's 50 bytes; the lock number is the room's characters */
int GetGuestCardinfoA(int dlscoid, unsigned char *carddata, unsigned char *lockno)
{
    if (!card.made)
        return 1; /* 卡数据串无效 */
    memcpy(lockno, card.room, sizeof card.room);
    return 0;
}

int CardEraseA(int coid, unsigned char *carddata)
{
    memset(&card, 0, sizeof card);
    return 0;
}
