/* Stand-in for LockSDK.dll, the driver of the YangGe V33 card encoder (a device), called by
 * CALDEZO.Lock_YangGe_V33. This driver answers 1 for success (the class folds 1 into 0), failures are
 * negative. It holds the one guest card lying on the encoder. */
#include <stdio.h>
#include <string.h>

static struct {
    unsigned int snr; /* 0: a blank card */
    char room[100];
    char checkin[100];
    char checkout[100];
    int flags;
} card;
static unsigned int last_snr;

int TP_Configuration(int LockType)
{
    return 1;
}

/* card_snr is the class's StringBuilder of capacity 100 */
int TP_MakeGuestCardEx(char *card_snr, const char *room_no, const char *checkin_time, const char *checkout_time,
                       int iflags)
{
    card.snr = ++last_snr;
    snprintf(card.room, sizeof card.room, "%s", room_no);
    snprintf(card.checkin, sizeof card.checkin, "%s", checkin_time);
    snprintf(card.checkout, sizeof card.checkout, "%s", checkout_time);
    card.flags = iflags;
    snprintf(card_snr, 101, "%08X", card.snr);
    return 1;
}

/* the outputs are the class's StringBuilders of capacity 100 */
int TP_ReadGuestCardEx(char *card_snr, char *room_no, char *checkin_time, char *checkout_time, int *iflags)
{
    if (card.snr == 0)
        return -3; /* 无效卡 */
    snprintf(card_snr, 101, "%08X", card.snr);
    snprintf(room_no, 101, "%s", card.room);
    snprintf(checkin_time, 101, "%s", card.checkin);
    snprintf(checkout_time, 101, "%s", card.checkout);
    *iflags = card.flags;
    return 1;
}

int TP_CancelCard(char *card_snr)
{
    memset(&card, 0, sizeof card);
    return 1;
}
