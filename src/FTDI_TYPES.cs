using System;
using System.Runtime.InteropServices;

namespace LV3327
{
    /// <summary>
    /// Events raised by the detect timer of FTDI.
    /// </summary>
    public enum FTDI_EVENTS
    {
        ADD_DEVICE,
        REM_DEVICE,
        UNKNOWN_ERROR
    }

    #region FTDI's FT_TYPES
    /// <summary>
    /// Status codes returned by every D2XX function.
    /// </summary>
    public enum FT_STATUS : UInt32
    {
        FT_OK = 0,
        FT_INVALID_HANDLE = 1,
        FT_DEVICE_NOT_FOUND = 2,
        FT_DEVICE_NOT_OPENED = 3,
        FT_IO_ERROR = 4,
        FT_INSUFFICIENT_RESOURCES = 5,
        FT_INVALID_PARAMETER = 6,
        FT_INVALID_BAUD_RATE = 7,
        FT_DEVICE_NOT_OPENED_FOR_ERASE = 8,
        FT_DEVICE_NOT_OPENED_FOR_WRITE = 9,
        FT_FAILED_TO_WRITE_DEVICE = 10,
        FT_EEPROM_READ_FAILED = 11,
        FT_EEPROM_WRITE_FAILED = 12,
        FT_EEPROM_ERASE_FAILED = 13,
        FT_EEPROM_NOT_PRESENT = 14,
        FT_EEPROM_NOT_PROGRAMMED = 15,
        FT_INVALID_ARGS = 16,
        FT_NOT_SUPPORTED = 17,
        FT_OTHER_ERROR = 18
    }

    public enum FT_DEVICE : UInt32
    {
        FT_DEVICE_BM = 0,
        FT_DEVICE_AM = 1,
        FT_DEVICE_100AX = 2,
        FT_DEVICE_UNKNOWN = 3,
        FT_DEVICE_2232C = 4,
        FT_DEVICE_232R = 5,
        FT_DEVICE_2232H = 6,
        FT_DEVICE_4232H = 7,
        FT_DEVICE_232H = 8
    }

    /// <summary>
    /// Flags of FT_ListDevices.
    /// </summary>
    public enum FT_LIST_OPTION : UInt32
    {
        FT_LIST_BY_INDEX = 0x40000000,
        FT_OPEN_BY_SERIAL_NUMBER = 1
    }

    /// <summary>
    /// Flags of FT_OpenEx.
    /// </summary>
    public enum FT_OPEN_OPTION : UInt32
    {
        FT_OPEN_BY_SERIAL_NUMBER = 1
    }

    public enum FT_BAUDRATES : UInt32
    {
        FT_BAUD_300 = 300,
        FT_BAUD_600 = 600,
        FT_BAUD_1200 = 1200,
        FT_BAUD_2400 = 2400,
        FT_BAUD_4800 = 4800,
        FT_BAUD_9600 = 9600,
        FT_BAUD_14400 = 14400,
        FT_BAUD_19200 = 19200,
        FT_BAUD_38400 = 38400,
        FT_BAUD_57600 = 57600,
        FT_BAUD_115200 = 115200,
        FT_BAUD_230400 = 230400,
        FT_BAUD_460800 = 460800,
        FT_BAUD_921600 = 921600
    }

    public enum FT_DATABITS : byte
    {
        FT_BITS_8 = 8,
        FT_BITS_7 = 7
    }

    public enum FT_STOPBITS : byte
    {
        FT_STOP_BITS_1 = 0,
        FT_STOP_BITS_2 = 2
    }

    public enum FT_PARITYBITS : byte
    {
        FT_PARITY_NONE = 0,
        FT_PARITY_ODD = 1,
        FT_PARITY_EVEN = 2,
        FT_PARITY_MARK = 3,
        FT_PARITY_SPACE = 4
    }

    public enum FT_FLOWCONTROL : UInt16
    {
        FT_FLOW_NONE = 0x0000,
        FT_FLOW_RTS_CTS = 0x0100,
        FT_FLOW_DTR_DSR = 0x0200,
        FT_FLOW_XON_XOFF = 0x0400
    }

    /// <summary>
    /// Direction of a CBUS pin in bit-bang mode.
    /// </summary>
    public enum FT_CBUSIO : byte
    {
        INPUT = 0,
        OUTPUT = 1
    }

    /// <summary>
    /// Signal of a CBUS pin of FT232R, kept in the EEPROM. IOMODE is needed for CBUS bit-bang.
    /// </summary>
    public enum FT_FT232R_CBUSSIGNAL : byte
    {
        TXDEN = 0x00,
        PWRON = 0x01,
        RXLED = 0x02,
        TXLED = 0x03,
        TXRXLED = 0x04,
        SLEEP = 0x05,
        CLK48 = 0x06,
        CLK24 = 0x07,
        CLK12 = 0x08,
        CLK6 = 0x09,
        IOMODE = 0x0A,
        BITBANG_WR = 0x0B,
        BITBANG_RD = 0x0C
    }
    #endregion

