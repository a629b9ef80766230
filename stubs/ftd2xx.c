/*
 * Plain stand-in for FTDI's D2XX driver library and its FT232R devices, for machines with no
 * driver and no USB device. It is not the driver: it exports only the functions that
 * src/FTDI.cs calls, with the argument types its externs pass, and FT_GetBitMode for the tests.
 *
 * Attached devices: the file named by the environment variable FTD2XX_DEVICES, one FT232R a
 * line: its serial number, then optionally its COM port number. The file is read afresh on each
 * listing and open, so editing it plugs and unplugs devices. Variable unset: no devices.
 * Each device has a loopback plug on its serial line, four CBUS pins, 64 EEPROM words and an
 * EEPROM record, factory-set; these last while the process runs.
 *
 * Build: gcc -shared -fPIC -o libftd2xx.so ftd2xx.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR,
       FT_INVALID_PARAMETER = 6, FT_NOT_SUPPORTED = 17 };
#define FT_DEVICE_232R 5
#define FT_LIST_BY_INDEX 0x40000000
#define FT_OPEN_BY_SERIAL_NUMBER 1
#define STUB_VERSION 0x00010000 /* 1.0.0 */
#define MAX_DEVICES 16
#define QUEUE_SIZE 4096

/* FT_PROGRAM_DATA through Cbus4, in the order and types of src/FTDI_TYPES.cs. */
typedef struct {
    uint32_t Signature1, Signature2, Version;
    uint16_t VendorId, ProductId;
    char *Manufacturer, *ManufacturerId, *Description, *SerialNumber;
    uint16_t MaxPower, PnP, SelfPowered, RemoteWakeup;
    uint8_t Rev4, IsoIn, IsoOut, PullDownEnable, SerNumEnable, USBVersionEnable;
    uint16_t USBVersion;
    uint8_t Rev5, IsoInA, IsoInB, IsoOutA, IsoOutB, PullDownEnable5, SerNumEnable5, USBVersionEnable5;
    uint16_t USBVersion5;
    uint8_t AIsHighCurrent, BIsHighCurrent, IFAIsFifo, IFAIsFifoTar, IFAIsFastSer, AIsVCP;
    uint8_t IFBIsFifo, IFBIsFifoTar, IFBIsFastSer, BIsVCP;
    uint8_t UseExtOsc, HighDriveIOs, EndpointSize, PullDownEnableR, SerNumEnableR;
    uint8_t InvertTXD, InvertRXD, InvertRTS, InvertCTS, InvertDTR, InvertDSR, InvertDCD, InvertRI;
    uint8_t Cbus[5];
} FT_PROGRAM_DATA;

/* One FT232R, known by its serial number once it has been attached. */
typedef struct {
    char serial[16];
    int32_t com;
    uint32_t handle; /* 0 while not open */
    /* serial line of the open handle: a loopback plug */
    uint32_t baud, read_timeout, write_timeout;
    uint8_t bits, stop, parity;
    uint16_t flow;
    uint8_t queue[QUEUE_SIZE];
    uint32_t queued;
    uint8_t cbus_dir, cbus_out;
    uint16_t words[64];
    /* EEPROM record */
    uint16_t vid, pid, max_power;
    uint8_t cbus[5];
    char strings[4][64];
} Device;

static Device devices[MAX_DEVICES];
static int known;
static int attached[MAX_DEVICES], attached_count;
static uint32_t next_handle = 1;
static uint32_t usb_vid = 0x0403, usb_pid = 0x6001;
static const size_t string_size[4] = { 32, 16, 64, 16 };

static void copy_string(char *to, const char *from, size_t size)
{
    strncpy(to, from, size - 1);
    to[size - 1] = 0;
}

static Device *device_of(const char *serial, int32_t com)
{
    int i;
    Device *d;
    for (i = 0; i < known; i++)
        if (strcmp(devices[i].serial, serial) == 0) {
            devices[i].com = com;
            return &devices[i];
        }
    if (known == MAX_DEVICES)
        return NULL;
    d = &devices[known++];
    copy_string(d->serial, serial, sizeof d->serial);
    d->com = com;
    d->vid = 0x0403;
    d->pid = 0x6001;
    d->max_power = 90;
    memcpy(d->cbus, "\x03\x02\x00\x01\x05", 5); /* TXLED, RXLED, TXDEN, PWRON, SLEEP */
    copy_string(d->strings[0], "FTDI", string_size[0]);
    copy_string(d->strings[1], "FT", string_size[1]);
    copy_string(d->strings[2], "FT232R USB UART", string_size[2]);
    copy_string(d->strings[3], serial, string_size[3]);
    return d;
}

