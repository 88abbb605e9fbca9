/*
 * Shared by the native stand-ins in this folder: reads what is "in the air" from the plain text
 * file named by the DOCKING_AIR_FILE environment variable. Lines (# starts a comment):
 *   interface <guid> <pc-ip> <dock-ip> <description...>
 *   bss <ssid> <bssid> <frequency-MHz> <open|key:passphrase> <information-elements-hex>
 *   server <ip> <host-name> <machine-type> <mac>
 *   device <port-name> <vid-hex> <pid-hex> <class> <location> <holder-ip> <name...>
 * A device line belongs to the server line above it; holder-ip 0.0.0.0 is a free device.
 * A pc-ip or dock-ip of 0.0.0.0 is an address the connected adapter has not got yet.
 */
#ifndef AIR_H
#define AIR_H

#include <arpa/inet.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define AIR_MAX_BSS 32
#define AIR_MAX_SERVERS 8
#define AIR_MAX_DEVICES 16

typedef struct {
    char ssid[33];
    unsigned char bssid[6];
    unsigned frequency_mhz;
    int secured;
    char key[65];
    unsigned char ies[255 * 4];
    unsigned ies_len;
} air_bss;

typedef struct {
    char port[32];
    char name[64];
    unsigned vid, pid, cls;
    char location[16];
    uint32_t holder;
    char instance_id[96];
} air_device;

typedef struct {
    uint32_t ip;
    char host[16];
    char machine[16];
    unsigned char mac[6];
    air_device devices[AIR_MAX_DEVICES];
    int device_count;
} air_server;

typedef struct {
    char path[4096];
    int has_interface;
    char guid_text[40];
    unsigned char guid[16];
    uint32_t pc_ip, dock_ip;
    char description[256];
    air_bss bss[AIR_MAX_BSS];
    int bss_count;
    air_server servers[AIR_MAX_SERVERS];
    int server_count;
} air;

static int air_parse_mac(const char *text, unsigned char *mac)
{
    unsigned v[6];
    if (sscanf(text, "%x:%x:%x:%x:%x:%x", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5]) != 6)
        return 0;
    for (int i = 0; i < 6; i++)
        mac[i] = (unsigned char)v[i];
    return 1;
}

/* "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}" into the Windows GUID layout (Data1..3 little-endian). */
static int air_parse_guid(const char *text, unsigned char *guid)
{
    unsigned d1, d2, d3, b[8];
    if (sscanf(text, "{%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x}", &d1, &d2, &d3,
               &b[0], &b[1], &b[2], &b[3], &b[4], &b[5], &b[6], &b[7]) != 11)
        return 0;
    memcpy(guid, &d1, 4);
    guid[4] = d2 & 0xff; guid[5] = d2 >> 8;
    guid[6] = d3 & 0xff; guid[7] = d3 >> 8;
    for (int i = 0; i < 8; i++)
        guid[8 + i] = (unsigned char)b[i];
    return 1;
}

static void air_rest_of_line(const char *line, int skip_words, char *out, size_t size)
{
    const char *p = line;
    for (int i = 0; i < skip_words; i++) {
        while (*p == ' ' || *p == '\t') p++;
        while (*p && *p != ' ' && *p != '\t') p++;
    }
    while (*p == ' ' || *p == '\t') p++;
    snprintf(out, size, "%s", p);
    size_t n = strlen(out);
    while (n > 0 && (out[n - 1] == '\n' || out[n - 1] == '\r' || out[n - 1] == ' '))
        out[--n] = 0;
}

/* Loads the air file when its name differs from the one loaded; returns 1 when it (re)loaded. */
static int air_load(air *a)
{
    const char *path = getenv("DOCKING_AIR_FILE");
    if (path == NULL) path = "";
    if (strcmp(path, a->path) == 0 && a->path[0] != 0)
        return 0;
    memset(a, 0, sizeof(*a));
    snprintf(a->path, sizeof(a->path), "%s", path);
    FILE *f = fopen(path, "r");
    if (f == NULL)
        return 1;
    char line[4096], w1[64], w2[256], w3[64], w4[128], w5[64], w6[64], w7[64];
    while (fgets(line, sizeof(line), f)) {
        if (sscanf(line, "%63s", w1) != 1 || w1[0] == '#')
            continue;
        if (strcmp(w1, "interface") == 0 && sscanf(line, "%*s %63s %63s %63s", w2, w3, w4) == 3) {
            a->has_interface = air_parse_guid(w2, a->guid);
            snprintf(a->guid_text, sizeof(a->guid_text), "%s", w2);
            a->pc_ip = inet_addr(w3);
            a->dock_ip = inet_addr(w4);
            air_rest_of_line(line, 4, a->description, sizeof(a->description));
        } else if (strcmp(w1, "bss") == 0 && a->bss_count < AIR_MAX_BSS) {
            static char hex[4096];
            air_bss *b = &a->bss[a->bss_count];
            hex[0] = 0;
            if (sscanf(line, "%*s %32s %63s %u %127s %4095s", b->ssid, w3, &b->frequency_mhz, w4, hex) < 4 ||
                !air_parse_mac(w3, b->bssid))
                continue;
            b->secured = strncmp(w4, "key:", 4) == 0;
            if (b->secured)
                snprintf(b->key, sizeof(b->key), "%s", w4 + 4);
            for (size_t i = 0; hex[2 * i] && hex[2 * i + 1] && i < sizeof(b->ies); i++) {
                unsigned v;
                sscanf(hex + 2 * i, "%2x", &v);
                b->ies[b->ies_len++] = (unsigned char)v;
            }
            a->bss_count++;
        } else if (strcmp(w1, "server") == 0 && a->server_count < AIR_MAX_SERVERS &&
                   sscanf(line, "%*s %63s %15s %15s %63s", w2, w3, w4, w5) == 4) {
            air_server *s = &a->servers[a->server_count++];
            s->ip = inet_addr(w2);
            snprintf(s->host, sizeof(s->host), "%s", w3);
            snprintf(s->machine, sizeof(s->machine), "%s", w4);
            air_parse_mac(w5, s->mac);
        } else if (strcmp(w1, "device") == 0 && a->server_count > 0) {
            air_server *s = &a->servers[a->server_count - 1];
            if (s->device_count >= AIR_MAX_DEVICES)
                continue;
            air_device *d = &s->devices[s->device_count];
            if (sscanf(line, "%*s %31s %x %x %u %15s %63s", d->port, &d->vid, &d->pid, &d->cls, w6, w7) != 6)
                continue;
            snprintf(d->location, sizeof(d->location), "%s", w6);
            d->holder = inet_addr(w7);
            air_rest_of_line(line, 7, d->name, sizeof(d->name));
            s->device_count++;
        }
    }
    fclose(f);
    return 1;
}

#endif
