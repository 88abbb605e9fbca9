/*
 * Stand-in for the Windows Native Wifi API (wlanapi.dll) and for GetAdaptersAddresses of IP Helper
 * (iphlpapi.dll), built as libwlanapi.dll.so (and libiphlpapi.dll.so, a link to it) for Mono.
 * Only the functions that DockingManager.WlanApiWrapper calls, with their Windows x64 layouts.
 * The WLAN interface and the BSSes in range come from the air file (see air.h); WLAN profiles,
 * the connection and the registered callbacks live in memory, and notifications are fired through
 * the callbacks while the call that causes them runs. It is not a Wi-Fi implementation.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "air.h"

#define ERROR_SUCCESS 0
#define ERROR_NOT_FOUND 1168
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_STATE 5023
#define ERROR_ALREADY_EXISTS 183
#define ERROR_BUFFER_OVERFLOW 111
#define ERROR_NO_DATA 232
#define ERROR_INVALID_HANDLE 6

#define SOURCE_ACM 0x08
#define SOURCE_MSM 0x10
#define ACM_CONNECTION_START 9
#define ACM_CONNECTION_COMPLETE 10
#define ACM_CONNECTION_ATTEMPT_FAIL 11
#define ACM_SCAN_COMPLETE 7
#define ACM_DISCONNECTING 20
#define ACM_DISCONNECTED 21
#define MSM_ASSOCIATING 1
#define MSM_ASSOCIATED 2
#define MSM_AUTHENTICATING 3
#define MSM_CONNECTED 4
#define REASON_NETWORK_NOT_AVAILABLE 0x28001
#define REASON_SECURITY_MISMATCH 0x28006
#define REASON_PSK_MISMATCH_SUSPECTED 0x48014

typedef uint16_t WCHAR;
typedef void (*notification_callback)(void *data, void *context);

typedef struct { uint32_t uSSIDLength; unsigned char ucSSID[32]; } DOT11_SSID;

typedef struct {
    unsigned char InterfaceGuid[16];
    WCHAR strInterfaceDescription[256];
    uint32_t isState;
} WLAN_INTERFACE_INFO;

typedef struct {
    uint32_t dwNumberOfItems;
    uint32_t dwIndex;
    WLAN_INTERFACE_INFO InterfaceInfo[1];
} WLAN_INTERFACE_INFO_LIST;

typedef struct {
    DOT11_SSID dot11Ssid;
    uint32_t uPhyId;
    unsigned char dot11Bssid[6];
    uint32_t dot11BssType;
    uint32_t dot11BssPhyType;
    int32_t lRssi;
    uint32_t uLinkQuality;
    unsigned char bInRegDomain;
    uint16_t usBeaconPeriod;
    uint64_t ullTimestamp;
    uint64_t ullHostTimestamp;
    uint16_t usCapabilityInformation;
    uint32_t ulChCenterFrequency;
    struct { uint32_t uRateSetLength; uint16_t usRateSet[126]; } wlanRateSet;
    uint32_t ulIeOffset;
    uint32_t ulIeSize;
} WLAN_BSS_ENTRY;

typedef struct {
    uint32_t dwTotalSize;
    uint32_t dwNumberOfItems;
    WLAN_BSS_ENTRY wlanBssEntries[1];
} WLAN_BSS_LIST;

typedef struct {
    uint32_t NotificationSource;
    uint32_t NotificationCode;
    unsigned char InterfaceGuid[16];
    uint32_t dwDataSize;
    void *pData;
} WLAN_NOTIFICATION_DATA;

typedef struct {
    uint32_t wlanConnectionMode;
    WCHAR strProfileName[256];
    DOT11_SSID dot11Ssid;
    uint32_t dot11BssType;
    int32_t bSecurityEnabled;
    uint32_t wlanReasonCode;
    uint32_t dwFlags;
    WCHAR strProfileXml[1];
} WLAN_CONNECTION_NOTIFICATION_DATA;

typedef struct {
    uint32_t wlanConnectionMode;
    const WCHAR *strProfile;
    void *pDot11Ssid;
    void *pDesiredBssidList;
    uint32_t dot11BssType;
    uint32_t dwFlags;
} WLAN_CONNECTION_PARAMETERS;

typedef struct {
    uint32_t isState;
    uint32_t wlanConnectionMode;
    WCHAR strProfileName[256];
    struct {
        DOT11_SSID dot11Ssid;
        uint32_t dot11BssType;
        unsigned char dot11Bssid[6];
        uint32_t dot11PhyType;
        uint32_t uDot11PhyIndex;
        uint32_t wlanSignalQuality;
        uint32_t ulRxRate;
        uint32_t ulTxRate;
    } wlanAssociationAttributes;
    struct {
        int32_t bSecurityEnabled;
        int32_t bOneXEnabled;
        uint32_t dot11AuthAlgorithm;
        uint32_t dot11CipherAlgorithm;
    } wlanSecurityAttributes;
} WLAN_CONNECTION_ATTRIBUTES;

typedef struct { void *lpSockAddr; int32_t iSockaddrLength; } SOCKET_ADDRESS;
typedef struct { uint16_t sa_family; unsigned char sa_data[14]; } SOCKADDR;

typedef struct {
    uint64_t Alignment;
    void *Next;
    SOCKET_ADDRESS Address;
    uint32_t PrefixOrigin, SuffixOrigin, DadState, ValidLifetime, PreferredLifetime, LeaseLifetime;
    unsigned char OnLinkPrefixLength;
} IP_ADAPTER_UNICAST_ADDRESS;

typedef struct {
    uint64_t Alignment;
    void *Next;
    SOCKET_ADDRESS Address;
} IP_ADAPTER_GATEWAY_ADDRESS;

typedef struct {
    union { uint64_t Alignment; struct { uint32_t Length; uint32_t IfIndex; } s; } u;
    void *Next;
    char *AdapterName;
    void *FirstUnicastAddress, *FirstAnycastAddress, *FirstMulticastAddress, *FirstDnsServerAddress;
    WCHAR *DnsSuffix, *Description, *FriendlyName;
    unsigned char PhysicalAddress[8];
    uint32_t PhysicalAddressLength, Flags, Mtu, IfType, OperStatus, Ipv6IfIndex;
    uint32_t ZoneIndices[16];
    void *FirstPrefix;
    uint64_t TransmitLinkSpeed, ReceiveLinkSpeed;
    void *FirstWinsServerAddress, *FirstGatewayAddress;
    uint32_t Ipv4Metric, Ipv6Metric;
    uint64_t Luid;
    SOCKET_ADDRESS Dhcpv4Server;
    uint32_t CompartmentId;
    unsigned char NetworkGuid[16];
    uint32_t ConnectionType, TunnelType;
    SOCKET_ADDRESS Dhcpv6Server;
    unsigned char Dhcpv6ClientDuid[130];
    uint32_t Dhcpv6ClientDuidLength, Dhcpv6Iaid;
    void *FirstDnsSuffix;
} IP_ADAPTER_ADDRESSES;

typedef struct {
    char name[256];
    char ssid[33];
    int secured;
    char key[65];
    WCHAR *xml;
} wlan_profile;

typedef struct {
    int used;
    uint32_t sources;
    notification_callback callback;
    void *context;
} wlan_client;

#define MAX_CLIENTS 16
#define MAX_PROFILES 32

static air the_air;
static wlan_client clients[MAX_CLIENTS];
static wlan_profile profiles[MAX_PROFILES];
static int connected_bss = -1;
static char connected_profile[256];

static void reset_state(void)
{
    for (int i = 0; i < MAX_PROFILES; i++)
        free(profiles[i].xml);
    memset(clients, 0, sizeof(clients));
    memset(profiles, 0, sizeof(profiles));
    connected_bss = -1;
}

static size_t wide_length(const WCHAR *text)
{
    size_t n = 0;
    while (text && text[n]) n++;
    return n;
}

static void narrow(const WCHAR *text, char *out, size_t size)
{
    size_t i = 0;
    for (; text && text[i] && i + 1 < size; i++)
        out[i] = (char)text[i];
    out[i] = 0;
}

static void widen(const char *text, WCHAR *out, size_t size)
{
    size_t i = 0;
    for (; text[i] && i + 1 < size; i++)
        out[i] = (unsigned char)text[i];
    out[i] = 0;
}

static int valid_interface(const unsigned char *guid)
{
    return the_air.has_interface && guid != NULL && memcmp(guid, the_air.guid, 16) == 0;
}

static void notify(uint32_t source, uint32_t code, void *data, uint32_t size)
{
    WLAN_NOTIFICATION_DATA n;
    memset(&n, 0, sizeof(n));
    n.NotificationSource = source;
    n.NotificationCode = code;
    memcpy(n.InterfaceGuid, the_air.guid, 16);
    n.dwDataSize = size;
    n.pData = data;
    for (int i = 0; i < MAX_CLIENTS; i++)
        if (clients[i].used && clients[i].callback && (clients[i].sources & source))
            clients[i].callback(&n, clients[i].context);
}

static void notify_connection(uint32_t code, const char *profile, const char *ssid, int secured, uint32_t reason)
{
    WLAN_CONNECTION_NOTIFICATION_DATA data;
    memset(&data, 0, sizeof(data));
    widen(profile, data.strProfileName, 256);
    data.dot11Ssid.uSSIDLength = (uint32_t)strlen(ssid);
    memcpy(data.dot11Ssid.ucSSID, ssid, data.dot11Ssid.uSSIDLength);
    data.dot11BssType = 1;
    data.bSecurityEnabled = secured;
    data.wlanReasonCode = reason;
    notify(SOURCE_ACM, code, &data, sizeof(data));
}

static wlan_profile *find_profile(const char *name)
{
    for (int i = 0; i < MAX_PROFILES; i++)
        if (profiles[i].xml && strcmp(profiles[i].name, name) == 0)
            return &profiles[i];
    return NULL;
}

/* The text of the first <tag>...</tag> found after from, or "" */
static const char *xml_value(const char *xml, const char *from, const char *tag, char *out, size_t size)
{
    char open[64], close[64];
    snprintf(open, sizeof(open), "<%s>", tag);
    snprintf(close, sizeof(close), "</%s>", tag);
    out[0] = 0;
    const char *start = strstr(from ? from : xml, open);
    if (start == NULL)
        return NULL;
    start += strlen(open);
    const char *end = strstr(start, close);
    if (end == NULL)
        return NULL;
    size_t n = (size_t)(end - start) < size - 1 ? (size_t)(end - start) : size - 1;
    memcpy(out, start, n);
    out[n] = 0;
    return end;
}

