/*
 * Stand-in for the handheld barcode scanner at the far end of its serial line (the device itself
 * is not rebuilt). Usage: scanner-device PORT BARCODE
 * A configuration command (SYN 'M' CR, text, '!') is answered with its text (REVINF also with a
 * revision text), ACK and one more byte; the scan trigger (SYN 'T' CR) with BARCODE followed by
 * STX ETX; the scan stop (SYN 'U' CR) is ignored.
 */
#include <fcntl.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define SYN 0x16

static int fd;

static void reply(const char *data, size_t length)
{
    if (write(fd, data, length) != (ssize_t)length)
        perror("write");
}

int main(int argc, char **argv)
{
    char command[256];
    size_t length = 0;
    unsigned char c;

    if (argc != 3) {
        fprintf(stderr, "usage: %s PORT BARCODE\n", argv[0]);
        return 2;
    }
    fd = open(argv[1], O_RDWR | O_NOCTTY);
    if (fd < 0) {
        perror(argv[1]);
        return 1;
    }
    while (read(fd, &c, 1) == 1) {
        if (length == 0 && c != SYN)
            continue;
        command[length++] = c;
        if (length < 3)
            continue;
        if (command[1] == 'M' && c == '!') {
            reply(command + 3, length - 4);
            if (length - 4 == 6 && memcmp(command + 3, "REVINF", 6) == 0)
                reply(" stand-in scanner 1.0", 21);
            reply("\x06!", 2); /* ACK, then one more byte */
        } else if (command[1] == 'T') {
            reply(argv[2], strlen(argv[2]));
            reply("\x02\x03", 2);
        } else if (command[1] == 'M' && length < sizeof command) {
            continue;
        }
        length = 0;
    }
    return 0;
}
