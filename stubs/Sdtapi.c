/* Stand-in for Sdtapi.dll, the driver of the JL_IDR210 ID card reader (a device), called by
 * TALVAZA.ReadIDCard_JL. Success is 1. The card on the reader is idcard.txt (see idcard.h). */
#include "idcard.h"

int InitComm(int iPort)
{
    return 1;
}

int Authenticate(void)
{
    card_fields card;
    return card_read(card) ? 1 : 0;
}

/* The sizes are the class's StringBuilder capacities and the terminator Mono adds to each. */
int ReadBaseInfos(char *Name, char *Gender, char *Folk, char *BirthDay, char *Code, char *Address,
                  char *Agency, char *ExpireStart, char *ExpireEnd)
{
    card_fields card;
    if (!card_read(card))
        return 0;
    card_copy(Name, card[CARD_NAME], 32);
    card_copy(Gender, card[CARD_SEX], 4);
    card_copy(Folk, card[CARD_NATION], 11);
    card_copy(BirthDay, card[CARD_BIRTHDAY], 10);
    card_copy(Code, card[CARD_ID], 20);
    card_copy(Address, card[CARD_ADDRESS], 72);
    Agency[0] = ExpireStart[0] = ExpireEnd[0] = 0;
    return 1;
}

int CloseComm(void)
{
    return 1;
}