uint32_t WlanOpenHandle(uint32_t version, void *reserved, uint32_t *negotiated, void **handle)
{
    if (air_load(&the_air))
        reset_state();
    for (int i = 0; i < MAX_CLIENTS; i++) {
        if (!clients[i].used) {
            clients[i].used = 1;
            *negotiated = version;
            *handle = (void *)(intptr_t)(i + 1);
            return ERROR_SUCCESS;
        }
    }
    return ERROR_INVALID_PARAMETER;
}

static wlan_client *client_of(void *handle)
{
    intptr_t i = (intptr_t)handle - 1;
    return (i >= 0 && i < MAX_CLIENTS && clients[i].used) ? &clients[i] : NULL;
}

uint32_t WlanCloseHandle(void *handle, void *reserved)
{
    wlan_client *c = client_of(handle);
    if (c == NULL)
        return ERROR_INVALID_HANDLE;
    memset(c, 0, sizeof(*c));
    return ERROR_SUCCESS;
}

uint32_t WlanRegisterNotification(void *handle, uint32_t sources, int ignore_duplicate, notification_callback callback,
                                  void *context, void *reserved, uint32_t *previous)
{
    wlan_client *c = client_of(handle);
    if (c == NULL)
        return ERROR_INVALID_HANDLE;
    if (previous)
        *previous = c->sources;
    c->sources = callback ? sources : 0;
    c->callback = callback;
    c->context = context;
    return ERROR_SUCCESS;
}

