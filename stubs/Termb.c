/* Stand-in for Termb.dll, the driver of the HS_100UA ID card reader (a device), called by
 * TALVAZA.ReadIDCard_HS. Success is 1. The card on the reader is idcard.txt (see idcard.h);
 * CVR_Read_Content reads it, and each GetPeople* call gives one field as GB2312 bytes. */
#include <iconv.h>
#include "idcard.h"

static card_fields card;
static int card_loaded;

int CVR_InitComm(int Port)
{
    return 1;
}

int CVR_Authenticate(void)
{
    card_fields present;
    return card_read(present) ? 1 : 0;
}

int CVR_Read_Content(int Active)
{
    card_loaded = card_read(card);
    return card_loaded ? 1 : 0;
}

int CVR_CloseComm(void)
{
    card_loaded = 0;
    return 1;
}

/* Writes the field into the strLen bytes at strTmp as GB2312 and sets strLen to the bytes written. */
static int give(int field, char *strTmp, int *strLen)
{
    char *in = card[field], *out = strTmp;
    size_t inLeft = strlen(in), outLeft = *strLen - 1;
    iconv_t cd;
    if (!card_loaded)
        return 0;
    cd = iconv_open("GB2312", "UTF-8");
    iconv(cd, &in, &inLeft, &out, &outLeft);
    iconv_close(cd);
    *out = 0;
    *strLen = out - strTmp;
    return 1;
}

int GetPeopleName(char *strTmp, int *strLen) { return give(CARD_NAME, strTmp, strLen); }
int GetPeopleSex(char *strTmp, int *strLen) { return give(CARD_SEX, strTmp, strLen); }
int GetPeopleNation(char *strTmp, int *strLen) { return give(CARD_NATION, strTmp, strLen); }
int GetPeopleBirthday(char *strTmp, int *strLen) { return give(CARD_BIRTHDAY, strTmp, strLen); }
int GetPeopleIDCode(char *strTmp, int *strLen) { return give(CARD_ID, strTmp, strLen); }
int GetPeopleAddress(char *strTmp, int *strLen) { return give(CARD_ADDRESS, strTmp, strLen); }
