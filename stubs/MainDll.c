/* Stand-in for MainDll.Dll, the driver of the Adel card encoder (a device), called by
 * CALDEZO.Lock_Adel_FH335 and CALDEZO.Lock_Adel_V75. Success is 0. It holds the one guest card lying
 * on the encoder. The two classes' imports differ after the fifth argument, so only the arguments
 * that both put in the same place are read; ReadCard's CARDNO is the ninth in both. */
#include <stdio.h>
#include <string.h>

static struct {
    int cardno; /* 0: a blank card */
    char room[64];
    char stime[64];
} card;
static int last_cardno;

int Init(int SOFT, const char *SERVER, const char *UNAME, int PORT, int Encoder, int TMEncoder)
{
    return 0;
}

/* writes a guest card: the room and the period, under a fresh card number */
static int write_key(const char *ROOMNO, const char *STIME)
{
    card.cardno = ++last_cardno;
    snprintf(card.room, sizeof card.room, "%s", ROOMNO);
    snprintf(card.stime, sizeof card.stime, "%s", STIME);
    return 0;
}

int NewKey(const char *ROOMNO, const char *GATE, const char *STIME, const char *GUESTNAME, const char *GUESTID)
{
    return write_key(ROOMNO, STIME);
}

int DupKey(const char *ROOMNO, const char *GATE, const char *STIME, const char *GUESTNAME, const char *GUESTID)
{
    return write_key(ROOMNO, STIME);
}

/* ROOMNO is the class's StringBuilder of default capacity (16, and the terminator) */
int ReadCard(char *ROOMNO, const char *GATE, const char *STIME, const char *GUESTNAME, const char *GUESTID,
             const char *arg6, const char *arg7, const char *arg8, int *CARDNO)
{
    if (card.cardno == 0)
        return 18; /* 卡是空白卡或插卡错误 */
    snprintf(ROOMNO, 17, "%s", card.room);
    *CARDNO = card.cardno;
    return 0;
}

int EraseCard(int cardno1)
{
    if (card.cardno == 0 || cardno1 != card.cardno)
        return 27; /* 没有此卡记录 */
    memset(&card, 0, sizeof card);
    return 0;
}

int EndSession(void)
{
    return 0;
}

int Reader_Beep(int Sound)
{
    return 0;
}