    #region FTDI's FT_STRUCTS
    /// <summary>
    /// USB Vendor ID and Product ID.
    /// </summary>
    public struct USBID
    {
        public UInt32 VID;
        public UInt32 PID;

        public USBID(UInt32 VID, UInt32 PID)
        {
            this.VID = VID;
            this.PID = PID;
        }
    }

    /// <summary>
    /// The driver's FT_PROGRAM_DATA through the FT232H extensions (Version = 5).
    /// FT_EE_ReadEx and FT_EE_ProgramEx take the strings as separate buffers, so the four
    /// pointers are not used by them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FT_PROGRAM_DATA
    {
        public UInt32 Signature1;   // 0x00000000
        public UInt32 Signature2;   // 0xFFFFFFFF
        public UInt32 Version;      // 0 original, 1 FT2232, 2 FT232R, 3 FT2232H, 4 FT4232H, 5 FT232H
        public UInt16 VendorId;
        public UInt16 ProductId;
        public IntPtr Manufacture;
        public IntPtr ManufactureID;
        public IntPtr Description;
        public IntPtr SerialNumber;
        public UInt16 MaxPower;     // mA
        public UInt16 PnP;
        public UInt16 SelfPowered;
        public UInt16 RemoteWakeup;
        // FT232B extensions
        public byte Rev4, IsoIn, IsoOut, PullDownEnable, SerNumEnable, USBVersionEnable;
        public UInt16 USBVersion;
        // FT2232 extensions
        public byte Rev5, IsoInA, IsoInB, IsoOutA, IsoOutB, PullDownEnable5, SerNumEnable5, USBVersionEnable5;
        public UInt16 USBVersion5;
        public byte AIsHighCurrent, BIsHighCurrent, IFAIsFifo, IFAIsFifoTar, IFAIsFastSer, AIsVCP;
        public byte IFBIsFifo, IFBIsFifoTar, IFBIsFastSer, BIsVCP;
        // FT232R extensions
        public byte UseExtOsc, HighDriveIOs, EndpointSize, PullDownEnableR, SerNumEnableR;
        public byte InvertTXD, InvertRXD, InvertRTS, InvertCTS, InvertDTR, InvertDSR, InvertDCD, InvertRI;
        public byte Cbus0, Cbus1, Cbus2, Cbus3, Cbus4, RIsD2XX;
        // FT2232H extensions
        public byte PullDownEnable7, SerNumEnable7;
        public byte ALSlowSlew, ALSchmittInput, ALDriveCurrent, AHSlowSlew, AHSchmittInput, AHDriveCurrent;
        public byte BLSlowSlew, BLSchmittInput, BLDriveCurrent, BHSlowSlew, BHSchmittInput, BHDriveCurrent;
        public byte IFAIsFifo7, IFAIsFifoTar7, IFAIsFastSer7, AIsVCP7, IFBIsFifo7, IFBIsFifoTar7, IFBIsFastSer7, BIsVCP7;
        public byte PowerSaveEnable;
        // FT4232H extensions
        public byte PullDownEnable8, SerNumEnable8;
        public byte ASlowSlew, ASchmittInput, ADriveCurrent, BSlowSlew, BSchmittInput, BDriveCurrent;
        public byte CSlowSlew, CSchmittInput, CDriveCurrent, DSlowSlew, DSchmittInput, DDriveCurrent;
        public byte ARIIsTXDEN, BRIIsTXDEN, CRIIsTXDEN, DRIIsTXDEN, AIsVCP8, BIsVCP8, CIsVCP8, DIsVCP8;
        // FT232H extensions
        public byte PullDownEnableH, SerNumEnableH;
        public byte ACSlowSlewH, ACSchmittInputH, ACDriveCurrentH, ADSlowSlewH, ADSchmittInputH, ADDriveCurrentH;
        public byte Cbus0H, Cbus1H, Cbus2H, Cbus3H, Cbus4H, Cbus5H, Cbus6H, Cbus7H, Cbus8H, Cbus9H;
        public byte IsFifoH, IsFifoTarH, IsFastSerH, IsFT1248H, FT1248CpolH, FT1248LsbH, FT1248FlowControlH;
        public byte IsVCPH, PowerSaveEnableH;
    }

    /// <summary>
    /// EEPROM configuration read by GetEEPROM and written back by SetEEPROM.
    /// </summary>
    public struct FTDI_DATA
    {
        public FT_PROGRAM_DATA FTDIDATA;
        public string Manufacture;
        public string ManufactureID;
        public string Description;
        public string SerialNumber;
        public FT_DEVICE DeviceType;
    }

    /// <summary>
    /// Identity strings and device type read by GetFTDI_ID.
    /// </summary>
    public struct FTDI_ID
    {
        public string Manufacture;
        public string ManufactureID;
        public string Description;
        public string SerialNumber;
        public FT_DEVICE DeviceType;
    }

    /// <summary>
    /// Node of the driver's device info list.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FT_DEVICE_LIST_INFO_NODE
    {
        public UInt32 Flags;
        public UInt32 Type;
        public UInt32 ID;
        public UInt32 LocId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string SerialNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Description;
        public IntPtr ftHandle;
    }
    #endregion
}
