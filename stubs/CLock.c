/* Stand-in for CLock.dll, the driver of the OuBiTe V1 card encoder (a device), called by
 * CALDEZO.Lock_OuBiTe_V1. Success is 0, failures are negative. It holds the one guest card lying on
 * the encoder. */
#include <stdio.h>
#include <string.h>

static struct {
    unsigned int cardno; /* 0: a blank card */
    char building[16];
    char room[16];
    char commdoors[16];
} card;
static unsigned int last_cardno;

int dv_connect(int beep)
{
    return 0;
}

int dv_disconnect(void)
{
    return 0;
}

int dv_write_card(const char *auth, const char *building, const char *room, const char *commdoors,
                  const char *arrival, const char *departure)
{
    card.cardno = ++last_cardno;
    snprintf(card.building, sizeof card.building, "%s", building);
    snprintf(card.room, sizeof card.room, "%s", room);
    snprintf(card.commdoors, sizeof card.commdoors, "%s", commdoors);
    return 0;
}

/* the outputs are the class's StringBuilders of default capacity (16, and the terminator) */
int dv_read_card(const char *auth, char *cardno, char *building, char *room, char *commdoors,
                 const char *arrival, const char *departure)
{
    if (card.cardno == 0)
        return -9; /* 此卡为空白卡 */
    snprintf(cardno, 17, "%u", card.cardno);
    snprintf(building, 17, "%s", card.building);
    snprintf(room, 17, "%s", card.room);
    snprintf(commdoors, 17, "%s", card.commdoors);
    return 0;
}

int dv_delete_card(const char *room)
{
    memset(&card, 0, sizeof card);
    return 0;
}