/* Reads the devices file into attached[]; FT_IO_ERROR when the file named is missing. */
static uint32_t scan(void)
{
    const char *name = getenv("FTD2XX_DEVICES");
    char line[256], serial[64];
    int32_t com;
    int fields;
    Device *d;
    FILE *f;
    attached_count = 0;
    if (name == NULL)
        return FT_OK;
    if ((f = fopen(name, "r")) == NULL)
        return FT_IO_ERROR;
    while (fgets(line, sizeof line, f) != NULL && attached_count < MAX_DEVICES) {
        fields = sscanf(line, "%63s %d", serial, &com);
        if (fields >= 1 && (d = device_of(serial, fields == 2 ? com : -1)) != NULL)
            attached[attached_count++] = (int)(d - devices);
    }
    fclose(f);
    return FT_OK;
}

static Device *open_device(uint32_t handle)
{
    int i;
    for (i = 0; i < known; i++)
        if (handle != 0 && devices[i].handle == handle)
            return &devices[i];
    return NULL;
}

static uint32_t open_attached(Device *d, uint32_t *handle)
{
    if (d == NULL)
        return FT_DEVICE_NOT_FOUND;
    if (d->handle != 0)
        return FT_DEVICE_NOT_OPENED;
    d->handle = *handle = next_handle++;
    d->bits = 8;
    d->queued = 0;
    return FT_OK;
}

#define OPEN_DEVICE(d, handle) Device *d = open_device(handle); if (d == NULL) return FT_INVALID_HANDLE

uint32_t FT_CreateDeviceInfoList(uint32_t *count)
{
    uint32_t ret = scan();
    *count = attached_count;
    return ret;
}

uint32_t FT_ListDevices(void *arg1, char *buffer, uint32_t flags)
{
    uintptr_t index = (uintptr_t)arg1;
    uint32_t ret;
    if (flags != (FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER))
        return FT_NOT_SUPPORTED;
    if ((ret = scan()) != FT_OK)
        return ret;
    if (index >= (uintptr_t)attached_count)
        return FT_DEVICE_NOT_FOUND;
    strcpy(buffer, devices[attached[index]].serial);
    return FT_OK;
}

uint32_t FT_Open(uint32_t index, uint32_t *handle)
{
    uint32_t ret = scan();
    if (ret != FT_OK)
        return ret;
    return open_attached(index < (uint32_t)attached_count ? &devices[attached[index]] : NULL, handle);
}

uint32_t FT_OpenEx(const char *serial, uint32_t flags, uint32_t *handle)
{
    int i;
    uint32_t ret = scan();
    if (ret != FT_OK)
        return ret;
    if (flags != FT_OPEN_BY_SERIAL_NUMBER)
        return FT_NOT_SUPPORTED;
    for (i = 0; i < attached_count; i++)
        if (strcmp(devices[attached[i]].serial, serial) == 0)
            return open_attached(&devices[attached[i]], handle);
    return FT_DEVICE_NOT_FOUND;
}

uint32_t FT_Close(uint32_t handle)
{
    OPEN_DEVICE(d, handle);
    d->handle = 0;
    return FT_OK;
}

uint32_t FT_CyclePort(uint32_t handle)
{
    OPEN_DEVICE(d, handle);
    return FT_OK;
}

uint32_t FT_GetDeviceInfo(uint32_t handle, uint32_t *type, uint32_t *id, char *serial, char *description, void *dummy)
{
    OPEN_DEVICE(d, handle);
    *type = FT_DEVICE_232R;
    *id = (uint32_t)d->vid << 16 | d->pid;
    strcpy(serial, d->serial);
    strcpy(description, d->strings[2]);
    return FT_OK;
}

uint32_t FT_GetLibraryVersion(uint32_t *version)
{
    *version = STUB_VERSION;
    return FT_OK;
}

uint32_t FT_GetDriverVersion(uint32_t handle, uint32_t *version)
{
    OPEN_DEVICE(d, handle);
    *version = STUB_VERSION;
    return FT_OK;
}

uint32_t FT_GetComPortNumber(uint32_t handle, int32_t *com)
{
    OPEN_DEVICE(d, handle);
    *com = d->com;
    return FT_OK;
}

uint32_t FT_SetVIDPID(uint32_t vid, uint32_t pid)
{
    usb_vid = vid;
    usb_pid = pid;
    return FT_OK;
}

uint32_t FT_GetVIDPID(uint32_t *vid, uint32_t *pid)
{
    *vid = usb_vid;
    *pid = usb_pid;
    return FT_OK;
}

uint32_t FT_SetTimeouts(uint32_t handle, uint32_t read_timeout, uint32_t write_timeout)
{
    OPEN_DEVICE(d, handle);
    d->read_timeout = read_timeout;
    d->write_timeout = write_timeout;
    return FT_OK;
}

