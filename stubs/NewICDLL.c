/* Stand-in for NewICDLL.dll, the driver of the TongChuang V36 card encoder (a device), called by
 * CALDEZO.Lock_TongChuang_V36. Success is 0. It holds the one guest card lying on the encoder: the
 * data string IssueData is given. */
#include <stdio.h>
#include <string.h>

static char card[256]; /* "": a blank card */

int OpenPort(void)
{
    return 0;
}

int ClosePort(void)
{
    return 0;
}

int IssueData(const char *sData, const char *CNum, int nBeepFlag)
{
    snprintf(card, sizeof card, "%s", sData);
    return 0;
}

/* sData is the class's StringBuilder of capacity 256: the whole record goes there */
int ReadData(char *sData, const char *CNum, int nBeepFlag)
{
    if (card[0] == 0)
        return 7; /* 新卡 */
    strcpy(sData, card);
    return 0;
}

int CancelCard(const char *CNum, int nBeepFlag)
{
    card[0] = 0;
    return 0;
}