uint32_t WlanEnumInterfaces(void *handle, void *reserved, WLAN_INTERFACE_INFO_LIST **list)
{
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    WLAN_INTERFACE_INFO_LIST *l = calloc(1, sizeof(WLAN_INTERFACE_INFO_LIST));
    if (the_air.has_interface) {
        l->dwNumberOfItems = 1;
        memcpy(l->InterfaceInfo[0].InterfaceGuid, the_air.guid, 16);
        widen(the_air.description, l->InterfaceInfo[0].strInterfaceDescription, 256);
        l->InterfaceInfo[0].isState = connected_bss >= 0 ? 1 : 4;
    }
    *list = l;
    return ERROR_SUCCESS;
}

uint32_t WlanScan(void *handle, const unsigned char *guid, void *ssid, void *ie, void *reserved)
{
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    if (!valid_interface(guid))
        return ERROR_INVALID_PARAMETER;
    notify(SOURCE_ACM, ACM_SCAN_COMPLETE, NULL, 0);
    return ERROR_SUCCESS;
}

uint32_t WlanGetNetworkBssList(void *handle, const unsigned char *guid, void *ssid, uint32_t bss_type, int secured,
                               void *reserved, WLAN_BSS_LIST **list)
{
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    if (!valid_interface(guid))
        return ERROR_INVALID_PARAMETER;
    int n = the_air.bss_count;
    size_t ies = 0;
    for (int i = 0; i < n; i++)
        ies += the_air.bss[i].ies_len;
    size_t size = 8 + (size_t)(n > 0 ? n : 1) * sizeof(WLAN_BSS_ENTRY) + ies;
    WLAN_BSS_LIST *l = calloc(1, size);
    l->dwTotalSize = (uint32_t)size;
    l->dwNumberOfItems = (uint32_t)n;
    unsigned char *ie_area = (unsigned char *)&l->wlanBssEntries[n > 0 ? n : 1];
    for (int i = 0; i < n; i++) {
        air_bss *b = &the_air.bss[i];
        WLAN_BSS_ENTRY *e = &l->wlanBssEntries[i];
        e->dot11Ssid.uSSIDLength = (uint32_t)strlen(b->ssid);
        memcpy(e->dot11Ssid.ucSSID, b->ssid, e->dot11Ssid.uSSIDLength);
        memcpy(e->dot11Bssid, b->bssid, 6);
        e->dot11BssType = 1;
        e->dot11BssPhyType = b->frequency_mhz >= 57000 ? 9 : 7;
        e->lRssi = -50;
        e->uLinkQuality = 80;
        e->bInRegDomain = 1;
        e->usBeaconPeriod = 100;
        e->usCapabilityInformation = (uint16_t)(0x01 | (b->secured ? 0x10 : 0));
        e->ulChCenterFrequency = b->frequency_mhz * 1000;
        e->wlanRateSet.uRateSetLength = 2;
        e->wlanRateSet.usRateSet[0] = (uint16_t)(b->frequency_mhz >= 57000 ? 0x8000 | 9240 : 0x8000 | 1733);
        memcpy(ie_area, b->ies, b->ies_len);
        e->ulIeOffset = (uint32_t)(ie_area - (unsigned char *)e);
        e->ulIeSize = b->ies_len;
        ie_area += b->ies_len;
    }
    *list = l;
    return ERROR_SUCCESS;
}

