using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

namespace LV3327
{
    /// <summary>
    ///     Class for utilize FTDI's Virtual COM Port Drivers
    /// </summary>
    /// <remarks>
    ///     Need FTDI's D2XX drivers v2.06 or later
    ///     http://www.ftdichip.com/Drivers/CDM/CDM_v2.04.16_WHQL_Certified.zip
    /// </remarks>
    public class FTDI
    {
        #region FTDI's FT_FUNCTION
        #region FT_DEVINFO FUNCTION of USB

        /// <summary>
        /// Open a specified device with either serial number or number of device info list.
        /// </summary>
        /// <param name="Device">
        /// The serial number such as "AB06LX8RA" if FT_OPEN_BY_SERIAL_NUMBER specified. 
        /// The device info list number with low byte of Flag if FT_OPEN_BY_LOCATION specified.
        /// </param>
        /// <param name="Handle">
        /// [in] Handle of the device.
        /// </param>
        /// <returns> FT_STATUS </returns>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Open(UInt32 Device, out UInt32 Handle);

        /// <summary>
        /// Returns the number of devices connected
        /// </summary>
        /// <param name="Arg1">
        /// [in, out] Points to a location to receive the device information. 
        /// The location should contain the device index such as a number which is placed in low byte and 
        /// the flag such as FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER placed in high 3 bytes.
        /// </param>
        /// <param name="Arg2">
        /// [in, out] Points to a storage location for the requested information. 
        /// </param>
        /// <returns> FT_STATUS </returns>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_ListDevices(IntPtr Arg1, IntPtr Arg2, UInt32 Flags);

        /// <summary>
        /// Returns the number of devices connected
        /// </summary>
        /// <param name="Arg1">
        /// [in, out] Points to a location to receive the device information. 
        /// The location should contain the device index such as a number which is placed in low byte and 
        /// the flag such as FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER placed in high 3 bytes.
        /// </param>
        /// <param name="Arg2">
        /// [in, out] Points to a storage location for the requested information. 
        /// </param>
        /// <returns> FT_STATUS </returns>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_ListDevices(IntPtr Arg1, StringBuilder Arg2, UInt32 Flags);

        /// <param name="Arg1">
        /// [in, out] Points to a location to receive the device information. 
        /// The location should contain the device index such as a number which is placed in low byte and 
        /// the flag such as FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER placed in high 3 bytes.
        /// </param>
        /// <param name="Flags">
        /// [out] The requested information. Refer to FT_CreateDeviceInfoList.
        /// </param>
        /// <param name="Handle">
        /// Handle of the device.
        /// </param>
        /// <returns> FT_STATUS </returns>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_OpenEx(IntPtr Arg1, UInt32 Flags, out UInt32 Handle);

        /// <param name="Arg1">
        /// [in, out] Points to a location to receive the device information. 
        /// The location should contain the device index such as a number which is placed in low byte and 
        /// the flag such as FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER placed in high 3 bytes.
        /// </param>
        /// <param name="Flags">
        /// [out] The requested information. Refer to FT_CreateDeviceInfoList.
        /// </param>
        /// <param name="Handle">
        /// Handle of the device.
        /// </param>
        /// <returns> FT_STATUS </returns>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_OpenEx(string Arg1, UInt32 Flags, out UInt32 Handle);

        /// <summary>
        /// uint should not shared in instance.
        /// </summary>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Close(UInt32 ftHandle);
        #endregion

        #region FT_FUNCTIONS OF WINDOWS
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetVIDPID(UInt32 VID, UInt32 PID);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetVIDPID(out UInt32 VID, out UInt32 PID);

        /// <param name="DriverVersion">
        /// Driver Version.If DLL Version is 2.04.16, Driver Version is 2.12.16.
        /// </param>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetDriverVersion(UInt32 ftHandle, out UInt32 DriverVersion);

        /// <summary>
        /// DLL Version
        /// </summary>
        /// <param name="DLLVersion">
        /// DLL Version. If Version is 2.4.16, DLLVersion is 2.4.16
        /// </param>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetLibraryVersion(out UInt32 DLLVersion);

        /// <returns>
        /// FT_SUCCESS </returns>
        [DllImport("ftd2xx.dll")]    
        private static extern UInt32 FT_CreateDeviceInfoList(out UInt32 NumDevs);

        /// <param name="ComPortNumber">
        /// Port number. 
        /// [Error] If the device is not a type that supplies VCP 
        /// [Error] If Driver is not VCP</param>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetComPortNumber(UInt32 ftHandle, out Int32 ComPortNumber);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetBitMode(UInt32 ftHandle, byte Mask, byte Mode);

