/*
 * Stand-in for the Silex SX Virtual Link client library (the Sxuptp functions) and for the docks'
 * USB servers it talks to, built as libsxuptp.dll.so for Mono. Only the functions that SilexWrapper
 * calls. The servers and their devices come from the air file (see air.h); which PC address holds
 * each device is kept in memory: connecting gives a free device to the PC's address from the air
 * file, disconnecting frees it again. No USB traffic is carried.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include "air.h"

#define SX_SUCCESS 0
#define SX_NOT_FOUND 2
#define SX_BUSY 3

#define STATUS_CONNECTABLE 1
#define STATUS_CONNECTED 2
#define STATUS_IN_USE 3

#pragma pack(push, 1)
typedef struct {
    unsigned char bNodeaddr[6];
    uint32_t dwIp;
    char szMachineType[16];
    char szHostName[16];
} SXPSERVER;

typedef struct {
    char PortName[32];
    char DeviceName[64];
    uint32_t IpPc;
    uint16_t Status;
    uint16_t Vid;
    uint16_t Pid;
    char Location[16];
    uint16_t Class;
} SXUSBDEVICE;

typedef struct {
    const char *lpszInstanceId;
} SXDEVINST;
#pragma pack(pop)

static air the_air;

static air_server *find_server(uint32_t ip)
{
    air_load(&the_air);
    for (int i = 0; i < the_air.server_count; i++)
        if (the_air.servers[i].ip == ip)
            return &the_air.servers[i];
    return NULL;
}

static air_device *find_device(air_server *server, const char *port)
{
    for (int i = 0; server != NULL && i < server->device_count; i++)
        if (strncmp(server->devices[i].port, port, 32) == 0)
            return &server->devices[i];
    return NULL;
}

static uint16_t status_of(const air_device *d)
{
    if (d->holder == 0)
        return STATUS_CONNECTABLE;
    return d->holder == the_air.pc_ip ? STATUS_CONNECTED : STATUS_IN_USE;
}

static void fill_server(SXPSERVER *out, const air_server *s)
{
    memset(out, 0, sizeof(*out));
    memcpy(out->bNodeaddr, s->mac, 6);
    out->dwIp = s->ip;
    strncpy(out->szMachineType, s->machine, sizeof(out->szMachineType) - 1);
    strncpy(out->szHostName, s->host, sizeof(out->szHostName) - 1);
}

int SxuptpGetServerInfo(uint32_t ip, SXPSERVER *server)
{
    air_server *s = find_server(ip);
    if (s == NULL)
        return SX_NOT_FOUND;
    fill_server(server, s);
    return SX_SUCCESS;
}

int SxuptpEnumServers(SXPSERVER *servers, uint32_t *count)
{
    air_load(&the_air);
    uint32_t n = 0;
    for (int i = 0; i < the_air.server_count; i++, n++)
        if (servers != NULL && n < *count)
            fill_server(&servers[n], &the_air.servers[i]);
    *count = servers != NULL && n > *count ? *count : n;
    return SX_SUCCESS;
}

int SxuptpEnumDevices(uint32_t ip, SXUSBDEVICE *devices, uint32_t *count)
{
    air_server *s = find_server(ip);
    if (s == NULL)
        return SX_NOT_FOUND;
    uint32_t n = (uint32_t)s->device_count;
    if (devices != NULL) {
        if (n > *count)
            n = *count;
        for (uint32_t i = 0; i < n; i++) {
            air_device *d = &s->devices[i];
            SXUSBDEVICE *out = &devices[i];
            memset(out, 0, sizeof(*out));
            strncpy(out->PortName, d->port, sizeof(out->PortName) - 1);
            strncpy(out->DeviceName, d->name, sizeof(out->DeviceName) - 1);
            out->IpPc = d->holder;
            out->Status = status_of(d);
            out->Vid = (uint16_t)d->vid;
            out->Pid = (uint16_t)d->pid;
            strncpy(out->Location, d->location, sizeof(out->Location) - 1);
            out->Class = (uint16_t)d->cls;
        }
    }
    *count = n;
    return SX_SUCCESS;
}

int SxuptpConnectDevice(const SXPSERVER *server, const SXUSBDEVICE *device)
{
    air_device *d = find_device(find_server(server->dwIp), device->PortName);
    if (d == NULL)
        return SX_NOT_FOUND;
    if (d->holder != 0 && d->holder != the_air.pc_ip)
        return SX_BUSY;
    d->holder = the_air.pc_ip;
    return SX_SUCCESS;
}

int SxuptpDisconnectDevice(const SXPSERVER *server, const SXUSBDEVICE *device)
{
    air_device *d = find_device(find_server(server->dwIp), device->PortName);
    if (d == NULL)
        return SX_NOT_FOUND;
    if (d->holder != 0 && d->holder != the_air.pc_ip)
        return SX_BUSY;
    d->holder = 0;
    return SX_SUCCESS;
}

int SxuptpGetDeviceStatus(const SXPSERVER *server, const SXUSBDEVICE *device, uint32_t *status)
{
    air_device *d = find_device(find_server(server->dwIp), device->PortName);
    if (d == NULL)
        return SX_NOT_FOUND;
    *status = status_of(d);
    return SX_SUCCESS;
}

/* The instance id of the virtual USB device, which exists only while this PC holds the device. */
int SxuptpGetDeviceInstance(uint32_t ip, const char *location, SXDEVINST *instance)
{
    air_server *s = find_server(ip);
    for (int i = 0; s != NULL && location != NULL && i < s->device_count; i++) {
        air_device *d = &s->devices[i];
        if (strcmp(d->location, location) == 0 && d->holder != 0 && d->holder == the_air.pc_ip) {
            snprintf(d->instance_id, sizeof(d->instance_id), "USB\\VID_%04X&PID_%04X\\%s", d->vid, d->pid, d->location);
            instance->lpszInstanceId = d->instance_id;
            return SX_SUCCESS;
        }
    }
    return SX_NOT_FOUND;
}