uint32_t WlanQueryInterface(void *handle, const unsigned char *guid, uint32_t opcode, void *reserved, uint32_t *size,
                            void **data, void *value_type)
{
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    if (!valid_interface(guid) || opcode != 7)
        return ERROR_INVALID_PARAMETER;
    if (connected_bss < 0)
        return ERROR_INVALID_STATE;
    air_bss *b = &the_air.bss[connected_bss];
    WLAN_CONNECTION_ATTRIBUTES *a = calloc(1, sizeof(WLAN_CONNECTION_ATTRIBUTES));
    a->isState = 1;
    widen(connected_profile, a->strProfileName, 256);
    a->wlanAssociationAttributes.dot11Ssid.uSSIDLength = (uint32_t)strlen(b->ssid);
    memcpy(a->wlanAssociationAttributes.dot11Ssid.ucSSID, b->ssid, strlen(b->ssid));
    a->wlanAssociationAttributes.dot11BssType = 1;
    memcpy(a->wlanAssociationAttributes.dot11Bssid, b->bssid, 6);
    a->wlanAssociationAttributes.dot11PhyType = b->frequency_mhz >= 57000 ? 9 : 7;
    a->wlanAssociationAttributes.wlanSignalQuality = 80;
    a->wlanSecurityAttributes.bSecurityEnabled = b->secured;
    a->wlanSecurityAttributes.dot11AuthAlgorithm = b->secured ? 7 : 1;
    a->wlanSecurityAttributes.dot11CipherAlgorithm = b->secured ? 4 : 0;
    *size = sizeof(*a);
    *data = a;
    return ERROR_SUCCESS;
}

uint32_t WlanGetProfile(void *handle, const unsigned char *guid, const WCHAR *name, void *reserved, WCHAR **xml,
                        uint32_t *flags, uint32_t *access)
{
    char n[256];
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    if (!valid_interface(guid))
        return ERROR_INVALID_PARAMETER;
    narrow(name, n, sizeof(n));
    wlan_profile *p = find_profile(n);
    if (p == NULL)
        return ERROR_NOT_FOUND;
    size_t len = wide_length(p->xml);
    *xml = malloc((len + 1) * sizeof(WCHAR));
    memcpy(*xml, p->xml, (len + 1) * sizeof(WCHAR));
    return ERROR_SUCCESS;
}

