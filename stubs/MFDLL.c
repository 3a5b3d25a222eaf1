/* Stand-in for MFDLL.dll, the driver of the BaLing V10 card encoder (a device), called by
 * CALDEZO.Lock_BaLing_V10. This driver answers 1 for success (the class folds 1 into 0). It holds the
 * one guest card lying on the encoder: the card data string makecard is given, and its number. The
 * port stays in use from MakeCardOpenPort to MakeCardClosePort; InitSoft needs a software path. */
#include <stdio.h>
#include <string.h>

static struct {
    char no[16]; /* "": a blank card */
    char data[151];
} card;
static unsigned int last_no;
static int port_open;

int InitSoft(const char *SoftPath)
{
    return SoftPath != NULL && SoftPath[0] != 0;
}

int MakeCardOpenPort(int port)
{
    if (port_open)
        return -11; /* 端口正在使用 */
    port_open = 1;
    return 1;
}

int MakeCardClosePort(int port)
{
    port_open = 0;
    return 1;
}

int makecard(int CardType, const char *CardData)
{
    snprintf(card.no, sizeof card.no, "%u", ++last_no);
    snprintf(card.data, sizeof card.data, "%s", CardData);
    return 1;
}

/* CardData is the class's StringBuilder of capacity 100, and the terminator */
int decodedata(char *CardData)
{
    if (card.no[0] == 0)
        return -3; /* 这是无效的卡 */
    snprintf(CardData, 101, "%s", card.data);
    return 1;
}

/* CardNo is the class's StringBuilder of capacity 16, and the terminator */
int GetCardNo(char *CardNo)
{
    if (card.no[0] == 0)
        return -3;
    snprintf(CardNo, 17, "%s", card.no);
    return 1;
}

int CancleCard(const char *CardNo)
{
    if (card.no[0] == 0 || strcmp(CardNo, card.no) != 0)
        return -3;
    memset(&card, 0, sizeof card);
    return 1;
}