        #endregion

        #region FT_EEPROM_FUNCTION
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_ReadEE(UInt32 ftHandle, UInt32 WordOffset, out UInt16 Value);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_WriteEE(UInt32 ftHandle, UInt32 WordOffset, UInt16 Value);

        /// <param name="Data">
        /// Information known as signature.
        /// Version:   Data.Version=5 (Refer to FT_EE_Program) 
        /// to   Device ID = Type, VID = VendorId, PID = ProductId
        /// </param>
        /// <param name="Manufacturer">
        /// Information about the EEPROM location information.
        /// </param>
        /// <param name="ManufacturerId">
        /// Manufacturer ID（Immediately after 1. ST-eclipse STMicroelectronics Inc) 
        /// </param>
        /// <param name="Description">
        /// Device type name　FT-ForceL, FT232R USB UART 5,120 defined by the information.
        /// </param>
        /// <param name="SerialNumber">
        /// Serial number 　FT-2DAZ7U4VA
        /// </param>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_EE_ReadEx(UInt32 ftHandle, ref FT_PROGRAM_DATA Data
            , StringBuilder Manufacturer, StringBuilder ManufacturerId
            , StringBuilder Description, StringBuilder SerialNumber);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_EE_ProgramEx(UInt32 ftHandle, ref FT_PROGRAM_DATA Data
            , StringBuilder Manufacturer, StringBuilder ManufacturerId
            , StringBuilder Description, StringBuilder SerialNumber);
        #endregion

        #region FT_INTERNAL FUNCTION
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_CyclePort(UInt32 ftHandle);
        #endregion

        #region FT_COM_FUNCTION
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetQueueStatus(UInt32 ftHandle, out UInt32 dwRxbytes);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetTimeouts(UInt32 ftHandle, UInt32 ReadTimeout, UInt32 WriteTimeout);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Read(UInt32 ftHandle, out byte Buffer, UInt32 BufferSize, out UInt32 bytesReturned);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Read(UInt32 ftHandle, byte[] Buffer, UInt32 BufferSize, out UInt32 bytesReturned);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Write(UInt32 ftHandle, out byte Buffer, UInt32 BufferSize, out UInt32 bytesWritten);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Write(UInt32 ftHandle, byte[] Buffer, UInt32 BufferSize, out UInt32 bytesWritten);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetDataCharacteristics(UInt32 ftHandle, byte WordLength, byte StopBits, byte Parity);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetFlowControl(UInt32 ftHandle, UInt16 FlowControl, byte XonChar, byte XoffChar);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetBaudRate(UInt32 ftHandle, UInt32 BaudRate);
        #endregion

        #region FT_DEVICE_INFO_LIST FUNCTION

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetDeviceInfo(UInt32 ftHandle, out UInt32 ftDevice, out UInt32 ID, StringBuilder SerialNumber, StringBuilder Description, IntPtr Dummy);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_EE_Read(UInt32 ftHandle, ref FT_PROGRAM_DATA Data);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_EE_Program(UInt32 ftHandle, ref FT_PROGRAM_DATA Data);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetDeviceInfoList(out FT_DEVICE_LIST_INFO_NODE[] Dest, out uint NumDevs);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetDeviceInfoDetail(UInt32 Index, out UInt32 Flags, out UInt32 Type, out UInt32 ID, out UInt32 LocId, StringBuilder SerialNumber, StringBuilder Description, UInt32 Handle);

        #endregion

