/* Stand-in for proRFL.dll, the driver of the proUSB card encoder (a device), called by
 * CALDEZO.Lock_Aierj_proUSB_V9 and CALDEZO.Lock_HongZhiAn. Success is 0. It holds the one guest card
 * lying on the encoder. */
#include <stdio.h>
#include <string.h>

static struct {
    int made;
    char room[64];
    char bdate[32];
    char edate[32];
} card;

int initializeUSB(unsigned char flagusb)
{
    return 0;
}

int CloseUSB(unsigned char flagusb)
{
    return 0;
}

int Buzzer(unsigned char flagusb, int sc)
{
    return 0;
}

int GuestCard(unsigned char flagusb, int dlscoid, unsigned char cardno, unsigned char dai, unsigned char llock,
              unsigned char pdoors, const char *BDate, const char *EDate, const char *RoomNo, const char *cardhexstr)
{
    card.made = 1;
    snprintf(card.room, sizeof card.room, "%s", RoomNo);
    snprintf(card.bdate, sizeof card.bdate, "%s", BDate);
    snprintf(card.edate, sizeof card.edate, "%s", EDate);
    return 0;
}

/* lockno is the class's StringBuilder of default capacity (16, and the terminator) */
int GetGuestLockNoByCardDataStr(int dlscoid, const char *carddata, char *lockno)
{
    if (!card.made)
        return 1; /* 卡数据串无效 */
    snprintf(lockno, 17, "%s", card.room);
    return 0;
}

int CardErase(unsigned char flagusb, int coid, const char *carddata)
{
    memset(&card, 0, sizeof card);
    return 0;
}
