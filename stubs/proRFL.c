/* Stand-in for proRFL.dll, the driver of the proUSB card encoder (a device), called by
 * CALDEZO.Lock_Aierj_proUSB_V9 and CALDEZO.Lock_HongZhiAn. Success is 0. It holds the one guest card
 * lying on the encoder: its data string, which GuestCard writes, ReadCard reads and
 * GetGuestLockNoByCardDataStr decodes. */
#include <stdio.h>
#include <string.h>

static char data[128]; /* hex of "coid|room|begin|end"; "": a blank card */

int initializeUSB(unsigned char flagusb)
{
    return 0;
}

int CloseUSB(unsigned char flagusb)
{
    return 0;
}

int Buzzer(unsigned char flagusb, int sc)
{
    return 0;
}

/* cardhexstr is the class's StringBuilder of capacity 128: the card's data goes back there */
int GuestCard(unsigned char flagusb, int dlscoid, unsigned char cardno, unsigned char dai, unsigned char llock,
              unsigned char pdoors, const char *BDate, const char *EDate, const char *RoomNo, char *cardhexstr)
{
    char text[sizeof data / 2];
    size_t k;
    snprintf(text, sizeof text, "%d|%s|%s|%s", dlscoid, RoomNo, BDate, EDate);
    for (k = 0; text[k]; k++)
        sprintf(data + 2 * k, "%02X", (unsigned char)text[k]);
    data[2 * k] = 0;
    strcpy(cardhexstr, data);
    return 0;
}

/* carddata is the class's StringBuilder of capacity 128 */
int ReadCard(unsigned char flagusb, char *carddata)
{
    strcpy(carddata, data);
    return 0;
}

/* Decodes the card data string it is given. lockno is the class's StringBuilder of default capacity
 * (16, and the terminator). */
int GetGuestLockNoByCardDataStr(int dlscoid, const char *carddata, char *lockno)
{
    char text[sizeof data / 2 + 1], room[sizeof text];
    size_t n = strlen(carddata), k;
    unsigned int byte;
    int coid;
    if (n == 0 || n % 2 || n / 2 >= sizeof text)
        return 1; /* 卡数据串无效 */
    for (k = 0; k < n / 2; k++) {
        if (sscanf(carddata + 2 * k, "%2X", &byte) != 1)
            return 1;
        text[k] = (char)byte;
    }
    text[k] = 0;
    if (sscanf(text, "%d|%[^|]", &coid, room) != 2)
        return 1;
    if (coid != dlscoid)
        return 2; /* 非本酒店卡 */
    snprintf(lockno, 17, "%s", room);
    return 0;
}

/* carddata is the class's StringBuilder of capacity 128: the blanked card's data goes back there */
int CardErase(unsigned char flagusb, int coid, char *carddata)
{
    data[0] = 0;
    strcpy(carddata, data);
    return 0;
}
