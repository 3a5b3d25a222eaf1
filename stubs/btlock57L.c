/* Stand-in for btlock57L.dll, the driver of the Btlock 57L card encoder (a device), called by
 * CALDEZO.Lock_Btlock57L and, through the lock system's database, CALDEZO.Lock_Btlock57L_DB. Success
 * is 0. It holds the one guest card lying on the encoder. The database login (DataSource, UserID,
 * Password) is taken as given. */
#include <stdio.h>
#include <string.h>
#include <time.h>

static struct {
    int made;
    char door[32];
    char suitDoor[32];
    char pubDoor[32];
    char begin[32];
    char end[32];
} card;
static int last_serial;

static int store(const char *DoorID, const char *SuitDoor, const char *PubDoor,
                 const char *BeginTime, const char *EndTime)
{
    card.made = 1;
    snprintf(card.door, sizeof card.door, "%s", DoorID);
    snprintf(card.suitDoor, sizeof card.suitDoor, "%s", SuitDoor);
    snprintf(card.pubDoor, sizeof card.pubDoor, "%s", PubDoor);
    snprintf(card.begin, sizeof card.begin, "%s", BeginTime);
    snprintf(card.end, sizeof card.end, "%s", EndTime);
    return 0;
}

/* Gives the card back into the class's StringBuilders of default capacity (16, and the terminator). */
static int give(int failure, char *DoorID, char *SuitDoor, char *PubDoor, char *BeginTime, char *EndTime)
{
    if (!card.made)
        return failure;
    snprintf(DoorID, 17, "%s", card.door);
    snprintf(SuitDoor, 17, "%s", card.suitDoor);
    snprintf(PubDoor, 17, "%s", card.pubDoor);
    snprintf(BeginTime, 17, "%s", card.begin);
    snprintf(EndTime, 17, "%s", card.end);
    return 0;
}

/* a fresh guest serial number, from the seconds since 2000 */
int SerialNo_FromNow(void)
{
    int serial = (int)(time(NULL) - 946684800);
    last_serial = serial > last_serial ? serial : last_serial + 1;
    return last_serial;
}

int Write_Guest_Card(int Port, const char *ReaderType, int SectorNo, const char *HotelPwd, int CardNo, int GuestSN,
                     int GuestIdx, const char *DoorID, const char *SuitDoor, const char *PubDoor,
                     const char *BeginTime, const char *EndTime)
{
    return store(DoorID, SuitDoor, PubDoor, BeginTime, EndTime);
}

int Copy_Guest_Card(int Port, const char *ReaderType, int SectorNo, const char *HotelPwd, int CardNo, int GuestIdx,
                    const char *DoorID, const char *SuitDoor, const char *PubDoor, const char *BeginTime,
                    const char *EndTime)
{
    return store(DoorID, SuitDoor, PubDoor, BeginTime, EndTime);
}

int Read_Guest_Card(int Port, const char *ReaderType, int SectorNo, const char *HotelPwd, int CardNo, int GuestSN,
                    int GuestIdx, char *DoorID, char *SuitDoor, char *PubDoor, char *BeginTime, char *EndTime)
{
    return give(4 /* 读卡错误 */, DoorID, SuitDoor, PubDoor, BeginTime, EndTime);
}

int Write_Guest_Lift(int Port, const char *ReaderType, int SectorNo, const char *HotelPwd, int CardNo, int BeginAddr,
                     int EndAddr, int MaxLiftAddr, const char *BeginTime, const char *EndTime, const char *LiftData)
{
    return card.made ? 0 : 2; /* 无卡错误 */
}

/* ReaderType is a string for Lock_Btlock57L and an int for Lock_Btlock57L_DB; it is not read */
int Reader_Alarm(int Port, const void *ReaderType, int AlarmCount)
{
    return 0;
}

int DBWrite_New_Guest_Card(int Port, int ReaderType, int DataBaseType, const char *DoorID, const char *SuitDoor,
                           const char *PubDoor, const char *BeginTime, const char *EndTime, const char *DataSource,
                           const char *UserID, const char *Password, int Brand)
{
    return store(DoorID, SuitDoor, PubDoor, BeginTime, EndTime);
}

int DBWrite_Copy_Guest_Card(int Port, int ReaderType, int DataBaseType, const char *DoorID, const char *SuitDoor,
                            const char *PubDoor, const char *BeginTime, const char *EndTime, const char *DataSource,
                            const char *UserID, const char *Password, int Brand)
{
    return store(DoorID, SuitDoor, PubDoor, BeginTime, EndTime);
}

int DBRead_Guest_Card(int Port, int ReaderType, int DataBaseType, char *DoorID, char *SuitDoor, char *PubDoor,
                      char *BeginTime, char *EndTime, const char *DataSource, const char *UserID,
                      const char *Password, int Brand)
{
    return give(15 /* 该卡是无效卡，未制过卡 */, DoorID, SuitDoor, PubDoor, BeginTime, EndTime);
}

int DBDisabled_Card(int Port, int ReaderType, int DataBaseType, const char *DataSource, const char *UserID,
                    const char *Password, int Brand)
{
    memset(&card, 0, sizeof card);
    return 0;
}
