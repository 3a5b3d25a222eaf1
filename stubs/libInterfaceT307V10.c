/* Stand-in for libInterfaceT307V10.dll, the driver of the BenZhi T307 V10 card encoder (a device),
 * called by CALDEZO.Lock_BenZhi_V10 (cdecl). Success is 0; a failure is a negative code, which
 * GetLastErrno answers until the next call. It holds the one guest card lying on the encoder; the
 * driver is made only on a named port. */
#include <stdlib.h>
#include <string.h>

/* CALDEZO.Lock_BenZhi_V10.BenZhi_CardInfo: 19 Int32 fields */
typedef struct {
    int nCardType;
    int BeginYear, BeginMonth, BeginDay, BeginHour, BeginMinute, BeginNum;
    int nBuildingID, nFloorID, nRoomID;
    int isReportLost;
    int EndYear, EndMonth, EndDay, EndHour, EndMinute;
    int Reserved1, Reserved2, Reserved3;
} BenZhi_CardInfo;

static BenZhi_CardInfo card; /* nCardType 0: a blank card */
static int last_errno;

static int answer(int code)
{
    last_errno = code;
    return code;
}

void *DriverCreate(const char *pinCode, const char *regCode, const char *portName, int flags)
{
    if (portName == NULL || portName[0] == 0) {
        answer(-2); /* 打开串口错误 */
        return NULL;
    }
    last_errno = 0;
    return malloc(1); /* the handle holds nothing: the card is the encoder's */
}

void DriverRefDeallocate(void *dref)
{
    free(dref);
}

int CreateGuestCard(void *dref, BenZhi_CardInfo *pInfo)
{
    card = *pInfo;
    return answer(0);
}

int ReadCardInfo(void *dref, BenZhi_CardInfo *pInfo)
{
    if (card.nCardType == 0)
        return answer(-5); /* 卡数据格式错误 */
    *pInfo = card;
    return answer(0);
}

int DestroyGuestCard(void *dref)
{
    memset(&card, 0, sizeof card);
    return answer(0);
}

int GetLastErrno(void)
{
    return last_errno;
}
