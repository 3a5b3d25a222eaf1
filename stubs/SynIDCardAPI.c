/* Stand-in for SynIDCardAPI.dll, the driver of the XZX_F200 ID card reader (a device), called by
 * TALVAZA.ReadIDCard_XZX. Success is 0. The card on the reader is idcard.txt (see idcard.h);
 * Syn_ReadMsg fills the record ReadIDCard_XZX.CardMsg_XZX declares, byte for byte. */
#include <unistd.h>
#include "idcard.h"

#pragma pack(push, 1)
typedef struct {
    char Name[32];
    char Sex[6];
    char Nation[64];
    char Born[18];
    char Address[72];
    char IDCardNo[38];
    char GrantDept[32];
    char UserLifeBegin[18];
    char UserLifeEnd[18];
    char PassID[20];
    char IssuesTimes[6];
    char reserved[12];
    char PhotoFileName[255];
    char CardType[4];
    char EngName[122];
    char CertVol[6];
} CardMsg_XZX;
#pragma pack(pop)

int Syn_OpenPort(int iPort) { return 0; }
int Syn_ClosePort(int iPort) { return 0; }
int Syn_SetPhotoPath(int iOption, unsigned char *cPhotoPath) { return 0; }
int Syn_SetNationType(int iType) { return 0; }
int Syn_SetSexType(int iType) { return 0; }
int Syn_SetBornType(int iType) { return 0; }
int Syn_SetPhotoName(int iType) { return 0; }
/* Find and select write the card's bytes into the class's buffers (4 and 8 bytes): here the first
 * four and the last eight characters of the ID number. No card: -1 and nothing written. */
static int card_bytes(unsigned char *buffer, int size, int last)
{
    card_fields card;
    size_t n;
    if (!card_read(card))
        return -1;
    n = strlen(card[CARD_ID]);
    memcpy(buffer, card[CARD_ID] + (last && n > (size_t)size ? n - size : 0), n < (size_t)size ? n : (size_t)size);
    return 0;
}

int Syn_StartFindIDCard(int iPort, unsigned char *pucIIN, int iIfOpen) { return card_bytes(pucIIN, 4, 0); }
int Syn_SelectIDCard(int iPort, unsigned char *pucSN, int iIfOpen) { return card_bytes(pucSN, 8, 1); }

int Syn_ReadMsg(int iPort, int iIfOpen, CardMsg_XZX *pIDCardData)
{
    card_fields card;
    char cwd[512], photo[1024];
    memset(pIDCardData, 0, sizeof *pIDCardData);
    if (!card_read(card))
        return -1;
    card_copy(pIDCardData->Name, card[CARD_NAME], sizeof pIDCardData->Name);
    card_copy(pIDCardData->Sex, card[CARD_SEX], sizeof pIDCardData->Sex);
    card_copy(pIDCardData->Nation, card[CARD_NATION], sizeof pIDCardData->Nation);
    card_copy(pIDCardData->Born, card[CARD_BIRTHDAY], sizeof pIDCardData->Born);
    card_copy(pIDCardData->Address, card[CARD_ADDRESS], sizeof pIDCardData->Address);
    card_copy(pIDCardData->IDCardNo, card[CARD_ID], sizeof pIDCardData->IDCardNo);
    /* the photo is saved in the working directory, named after the ID number */
    if (!getcwd(cwd, sizeof cwd))
        cwd[0] = 0;
    snprintf(photo, sizeof photo, "%s/%s.bmp", cwd, card[CARD_ID]);
    card_copy(pIDCardData->PhotoFileName, photo, sizeof pIDCardData->PhotoFileName);
    return 0;
}
