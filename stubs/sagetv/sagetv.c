/*
 * Stand-in for the SageTV client, the program SageLcdWriter watches (WatchedExe sagetv.exe; this
 * one is named sagetv, so starting and ending it start and end the watched program) and whose
 * status port it polls. Bound to 127.0.0.1, each connection to the port gets the text of the status
 * file (lines such as "now_playing_type: music"), read again every time, and is then closed.
 *
 *   sagetv <status port> <status file>
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/socket.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    struct sockaddr_in address = { .sin_family = AF_INET };
    int listener = socket(AF_INET, SOCK_STREAM, 0), yes = 1;
    if (argc != 3) {
        fprintf(stderr, "usage: sagetv <status port> <status file>\n");
        return 2;
    }
    address.sin_port = htons(atoi(argv[1]));
    address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    setsockopt(listener, SOL_SOCKET, SO_REUSEADDR, &yes, sizeof yes);
    if (bind(listener, (struct sockaddr *)&address, sizeof address) || listen(listener, 8)) {
        perror("sagetv");
        return 1;
    }
    for (;;) {
        char buffer[4096];
        size_t length;
        int client = accept(listener, NULL, NULL);
        FILE *status = fopen(argv[2], "r");
        if (client < 0)
            continue;
        while (status && (length = fread(buffer, 1, sizeof buffer, status)) > 0)
            if (write(client, buffer, length) < 0)
                break;
        if (status)
            fclose(status);
        close(client);
    }
}