        #region FT_MODEM FUNCTION

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetDivisor(UInt32 ftHandle, UInt16 Divisor);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetDtr(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_ClrDtr(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetRts(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_ClrRts(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetModemStatus(UInt32 ftHandle, out UInt32 ModemStatus);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetStatus(UInt32 ftHandle, out UInt32 AmountInRxQueue, out UInt32 AmountInTxQueue, out UInt32 EventStatus);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetEventNotification(UInt32 ftHandle, Int32 EventMask, out UInt32 Arg);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetChars(UInt32 ftHandle, byte EventCh, byte EventChEn, byte ErrorCh, byte ErrorChEn);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetBreakOn(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetBreakOff(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Purge(UInt32 ftHandle, UInt32 Mask);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_ResetDevice(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_ResetPort(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Rescan();

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_Reload(UInt16 VID, UInt16 PID);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetResetPipeRetryCount(UInt32 ftHandle, UInt32 Count);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_StopInTask(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_RestartInTask(UInt32 ftHandle);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetDeadmanTimeout(UInt32 ftHandle, UInt32 DeadmanTimeout);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_EraseEE(UInt32 ftHandle);

        ///<Remarks>user ara are electronic sensors with FT232R</Remarks>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_UASize(UInt32 ftHandle, out UInt32 Size);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_EE_UARead(UInt32 ftHandle, out byte Data, UInt32 DataLen, out UInt32 BytesRead);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_EE_UAWrite(UInt32 ftHandle, out byte Data, UInt32 DataLen);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetLatencyTimer(UInt32 ftHandle, byte Timer);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetLatencyTimer(UInt32 ftHandle, out byte Timer);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetBitMode(UInt32 ftHandle, out byte Mode);

        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_SetUSBParameters(UInt32 ftHandle, UInt32 InTransferSize, UInt32 OutTransferSize);
        #endregion
        #endregion

        public delegate void FTDIEventHandler(FTDI_EVENTS e);
        public event FTDIEventHandler FTDIEvent;

        Timer FTDIDetectTimer;
        int DeviceNum;
        byte CBUSMODE;
        byte CBUSDATA;

        /// <summary>
        /// Constructer
        /// </summary>
        public FTDI()
        {
            CBUSMODE = 0x00;
            CBUSDATA = 0x00;
            DeviceNum = 0;
            // This is a Windows Forms timer, so Tick and FTDIEvent run on the UI thread. The class
            // should be created on a thread with a message loop.
            FTDIDetectTimer = new Timer();
            FTDIDetectTimer.Tick += new EventHandler(DetectTimer);
            FTDIDetectTimer.Interval = 1000;
        }

        /// <summary>
        /// Destructer
        /// </summary>
        ~FTDI()
        {
            // The finalizer runs on the finalizer thread, not the UI thread that owns the timer.
            // FTDI_STOP is the call that stops polling on the UI thread.
            FTDIDetectTimer.Enabled = false;
        }

        public bool FTDI_START()
        {
            // A library version of 0 is what GetLibraryVersion returns when the call fails, for
            // example when the native library cannot be loaded. Polling is never started in that
            // case.
            if (GetLibraryVersion() != 0)
            {
                FTDIDetectTimer.Enabled = true;
                return true;
            }
            else
                return false;
        }

        public void FTDI_STOP()
        {
            FTDIDetectTimer.Enabled = false;
            // Resetting to zero means that after a restart, every device already attached is
            // reported again as ADD_DEVICE, one per tick.
            DeviceNum = 0;
        }

        /// <summary>
        /// Status 0 is FT_OK, and any other value means the call failed.
        /// </summary>
        private bool FT_SUCCESS(UInt32 status)
        {
            return(status == (UInt32)FT_STATUS.FT_OK);
        }

        public bool FTDI_TIMER
        {
            set { FTDIDetectTimer.Enabled = value; }
            get { return FTDIDetectTimer.Enabled; }
        }

        public int LastDeviceNumber
        {
            get { return DeviceNum;}
        }

        private void DetectTimer(Object obj, EventArgs e)
        {
            // The detect timer compares the live device count with DeviceNum, which is the last
            // count reported through events.
            int d = GetDeviceNumber();
            if (d == -1) // error
            {
                // If the count cannot be read, polling stops for good. It resumes only when
                // FTDI_START or FTDI_TIMER re-enables the timer.
                FTDIDetectTimer.Enabled = false;
                this.ThrowEvent(FTDI_EVENTS.UNKNOWN_ERROR);
            }
            else if (d > DeviceNum)
            {
                // DeviceNum moves by only one per tick even when the count jumps. Plugging in two
                // devices at once therefore raises two ADD_DEVICE events on consecutive ticks, one
                // second apart.
                this.ThrowEvent(FTDI_EVENTS.ADD_DEVICE);
                DeviceNum++;
            }
            else if (d < DeviceNum)
            {
                this.ThrowEvent(FTDI_EVENTS.REM_DEVICE);
                DeviceNum--;
            }
        }

        /// <summary>
        /// The event is raised only when it has at least one subscriber.
        /// </summary>
        private void ThrowEvent(FTDI_EVENTS e)
        {
            if (FTDIEvent != null)
                FTDIEvent(e);
        }

        #region FTDI.FT_FUNTION
        #region Device Information

        /// <param name="ftHandle">
        /// [in] Handle of the device.</param>
        public FT_DEVICE GetDeviceType(UInt32 ftHandle)
        {
            UInt32 type = 0;
            UInt32 id = 0;
            // The extra capacity leaves room for the terminator after the longest serial number
            // and description the driver writes.
            StringBuilder SerialNumber = new StringBuilder(16 + 2);
            StringBuilder Description = new StringBuilder(64 + 2);
            UInt32 ret;
            try { ret = FT_GetDeviceInfo(ftHandle, out type, out id, SerialNumber, Description, IntPtr.Zero); }
            catch { ret = (UInt32)FT_STATUS.FT_OTHER_ERROR; }
            
            if (ret == (UInt32)FT_STATUS.FT_OK)
            {
                return (FT_DEVICE)type;
            }
            else
                return FT_DEVICE.FT_DEVICE_UNKNOWN;
        }

        /// <summary>
        /// Returns -1 on failure so that callers can tell an error apart from zero devices.
        /// </summary>
        public int GetDeviceNumber() // Returns the number of devices connected
        {
            UInt32 detect = 0;
            UInt32 ret;
            try { ret = FT_CreateDeviceInfoList(out detect); }
            catch { ret = (UInt32)FT_STATUS.FT_OTHER_ERROR; }

            if (ret == (UInt32)FT_STATUS.FT_OK)
                return (int)detect;
            else
                return -1;
        }

        /// <summary>
        /// Get to Serial Numbers that Index specified
        /// </summary>
        /// <param name="Index"> The serial number of device. </param>
        /// <returns> Serial Number or "" </returns>
        public string GetSerialNumber(int Index)
        {
            StringBuilder serial = new StringBuilder(16 + 4);
            UInt32 ret;
            try { ret = FT_ListDevices((IntPtr)Index, serial, (UInt32)(FT_LIST_OPTION.FT_LIST_BY_INDEX | FT_LIST_OPTION.FT_OPEN_BY_SERIAL_NUMBER)); }
            catch { ret = (UInt32)FT_STATUS.FT_OTHER_ERROR; }
            // An empty string means the lookup failed, either because the index is out of range or
            // because the device is gone.
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return serial.ToString();
            else
                return "";
        }

        /// <param name="ftHandle"> [in] Handle of the device.</param> 
        public UInt32 GetDriverVersion(UInt32 ftHandle)
        {
            UInt32 Version = 0;
            UInt32 ret;
            try { ret = FT_GetDriverVersion(ftHandle, out Version); }
            catch { ret = (UInt32)FT_STATUS.FT_OTHER_ERROR; }
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return Version;
            else
                return 0;
        }

        /// <summary>
        ///    OR Byte of Leftmost and Byte 2 represents the Sub version
        /// </summary>
        public UInt32 GetLibraryVersion()
        {
            UInt32 Version = 0;
            UInt32 ret;
            try { ret = FT_GetLibraryVersion(out Version); }
            catch { ret = (UInt32)FT_STATUS.FT_OTHER_ERROR; }
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return Version;
            else
                return 0;
        }

        /// <param name="ftHandle"> [in] Handle of the FT device.</param> 
        public Int64 GetCOMPortNumber(UInt32 ftHandle)
        {
            Int32 com = 0;
            UInt32 ret;
            try { ret = FT_GetComPortNumber(ftHandle, out com); }
            catch { ret = (UInt32)FT_STATUS.FT_OTHER_ERROR; }
            // Returns -1 when the device has no virtual COM port or the driver call fails.
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return com;
            else
                return -1;
        }

        /// <summary>
        /// Return Serial Numbers of all connected devices.
        /// </summary>
        public string[] GetSerialNumbers()
        {
            int i;
            int n=0;
            n = GetDeviceNumber();
            // A failed count yields an empty array rather than an error.
            if (n < 0)
                n = 0;
            string[] ser = new string[n];
            for (i = 0; i < n; i++)
                ser[i] = GetSerialNumber(i);
            return ser;
        }
        #endregion

        #region EEPROM Write/Read
        /// <remarks>
        /// <para>
        /// Can change the peculiarities of the Interface CBUS Only with device FT232R 
        /// <para> Can not use while communicating or using BitBangMode </para>
        /// <para> If you use in a two ports, using the consisting of two EEPROM</para>
        /// </para>
        /// </remarks>
        public UInt32 SetCBUSMODE(UInt32 ftHandle, FT_FT232R_CBUSSIGNAL cbus0, FT_FT232R_CBUSSIGNAL cbus1, FT_FT232R_CBUSSIGNAL cbus2, FT_FT232R_CBUSSIGNAL cbus3, FT_FT232R_CBUSSIGNAL cbus4)
        {
            FTDI_DATA data;
            UInt32 ret = GetEEPROM(ftHandle, out data);
            if (ret != (UInt32)FT_STATUS.FT_OK)
                return 0xffffffff;
            // Structure versions below 2 are rejected here. The CBUS fields are only written when
            // the read-back data reports version 2 or higher.
            if (data.FTDIDATA.Version < 2) // only with FT232R
                return 0xffffffff;
            // This is a read-modify-write, so every other field read from the chip is written back
            // unchanged apart from the five CBUS selections.
            data.FTDIDATA.Cbus0 = (byte)cbus0;
            data.FTDIDATA.Cbus1 = (byte)cbus1;
            data.FTDIDATA.Cbus2 = (byte)cbus2;
            data.FTDIDATA.Cbus3 = (byte)cbus3;
            data.FTDIDATA.Cbus4 = (byte)cbus4;
            ret = SetEEPROM(ftHandle, ref data);
            return ret;
        }


        /// <summary>
        /// Set COnsuming current. USB Detection at SuspendOut.
        /// With FT232 can be set to see the device configuration .
        /// </summary>
        public UInt32 SetMAXPOWER(UInt32 ftHandle, UInt16 Power)
        {
            FTDI_DATA ftData = new FTDI_DATA();
            UInt32 ret = GetEEPROM(ftHandle, out ftData);
            if (ret != (UInt32)FT_STATUS.FT_OK)
                return 0xffffffff;
            // Rewrites the whole configuration, changing only the maximum power field. The value
            // is passed through unchecked.
            ftData.FTDIDATA.MaxPower = Power;
            ret = SetEEPROM(ftHandle,ref ftData);
            return ret;
        }
        #endregion

        #region COM_FUNCTION
        public UInt32 SetTimeout(UInt32 ftHandle, UInt32 Timeout)
        {
            // The read and write timeouts are set to the same value, in milliseconds.
            try { return FT_SetTimeouts(ftHandle, Timeout, Timeout); }
            catch { return (UInt32)FT_STATUS.FT_OTHER_ERROR; }
        }

        public UInt32 SetCharacteristics(UInt32 ftHandle, FT_DATABITS DataBits, FT_STOPBITS StopBits, FT_PARITYBITS ParityBits)
        {
            try { return FT_SetDataCharacteristics(ftHandle, (byte)DataBits, (byte)StopBits, (byte)ParityBits); }
            catch { return (UInt32)FT_STATUS.FT_OTHER_ERROR; }
        }

        public UInt32 SetFlowControl(UInt32 ftHandle, FT_FLOWCONTROL FlowControl)
        {
            // 0x11 and 0x13 are the standard XON and XOFF characters. They only take effect when
            // XON/XOFF flow control is selected.
            try { return FT_SetFlowControl(ftHandle, (UInt16)FlowControl, 0x11, 0x13); }
            catch { return (UInt32)FT_STATUS.FT_OTHER_ERROR; }
        }

        public UInt32 SetBaudRate(UInt32 ftHandle, FT_BAUDRATES BaudRate)
        {
            try { return FT_SetBaudRate(ftHandle, (UInt32)BaudRate); }
            catch { return (UInt32)FT_STATUS.FT_OTHER_ERROR; }
        }
        #endregion

        #region OPEN_FUNCTION
        public UInt32 Open(int Index)
        {
            UInt32 ret;
            UInt32 ftHandle = 0;
            try { ret = FT_Open((UInt32)Index, out ftHandle); }
            catch { ret = (UInt32)FT_STATUS.FT_OTHER_ERROR; }
            // A handle of 0 means the open failed, and the driver's status code is lost.
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return ftHandle;
            else
                return 0;
        }
        /// <param name="SerialNumber"> EEPROMaddress 0 or serial number eg."AB06LX8RA" </param>
        public UInt32 Open(string SerialNumber)
        {
            UInt32 ret;
            UInt32 ftHandle = 0;
            try { ret = FT_OpenEx(SerialNumber, (UInt32)FT_OPEN_OPTION.FT_OPEN_BY_SERIAL_NUMBER, out ftHandle); }
            catch { ret = (UInt32)FT_STATUS.FT_OTHER_ERROR; }
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return ftHandle;
            else
                return 0;
        }

        public UInt32 Close(UInt32 ftHandle)
        {
            try { return FT_Close(ftHandle); }
            catch { return (UInt32)FT_STATUS.FT_OTHER_ERROR; }
        }

        /// <summary>
        /// Configuration of the device is converted to Test Mode .
        /// </summary>
        public UInt32 SetVIDPID(UInt32 VID, UInt32 PID)
        {
            try { return FT_SetVIDPID(VID, PID); }
            catch { return (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
        }

        public USBID GetVIDPID()
        {
            UInt32 VID = 0, PID = 0;
            UInt32 ret;
            
            try { ret = FT_GetVIDPID(out VID, out PID); }
            catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            // Returns 0/0 when the IDs cannot be read.
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return new USBID(VID, PID);
            else
                return new USBID(0, 0);
        }

        #endregion

        #region FT_BITBANG_FUNCTION
        public UInt32 SetCBUSIOMODE(UInt32 ftHandle, FT_CBUSIO CBUS0, FT_CBUSIO CBUS1, FT_CBUSIO CBUS2, FT_CBUSIO CBUS3)
        {
            // Packs the four pin directions into bits 3..0. The result is kept so that later
            // WriteCBUS calls can resend it, because every FT_SetBitMode call has to carry both
            // the directions and the levels.
            CBUSMODE = (byte)(((byte)CBUS3 << 3) + ((byte)CBUS2 << 2) + ((byte)CBUS1 << 1) + ((byte)CBUS0));
            // Bit-mode 0x20 takes one mask byte: the high nibble holds the direction of
            // CBUS3..CBUS0 (1 = output) and the low nibble holds their output levels. Example:
            // CBUS0 and CBUS1 as outputs with CBUS0 high gives CBUSMODE 0x03, CBUSDATA 0x01 and a
            // mask of 0x31.
            try { return FT_SetBitMode(ftHandle, (byte)((CBUSMODE << 4) | (CBUSDATA & 0x0F)), 0x20); }
            catch { return (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
        }

        /// <param name="Data">bit3-bit0=CBUS3-CBUS0</param>
        public UInt32 WriteCBUS(UInt32 ftHandle, int Data)
        {
            // Only the low four bits are kept, one per pin. Higher bits of Data are dropped so
            // they cannot spill into the direction nibble.
            CBUSDATA = (byte)(Data & 0x0F);
            try { return FT_SetBitMode(ftHandle, (byte)((CBUSMODE << 4) | (CBUSDATA & 0x0F)), 0x20); }
            catch { return (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
        }

        /// <param name="CBUS0">LowBit is output</param>
        public UInt32 WriteCBUS(UInt32 ftHandle, int CBUS0, int CBUS1, int CBUS2, int CBUS3)
        {
            // Each argument contributes only its lowest bit, so any odd value drives the pin high
            // and any even value drives it low.
            CBUSDATA = (byte)(((CBUS3 & 0x01) << 3) + ((CBUS2 & 0x01) << 2) + ((CBUS1 & 0x01) << 1) + ((CBUS0 & 0x01)));
            try { return FT_SetBitMode(ftHandle, (byte)((CBUSMODE << 4) | (CBUSDATA & 0x0F)), 0x20); }
            catch { return (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
        }

        /// <param name="PortNum">Port Number 0-3</param>
        public UInt32 WriteCBUS(UInt32 ftHandle, int PortNum, int Data)
        {
            UInt32 ret;
            // An out-of-range pin number returns 0xffffffff without touching the cache or the
            // device.
            if ((PortNum < 0) || (3 < PortNum))
                return 0xffffffff;
            switch (PortNum)
            {
                case 0:
                    // Clears just this pin's bit and adds the new level. The other three cached
                    // levels stay unchanged and are sent again with the new one.
                    CBUSDATA = (byte)((CBUSDATA & 0xfe) + ((Data & 0x01)));
                    break;
                case 1:
                    CBUSDATA = (byte)((CBUSDATA & 0xfd) + ((Data & 0x01)<<1));
                    break;
                case 2:
                    CBUSDATA = (byte)((CBUSDATA & 0xfb) + ((Data & 0x01)<<2));
                    break;
                case 3:
                    CBUSDATA = (byte)((CBUSDATA & 0xf7) + ((Data & 0x01)<<3));
                    break;
                default:
                    break;
            }
            try { ret = FT_SetBitMode(ftHandle, (byte)((CBUSMODE << 4) | (CBUSDATA & 0x0F)), 0x20); }
            catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            return ret;
        }
        #endregion
        #region FT_EEPROM_FUNCTION
        public UInt16 ReadEEPROM(UInt32 ftHandle, UInt32 Address)
        {
            UInt16 Value = 0;
            UInt32 ret;
            try { ret = FT_ReadEE(ftHandle, Address, out Value); }
            catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            // A failed read returns 0, which cannot be told apart from a stored word of zero.
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return Value;
            else
                return 0;
        }

        public UInt32 WriteEEPROM(UInt32 ftHandle, UInt32 Address, UInt16 Data)
        {
            try { return FT_WriteEE(ftHandle, Address, Data); }
            catch { return (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
        }

        public UInt32 GetEEPROM(UInt32 ftHandle, out FTDI_DATA ftData)
        {
            FT_PROGRAM_DATA Data = new FT_PROGRAM_DATA();
            StringBuilder Manufacturer = new StringBuilder(32 + 2);
            StringBuilder ManufacturerId = new StringBuilder(16 + 2);
            StringBuilder Description = new StringBuilder(64 + 2);
            StringBuilder SerialNumber = new StringBuilder(16 + 2);

            // FT_EE_ReadEx needs these header values set before the call. The same two signatures
            // are checked again by SetEEPROM before it will program anything.
            Data.Signature1 = 0;
            Data.Signature2 = 0xFFFFFFFF;
            Data.Version = 5;

            UInt32 ret;
            try { ret = FT_EE_ReadEx(ftHandle, ref Data, Manufacturer, ManufacturerId, Description, SerialNumber); }
            catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            // The structure and strings are copied out even when the read failed. Callers must
            // check the return status before trusting ftData.
            ftData.FTDIDATA = Data;
            ftData.Manufacture = Manufacturer.ToString();
            ftData.ManufactureID = ManufacturerId.ToString();
            ftData.Description = Description.ToString();
            ftData.SerialNumber = SerialNumber.ToString();
            // This opens a second query on the same handle to fill in the device type, which has
            // no effect on ret.
            ftData.DeviceType = GetDeviceType(ftHandle);
            return  ret;
        }


        /// <summary>
        /// This is the same read as GetEEPROM, but only the identity strings and the device type
        /// are returned.
        /// </summary>
        public UInt32 GetFTDI_ID(UInt32 ftHandle, out FTDI_ID ftID)
        {
            FT_PROGRAM_DATA Data = new FT_PROGRAM_DATA();
            StringBuilder Manufacturer = new StringBuilder(32 + 2);
            StringBuilder ManufacturerId = new StringBuilder(16 + 2);
            StringBuilder Description = new StringBuilder(64 + 2);
            StringBuilder SerialNumber = new StringBuilder(16 + 2);
            Data.Signature1 = 0;
            Data.Signature2 = 0xFFFFFFFF;
            Data.Version = 5;

            UInt32 ret;
            try { ret = FT_EE_ReadEx(ftHandle, ref Data, Manufacturer, ManufacturerId, Description, SerialNumber); }
            catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            ftID.Manufacture = Manufacturer.ToString();
            ftID.ManufactureID = ManufacturerId.ToString();
            ftID.Description = Description.ToString();
            ftID.SerialNumber = SerialNumber.ToString();
            ftID.DeviceType = GetDeviceType(ftHandle);
            return ret;
        }

        public UInt32 SetEEPROM(UInt32 ftHandle, ref FTDI_DATA ftData)
        {
            // The strings taken from GetEEPROM are written back as they are. Changing them here
            // changes what the chip reports after it re-enumerates.
            StringBuilder Manufacturer = new StringBuilder(ftData.Manufacture);
            StringBuilder ManufacturerId = new StringBuilder(ftData.ManufactureID);
            StringBuilder Description = new StringBuilder(ftData.Description);
            StringBuilder SerialNumber = new StringBuilder(ftData.SerialNumber);

            // EEPROM Executing the Commad , Signature1 = 0000000000000000b
            //                               Signature2 = 1111111111111111b
            if (!((ftData.FTDIDATA.Signature1 == 0x00000000) & (ftData.FTDIDATA.Signature2 == 0xffffffff)))
                return 0xffffffff;

            // Programming is refused when both the vendor and product IDs are zero. This covers
            // data that was never filled in by a successful read.
            if ((ftData.FTDIDATA.VendorId == 0) && (ftData.FTDIDATA.ProductId == 0))
                return 0xffffffff;
            // The following information does not have to rewrite.
            ftData.FTDIDATA.Manufacture = IntPtr.Zero;
            ftData.FTDIDATA.ManufactureID = IntPtr.Zero;
            ftData.FTDIDATA.Description = IntPtr.Zero;
            ftData.FTDIDATA.SerialNumber = IntPtr.Zero;
            try { return FT_EE_ProgramEx(ftHandle, ref ftData.FTDIDATA, Manufacturer, ManufacturerId, Description, SerialNumber); }
            catch { return (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            
        }

        #endregion

        /// <summary> Reset itself </summary>
        public UInt32 CyclePort(UInt32 ftHandle)
        {
            UInt32 ret;
            try { ret = FT_CyclePort(ftHandle); }
            catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            // After a successful port cycle the handle is closed at once, and the caller has to
            // open the device again.
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return FT_Close(ftHandle);
            else
                return 0xffffffff;
        }

        /// <summary>
        /// Dont use with CBUS IO
        /// </summary>
        public int ReadByte(UInt32 ftHandle)
        {
            byte data = 0;
            UInt32 BytesReceived = 0;
            UInt32 ret;
            try { ret = FT_Read(ftHandle, out data, 1, out BytesReceived); }
            catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            // A timeout with no byte returns -1, the same as a driver error, so every valid byte
            // is in the range 0..255.
            if ((ret == (UInt32)FT_STATUS.FT_OK) && (BytesReceived == 1))
                return data;
            else
                return -1;
        }

        public byte[] Read(UInt32 ftHandle)
        {
            UInt32 BufferSize = 0;
            UInt32 BytesReceived = 0;
            byte[] Buf = new byte[0];
            UInt32 ret;
            try { ret = FT_GetQueueStatus(ftHandle, out BufferSize); }
            catch 
            { 
                ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED;
                BufferSize = 0;
            }
            if (ret == (UInt32)FT_STATUS.FT_OK)
            {
                // The returned array holds just the bytes received: 5 bytes queued gives a 5-byte
                // array, and an empty queue an empty one.
                Buf = new byte[BufferSize];
                if (BufferSize > 0)
                {
                    try { ret = FT_Read(ftHandle, Buf, BufferSize, out BytesReceived); }
                    catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
                    Array.Resize(ref Buf, (int)BytesReceived);
                }
            }
            if (ret == (UInt32)FT_STATUS.FT_OK)
                return Buf;
            else
                return new byte[0];
        }

        public string ReadStr(UInt32 ftHandle)
        {
            byte[] Buf = Read(ftHandle);
            if (Buf != null)
                return System.Text.Encoding.ASCII.GetString(Buf).Trim(new char[1]);
            else
                return "";
        }

        public byte[] ReadTo(UInt32 ftHandle, string Str)
        {
            // An empty terminator falls back to reading whatever is queued.
            if (Str == "")
                return Read(ftHandle);
            else
            {
                UInt32 ret = 0;
                byte[] Buf = new byte[1];
                UInt32 BytesReceived = 0;
                MemoryStream ReceivStream= new MemoryStream();
                byte[] Terminator = System.Text.Encoding.ASCII.GetBytes(Str);
                DateTime LastDoEvents = System.DateTime.Now;
                while (true)
                {
                    try { ret = FT_Read(ftHandle, out Buf[0], 1, out BytesReceived); }
                    catch { ret = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
                    if ((ret != (UInt32)FT_STATUS.FT_OK) || (BytesReceived != 1))
                        break;
                    ReceivStream.Write(Buf, 0, 1);
                    // Only the first character of Str is matched, and the stop byte is included in
                    // the result. Reading also stops after 1025 bytes, or when a read returns
                    // nothing before the timeout set by SetTimeout.
                    if ((Buf[0] == Terminator[0]) || (ReceivStream.Length > 1024))
                        break;
                    // DoEvents keeps the form responsive during long reads, but it also
                    // lets other event handlers run re-entrantly in the middle of this loop.
                    if ((System.DateTime.Now - LastDoEvents).TotalMilliseconds > 100)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        LastDoEvents = System.DateTime.Now;
                    }
                }
                return ReceivStream.ToArray();
            }
        }

        public string ReadStrTo(UInt32 ftHandle, string Str)
        {
            byte[] Buf = ReadTo(ftHandle, Str);
            return System.Text.Encoding.ASCII.GetString(Buf);
        }

        public UInt32 WriteByte(UInt32 ftHandle, byte Buf)
        {
            UInt32 BytesWritten;
            try { return FT_Write(ftHandle, out Buf, 1, out BytesWritten); }
            catch { return (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
        }

        public UInt32 Write(UInt32 ftHandle, byte[] Buf)
        {
            try { return FT_Write(ftHandle, Buf, (UInt32)Buf.Length, out UInt32 BytesWritten); }
            catch { return (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
        }

        public UInt32 WriteStr(UInt32 ftHandle, string Str)
        {
            UInt32 RetValue, BytesWritten;
            byte[] Buf = System.Text.Encoding.ASCII.GetBytes(Str);
            // An empty string sends nothing and reports success without calling the driver.
            if (Str == "")
                return (UInt32)FT_STATUS.FT_OK;
            try { RetValue = FT_Write(ftHandle, Buf, (UInt32)Buf.Length, out BytesWritten); }
            catch { RetValue = (UInt32)FT_STATUS.FT_NOT_SUPPORTED; }
            return RetValue;
        }
        #endregion
    }
}
