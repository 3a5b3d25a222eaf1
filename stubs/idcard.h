/* Shared by the ID card reader stand-ins Sdtapi.c, Termb.c and SynIDCardAPI.c (devices, not to be had
 * here). The card lying on the reader is the file idcard.txt in the working directory, six UTF-8 lines:
 * name, sex, nation, birthday (yyyyMMdd), ID number, address. No file: no card. */
#include <stdio.h>
#include <string.h>

enum { CARD_NAME, CARD_SEX, CARD_NATION, CARD_BIRTHDAY, CARD_ID, CARD_ADDRESS, CARD_FIELDS };

typedef char card_fields[CARD_FIELDS][256];

/* Reads the card on the reader into fields: 1 when a card lies there, else 0. */
static inline int card_read(card_fields fields)
{
    FILE *f = fopen("idcard.txt", "r");
    int n = 0;
    if (!f)
        return 0;
    while (n < CARD_FIELDS && fgets(fields[n], sizeof fields[n], f)) {
        fields[n][strcspn(fields[n], "\r\n")] = 0;
        n++;
    }
    fclose(f);
    return n == CARD_FIELDS;
}

/* Copies src into the size bytes at dst, terminated, cut on a UTF-8 character boundary. */
static inline void card_copy(char *dst, const char *src, size_t size)
{
    size_t n = strlen(src);
    if (n >= size) {
        n = size - 1;
        while (n > 0 && ((unsigned char)src[n] & 0xC0) == 0x80)
            n--;
    }
    memcpy(dst, src, n);
    dst[n] = 0;
}