uint32_t WlanSetProfile(void *handle, const unsigned char *guid, uint32_t flags, const WCHAR *xml, const WCHAR *security,
                        int overwrite, void *reserved, uint32_t *reason)
{
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    if (!valid_interface(guid) || xml == NULL)
        return ERROR_INVALID_PARAMETER;
    size_t len = wide_length(xml);
    char *text = malloc(len + 1), name[256], ssid[64], auth[64], key[65];
    narrow(xml, text, len + 1);
    const char *after_name = xml_value(text, NULL, "name", name, sizeof(name));
    const char *ssid_config = strstr(text, "<SSIDConfig>");
    xml_value(text, ssid_config ? ssid_config : after_name, "name", ssid, sizeof(ssid));
    xml_value(text, NULL, "authentication", auth, sizeof(auth));
    xml_value(text, NULL, "keyMaterial", key, sizeof(key));
    free(text);
    *reason = 0;
    if (name[0] == 0)
        return ERROR_INVALID_PARAMETER;
    wlan_profile *p = find_profile(name);
    if (p != NULL && !overwrite)
        return ERROR_ALREADY_EXISTS;
    for (int i = 0; p == NULL && i < MAX_PROFILES; i++)
        if (profiles[i].xml == NULL)
            p = &profiles[i];
    if (p == NULL)
        return ERROR_INVALID_PARAMETER;
    free(p->xml);
    snprintf(p->name, sizeof(p->name), "%s", name);
    snprintf(p->ssid, sizeof(p->ssid), "%s", ssid);
    p->secured = strcmp(auth, "open") != 0;
    snprintf(p->key, sizeof(p->key), "%s", key);
    p->xml = malloc((len + 1) * sizeof(WCHAR));
    memcpy(p->xml, xml, (len + 1) * sizeof(WCHAR));
    return ERROR_SUCCESS;
}

uint32_t WlanDeleteProfile(void *handle, const unsigned char *guid, const WCHAR *name, void *reserved)
{
    char n[256];
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    if (!valid_interface(guid))
        return ERROR_INVALID_PARAMETER;
    narrow(name, n, sizeof(n));
    wlan_profile *p = find_profile(n);
    if (p == NULL)
        return ERROR_NOT_FOUND;
    free(p->xml);
    memset(p, 0, sizeof(*p));
    return ERROR_SUCCESS;
}

static void disconnect_now(void)
{
    if (connected_bss < 0)
        return;
    air_bss *b = &the_air.bss[connected_bss];
    notify_connection(ACM_DISCONNECTING, connected_profile, b->ssid, b->secured, 0);
    connected_bss = -1;
    notify_connection(ACM_DISCONNECTED, connected_profile, b->ssid, b->secured, 0);
}

uint32_t WlanConnect(void *handle, const unsigned char *guid, const WLAN_CONNECTION_PARAMETERS *parameters, void *reserved)
{
    char name[256];
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    if (!valid_interface(guid) || parameters == NULL || parameters->wlanConnectionMode != 0)
        return ERROR_INVALID_PARAMETER;
    narrow(parameters->strProfile, name, sizeof(name));
    wlan_profile *p = find_profile(name);
    if (p == NULL)
        return ERROR_NOT_FOUND;
    disconnect_now();
    int found = -1;
    for (int i = 0; i < the_air.bss_count && found < 0; i++)
        if (strcmp(the_air.bss[i].ssid, p->ssid) == 0)
            found = i;
    notify_connection(ACM_CONNECTION_START, p->name, p->ssid, p->secured, 0);
    uint32_t reason = 0;
    if (found < 0) {
        reason = REASON_NETWORK_NOT_AVAILABLE;
    } else {
        air_bss *b = &the_air.bss[found];
        notify(SOURCE_MSM, MSM_ASSOCIATING, NULL, 0);
        notify(SOURCE_MSM, MSM_ASSOCIATED, NULL, 0);
        if (b->secured != p->secured)
            reason = REASON_SECURITY_MISMATCH;
        else if (b->secured) {
            notify(SOURCE_MSM, MSM_AUTHENTICATING, NULL, 0);
            if (strcmp(b->key, p->key) != 0)
                reason = REASON_PSK_MISMATCH_SUSPECTED;
        }
    }
    if (reason != 0) {
        notify_connection(ACM_CONNECTION_ATTEMPT_FAIL, p->name, p->ssid, p->secured, reason);
        notify_connection(ACM_CONNECTION_COMPLETE, p->name, p->ssid, p->secured, reason);
        return ERROR_SUCCESS;
    }
    connected_bss = found;
    snprintf(connected_profile, sizeof(connected_profile), "%s", p->name);
    notify(SOURCE_MSM, MSM_CONNECTED, NULL, 0);
    notify_connection(ACM_CONNECTION_COMPLETE, p->name, p->ssid, p->secured, 0);
    return ERROR_SUCCESS;
}