uint32_t FT_SetDataCharacteristics(uint32_t handle, uint8_t bits, uint8_t stop, uint8_t parity)
{
    OPEN_DEVICE(d, handle);
    d->bits = bits;
    d->stop = stop;
    d->parity = parity;
    return FT_OK;
}

uint32_t FT_SetFlowControl(uint32_t handle, uint16_t flow, uint8_t xon, uint8_t xoff)
{
    OPEN_DEVICE(d, handle);
    d->flow = flow;
    return FT_OK;
}

uint32_t FT_SetBaudRate(uint32_t handle, uint32_t baud)
{
    OPEN_DEVICE(d, handle);
    d->baud = baud;
    return FT_OK;
}

uint32_t FT_Write(uint32_t handle, const uint8_t *buffer, uint32_t size, uint32_t *written)
{
    uint32_t i;
    OPEN_DEVICE(d, handle);
    /* the loopback plug: with 7 data bits the eighth bit of each byte is lost on the line */
    for (i = 0; i < size && d->queued < QUEUE_SIZE; i++)
        d->queue[d->queued++] = d->bits == 7 ? buffer[i] & 0x7F : buffer[i];
    *written = i;
    return FT_OK;
}

uint32_t FT_GetQueueStatus(uint32_t handle, uint32_t *queued)
{
    OPEN_DEVICE(d, handle);
    *queued = d->queued;
    return FT_OK;
}

uint32_t FT_Read(uint32_t handle, uint8_t *buffer, uint32_t size, uint32_t *received)
{
    uint32_t n;
    OPEN_DEVICE(d, handle);
    n = size < d->queued ? size : d->queued;
    memcpy(buffer, d->queue, n);
    memmove(d->queue, d->queue + n, d->queued - n);
    d->queued -= n;
    *received = n;
    return FT_OK;
}

/* Mode 0x20 is CBUS bit-bang: directions of CBUS3..0 in the high nibble, levels in the low. */
uint32_t FT_SetBitMode(uint32_t handle, uint8_t mask, uint8_t mode)
{
    OPEN_DEVICE(d, handle);
    if (mode != 0x20)
        return FT_NOT_SUPPORTED;
    d->cbus_dir = mask >> 4;
    d->cbus_out = mask & 0x0F;
    return FT_OK;
}

/* Levels on CBUS3..0: an output drives its level, an input is pulled up. */
uint32_t FT_GetBitMode(uint32_t handle, uint8_t *levels)
{
    OPEN_DEVICE(d, handle);
    *levels = (d->cbus_out & d->cbus_dir) | (~d->cbus_dir & 0x0F);
    return FT_OK;
}

uint32_t FT_ReadEE(uint32_t handle, uint32_t offset, uint16_t *value)
{
    OPEN_DEVICE(d, handle);
    if (offset >= 64)
        return FT_INVALID_PARAMETER;
    *value = d->words[offset];
    return FT_OK;
}

uint32_t FT_WriteEE(uint32_t handle, uint32_t offset, uint16_t value)
{
    OPEN_DEVICE(d, handle);
    if (offset >= 64)
        return FT_INVALID_PARAMETER;
    d->words[offset] = value;
    return FT_OK;
}

uint32_t FT_EE_ReadEx(uint32_t handle, FT_PROGRAM_DATA *data, char *manufacturer, char *manufacturer_id, char *description, char *serial)
{
    char *strings[4] = { manufacturer, manufacturer_id, description, serial };
    int i;
    OPEN_DEVICE(d, handle);
    if (data->Signature1 != 0 || data->Signature2 != 0xFFFFFFFF)
        return FT_INVALID_PARAMETER;
    data->VendorId = d->vid;
    data->ProductId = d->pid;
    data->MaxPower = d->max_power;
    memcpy(data->Cbus, d->cbus, 5);
    for (i = 0; i < 4; i++)
        strcpy(strings[i], d->strings[i]);
    return FT_OK;
}

uint32_t FT_EE_ProgramEx(uint32_t handle, FT_PROGRAM_DATA *data, char *manufacturer, char *manufacturer_id, char *description, char *serial)
{
    const char *strings[4] = { manufacturer, manufacturer_id, description, serial };
    int i;
    OPEN_DEVICE(d, handle);
    if (data->Signature1 != 0 || data->Signature2 != 0xFFFFFFFF)
        return FT_INVALID_PARAMETER;
    d->vid = data->VendorId;
    d->pid = data->ProductId;
    d->max_power = data->MaxPower;
    memcpy(d->cbus, data->Cbus, 5);
    for (i = 0; i < 4; i++)
        copy_string(d->strings[i], strings[i], string_size[i]);
    return FT_OK;
}