uint32_t WlanDisconnect(void *handle, const unsigned char *guid, void *reserved)
{
    if (client_of(handle) == NULL)
        return ERROR_INVALID_HANDLE;
    if (!valid_interface(guid))
        return ERROR_INVALID_PARAMETER;
    disconnect_now();
    return ERROR_SUCCESS;
}

void WlanFreeMemory(void *memory)
{
    free(memory);
}

/* IP Helper: the air's WLAN interface as the only adapter; its address and gateway only while connected. */
uint32_t GetAdaptersAddresses(uint32_t family, uint32_t flags, void *reserved, IP_ADAPTER_ADDRESSES *buffer, uint32_t *size)
{
    if (air_load(&the_air))
        reset_state();
    if (!the_air.has_interface)
        return ERROR_NO_DATA;
    const char *friendly = "Wi-Fi";
    size_t desc_len = strlen(the_air.description) + 1, friendly_len = strlen(friendly) + 1;
    size_t needed = sizeof(IP_ADAPTER_ADDRESSES) + sizeof(IP_ADAPTER_UNICAST_ADDRESS) + sizeof(IP_ADAPTER_GATEWAY_ADDRESS) +
                    2 * sizeof(SOCKADDR) + sizeof(the_air.guid_text) + (desc_len + friendly_len + 1) * sizeof(WCHAR);
    if (buffer == NULL || *size < needed) {
        *size = (uint32_t)needed;
        return ERROR_BUFFER_OVERFLOW;
    }
    memset(buffer, 0, needed);
    IP_ADAPTER_ADDRESSES *a = buffer;
    IP_ADAPTER_UNICAST_ADDRESS *unicast = (IP_ADAPTER_UNICAST_ADDRESS *)(a + 1);
    IP_ADAPTER_GATEWAY_ADDRESS *gateway = (IP_ADAPTER_GATEWAY_ADDRESS *)(unicast + 1);
    SOCKADDR *addresses = (SOCKADDR *)(gateway + 1);
    char *name = (char *)(addresses + 2);
    WCHAR *strings = (WCHAR *)(name + sizeof(the_air.guid_text));
    int connected = connected_bss >= 0;

    a->u.s.Length = sizeof(IP_ADAPTER_ADDRESSES);
    a->u.s.IfIndex = 12;
    snprintf(name, sizeof(the_air.guid_text), "%s", the_air.guid_text);
    a->AdapterName = name;
    a->DnsSuffix = strings;
    a->Description = strings + 1;
    widen(the_air.description, a->Description, desc_len);
    a->FriendlyName = a->Description + desc_len;
    widen(friendly, a->FriendlyName, friendly_len);
    memcpy(a->PhysicalAddress, the_air.guid + 10, 6);
    a->PhysicalAddressLength = 6;
    a->Mtu = 1500;
    a->IfType = 71;
    a->OperStatus = connected ? 1 : 2;
    a->Ipv4Metric = 25;
    memcpy(a->NetworkGuid, the_air.guid, 16);
    a->ConnectionType = 1;
    if (connected) {
        air_bss *b = &the_air.bss[connected_bss];
        a->TransmitLinkSpeed = a->ReceiveLinkSpeed = b->frequency_mhz >= 57000 ? 4620000000ULL : 866700000ULL;
        if (the_air.pc_ip) {
            addresses[0].sa_family = 2;
            memcpy(addresses[0].sa_data + 2, &the_air.pc_ip, 4);
            unicast->Alignment = sizeof(*unicast);
            unicast->Address.lpSockAddr = &addresses[0];
            unicast->Address.iSockaddrLength = 16;
            unicast->DadState = 4;
            unicast->OnLinkPrefixLength = 8;
            a->FirstUnicastAddress = unicast;
        }
        if ((flags & 0x0080) && the_air.dock_ip) {
            addresses[1].sa_family = 2;
            memcpy(addresses[1].sa_data + 2, &the_air.dock_ip, 4);
            gateway->Alignment = sizeof(*gateway);
            gateway->Address.lpSockAddr = &addresses[1];
            gateway->Address.iSockaddrLength = 16;
            a->FirstGatewayAddress = gateway;
        }
    }
    return ERROR_SUCCESS;
}
