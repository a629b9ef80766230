/*
 * Runs FTDI's calls against the ftd2xx.dll the test process loads, which these tests expect to
 * attach the devices listed in the file named by FTD2XX_DEVICES, one line per device as "serial
 * [COM number]". Each test writes its own devices file through Devices and, where it needs a
 * handle, opens a device by serial through OpenDevice, then checks the returned FT_STATUS codes
 * and data. Only HotPlugDetection drives the detect timer, pumping the message loop through Pump
 * so its ticks can fire. The environment variable is process-wide, so the library sees the devices
 * of the latest Devices call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LV3327.Tests
{
    /// <summary>
    /// FTDI's tasks against the driver stand-in stubs/ftd2xx.c, each with a devices file of its own.
    /// </summary>
    public class FTDITests
    {
        /// <summary>
        /// FT_OK as the raw UInt32 that FTDI's methods return, so their results compare with it
        /// directly.
        /// </summary>
        const UInt32 OK = (UInt32)FT_STATUS.FT_OK;

        /// <summary>The test's probe on the CBUS pins.</summary>
        [DllImport("ftd2xx.dll")]
        private static extern UInt32 FT_GetBitMode(UInt32 ftHandle, out byte Mode);

        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets a fresh FTDI with
        /// its own device count and timer.
        /// </summary>
        readonly FTDI ftdi = new FTDI();

        /// <summary>Attaches the devices of the lines ("serial [COM number]"); returns the file.</summary>
        private static string Devices(params string[] lines)
        {
            // The name comes from the first serial: Devices("PLUG1", "PLUG2") writes
            // ftd2xx-PLUG1.txt in the temp folder, so tests with different first serials use
            // different files.
            string file = Path.Combine(Path.GetTempPath(), "ftd2xx-" + lines[0].Split(' ')[0] + ".txt");
            File.WriteAllLines(file, lines);
            Environment.SetEnvironmentVariable("FTD2XX_DEVICES", file);
            return file;
        }

        private UInt32 OpenDevice(string serial)
        {
            Devices(serial);
            UInt32 ftHandle = ftdi.Open(serial);
            // Open returns 0 when the serial can't be opened (see OpenAndClose), so a zero fails
            // here before any call gets a dead handle.
            Assert.NotEqual(0u, ftHandle);
            return ftHandle;
        }

        /// <summary>Runs the message loop until done() holds.</summary>
        private static void Pump(Func<bool> done)
        {
            // A ten-second deadline makes a missing event fail the test instead of hanging it.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                // DoEvents dispatches pending messages on this thread, including the timer ticks
                // that raise FTDIEvent.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Checked again after the loop so running out of time fails with an assertion rather
            // than returning quietly.
            Assert.True(done());
        }

        [Fact]
        public void HotPlugDetection()
        {
            string file = Devices("PLUG1", "PLUG2");
            List<FTDI_EVENTS> events = new List<FTDI_EVENTS>();
            ftdi.FTDIEvent += e => events.Add(e);
            Assert.True(ftdi.FTDI_START());
            // Devices are announced one per event: after the first ADD_DEVICE only one of the two
            // is counted.
            Pump(() => events.Count == 1);
            Assert.Equal(1, ftdi.LastDeviceNumber);
            Pump(() => events.Count == 2);
            Assert.Equal(2, ftdi.LastDeviceNumber);
            // Dropping PLUG1 from the file shortens the list, which is reported as REM_DEVICE and
            // brings LastDeviceNumber back to 1.
            File.WriteAllLines(file, new[] { "PLUG2" });
            Pump(() => events.Count == 3);
            Assert.Equal(new[] { FTDI_EVENTS.ADD_DEVICE, FTDI_EVENTS.ADD_DEVICE, FTDI_EVENTS.REM_DEVICE }, events.ToArray());
            Assert.Equal(1, ftdi.LastDeviceNumber);
            // FTDI_STOP resets the count to 0 and raises no event, so the next event recorded is
            // the fourth.
            ftdi.FTDI_STOP();
            Assert.Equal(0, ftdi.LastDeviceNumber);

            // With the file gone the listing fails, so the restarted timer raises UNKNOWN_ERROR
            // (events[3]) and stops, leaving FTDI_TIMER false.
            File.Delete(file);
            Assert.True(ftdi.FTDI_START());
            Pump(() => events.Count == 4);
            Assert.Equal(FTDI_EVENTS.UNKNOWN_ERROR, events[3]);
            Assert.False(ftdi.FTDI_TIMER);
        }

        [Fact]
        public void ListingAndIdentity()
        {
            // The trailing 7 gives LIST1 COM port 7; LIST2 has no number and reads back as -1.
            Devices("LIST1 7", "LIST2");
            Assert.Equal(2, ftdi.GetDeviceNumber());
            Assert.Equal(new[] { "LIST1", "LIST2" }, ftdi.GetSerialNumbers());
            // Indexes count from 0, so with two devices index 2 is past the end and yields an
            // empty string.
            Assert.Equal("", ftdi.GetSerialNumber(2));
            UInt32 first = ftdi.Open("LIST1");
            UInt32 second = ftdi.Open("LIST2");
            Assert.Equal(FT_DEVICE.FT_DEVICE_232R, ftdi.GetDeviceType(first));
            Assert.Equal(7, ftdi.GetCOMPortNumber(first));
            Assert.Equal(-1, ftdi.GetCOMPortNumber(second));
            Assert.NotEqual(0u, ftdi.GetDriverVersion(first));
            Assert.NotEqual(0u, ftdi.GetLibraryVersion());
        }

        [Fact]
        public void OpenAndClose()
        {
            Devices("OPEN1", "OPEN2");
            UInt32 bySerial = ftdi.Open("OPEN1");
            // Opening by index also counts from 0, so index 1 opens OPEN2.
            UInt32 byIndex = ftdi.Open(1);
            Assert.NotEqual(0u, bySerial);
            Assert.NotEqual(0u, byIndex);
            Assert.Equal(0u, ftdi.Open("NOSUCH"));
            Assert.Equal(OK, ftdi.Close(byIndex));
            Assert.NotEqual(OK, ftdi.Close(byIndex));
            Assert.Equal(OK, ftdi.CyclePort(bySerial));
            // After CyclePort the old handle is no longer accepted by Close.
            Assert.NotEqual(OK, ftdi.Close(bySerial));
        }

        [Fact]
        public void LineSettingsAndData()
        {
            UInt32 ftHandle = OpenDevice("LINE1");
            Assert.Equal(OK, ftdi.SetBaudRate(ftHandle, FT_BAUDRATES.FT_BAUD_115200));
            Assert.Equal(OK, ftdi.SetCharacteristics(ftHandle, FT_DATABITS.FT_BITS_8, FT_STOPBITS.FT_STOP_BITS_1, FT_PARITYBITS.FT_PARITY_NONE));
            Assert.Equal(OK, ftdi.SetFlowControl(ftHandle, FT_FLOWCONTROL.FT_FLOW_NONE));
            Assert.Equal(OK, ftdi.SetTimeout(ftHandle, 100));

            // Written data comes back on the read side, so each write below is checked by the read
            // after it.
            Assert.Equal(OK, ftdi.WriteStr(ftHandle, "hello\nrest"));
            // ReadStrTo stops after the terminator and keeps it; "rest" stays queued for ReadStr.
            Assert.Equal("hello\n", ftdi.ReadStrTo(ftHandle, "\n"));
            Assert.Equal("rest", ftdi.ReadStr(ftHandle));
            Assert.Equal(OK, ftdi.Write(ftHandle, new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, ftdi.Read(ftHandle));
            // On an empty queue Read gives an empty array and ReadByte gives -1.
            Assert.Empty(ftdi.Read(ftHandle));
            Assert.Equal(-1, ftdi.ReadByte(ftHandle));
            Assert.Equal(OK, ftdi.WriteByte(ftHandle, 0xC1));
            Assert.Equal(0xC1, ftdi.ReadByte(ftHandle));

            // With 7 data bits the top bit is lost: 0xC1 (1100 0001) comes back as 0x41 (0100
            // 0001).
            Assert.Equal(OK, ftdi.SetCharacteristics(ftHandle, FT_DATABITS.FT_BITS_7, FT_STOPBITS.FT_STOP_BITS_1, FT_PARITYBITS.FT_PARITY_EVEN));
            Assert.Equal(OK, ftdi.WriteByte(ftHandle, 0xC1));
            Assert.Equal(0x41, ftdi.ReadByte(ftHandle));
        }

        [Fact]
        public void CBUSPins()
        {
            UInt32 ftHandle = OpenDevice("CBUS1");
            byte pins;
            // CBUS3 is an input, read high.
            Assert.Equal(OK, ftdi.SetCBUSIOMODE(ftHandle, FT_CBUSIO.OUTPUT, FT_CBUSIO.OUTPUT, FT_CBUSIO.OUTPUT, FT_CBUSIO.INPUT));
            // The one-byte form sets all pins at once: 0x05 drives CBUS0 and CBUS2 high, and the
            // input CBUS3 adds 0x08, giving 0x0D.
            Assert.Equal(OK, ftdi.WriteCBUS(ftHandle, 0x05));
            FT_GetBitMode(ftHandle, out pins);
            Assert.Equal(0x0D, pins);
            // The four-value form sets CBUS0 to CBUS3 in order: CBUS1 and CBUS2 give 0x06, the 0
            // meant for input CBUS3 has no effect, giving 0x0E.
            Assert.Equal(OK, ftdi.WriteCBUS(ftHandle, 0, 1, 1, 0));
            FT_GetBitMode(ftHandle, out pins);
            Assert.Equal(0x0E, pins);
            // The two-value form is pin then level and leaves the other pins alone: raising CBUS0
            // turns 0x0E into 0x0F.
            Assert.Equal(OK, ftdi.WriteCBUS(ftHandle, 0, 1));
            FT_GetBitMode(ftHandle, out pins);
            Assert.Equal(0x0F, pins);

            // Pin 4 is refused; pulling CBUS2 low then clears 0x04 from 0x0F, giving 0x0B.
            Assert.NotEqual(OK, ftdi.WriteCBUS(ftHandle, 4, 0));
            Assert.Equal(OK, ftdi.WriteCBUS(ftHandle, 2, 0));
            FT_GetBitMode(ftHandle, out pins);
            Assert.Equal(0x0B, pins);
        }

        [Fact]
        public void EEPROMWords()
        {
            UInt32 ftHandle = OpenDevice("WORDS1");
            Assert.Equal(OK, ftdi.WriteEEPROM(ftHandle, 10, 0xBEEF));
            Assert.Equal(OK, ftdi.WriteEEPROM(ftHandle, 11, 0x1234));
            Assert.Equal(0xBEEF, ftdi.ReadEEPROM(ftHandle, 10));
            Assert.Equal(0x1234, ftdi.ReadEEPROM(ftHandle, 11));
        }

        [Fact]
        public void EEPROMConfiguration()
        {
            UInt32 ftHandle = OpenDevice("CONF1");
            FTDI_DATA data;
            FTDI_ID id;
            Assert.Equal(OK, ftdi.GetEEPROM(ftHandle, out data));
            // GetEEPROM and GetFTDI_ID read the same identity, so their strings and device type
            // must agree.
            Assert.Equal(new object[] { (UInt16)0x0403, (UInt16)0x6001, (UInt16)90, "FTDI", "FT", "FT232R USB UART", "CONF1", FT_DEVICE.FT_DEVICE_232R },
                new object[] { data.FTDIDATA.VendorId, data.FTDIDATA.ProductId, data.FTDIDATA.MaxPower, data.Manufacture, data.ManufactureID, data.Description, data.SerialNumber, data.DeviceType });
            Assert.Equal(OK, ftdi.GetFTDI_ID(ftHandle, out id));
            Assert.Equal(new object[] { "FTDI", "FT", "FT232R USB UART", "CONF1", FT_DEVICE.FT_DEVICE_232R },
                new object[] { id.Manufacture, id.ManufactureID, id.Description, id.SerialNumber, id.DeviceType });

            FT_FT232R_CBUSSIGNAL io = FT_FT232R_CBUSSIGNAL.IOMODE;
            Assert.Equal(OK, ftdi.SetMAXPOWER(ftHandle, 500));
            // Both setters write to the EEPROM, and a fresh GetEEPROM shows both changes while the
            // identity strings stay unchanged.
            Assert.Equal(OK, ftdi.SetCBUSMODE(ftHandle, io, io, io, io, FT_FT232R_CBUSSIGNAL.SLEEP));
            Assert.Equal(OK, ftdi.GetEEPROM(ftHandle, out data));
            Assert.Equal(new object[] { (UInt16)0x0403, (UInt16)0x6001, (UInt16)500, "FTDI", "FT", "FT232R USB UART", "CONF1" },
                new object[] { data.FTDIDATA.VendorId, data.FTDIDATA.ProductId, data.FTDIDATA.MaxPower, data.Manufacture, data.ManufactureID, data.Description, data.SerialNumber });
            // CBUS signals come back as raw bytes: IOMODE 0x0A on CBUS0 to CBUS3, SLEEP 0x05 on
            // CBUS4.
            Assert.Equal(new byte[] { 0x0A, 0x0A, 0x0A, 0x0A, 0x05 },
                new[] { data.FTDIDATA.Cbus0, data.FTDIDATA.Cbus1, data.FTDIDATA.Cbus2, data.FTDIDATA.Cbus3, data.FTDIDATA.Cbus4 });

            // FTDI_DATA is a struct, so each assignment copies the valid data and each case spoils
            // one thing: Signature2, Signature1, then a zero VID and PID.
            FTDI_DATA wrong = data;
            wrong.FTDIDATA.Signature2 = 0;
            // SetEEPROM reports these rejections as 0xffffffff, which is no FT_STATUS member.
            Assert.Equal(0xffffffff, ftdi.SetEEPROM(ftHandle, ref wrong));
            wrong = data;
            wrong.FTDIDATA.Signature1 = 1;
            Assert.Equal(0xffffffff, ftdi.SetEEPROM(ftHandle, ref wrong));
            wrong = data;
            wrong.FTDIDATA.VendorId = 0;
            wrong.FTDIDATA.ProductId = 0;
            Assert.Equal(0xffffffff, ftdi.SetEEPROM(ftHandle, ref wrong));
        }

        [Fact]
        public void VIDPID()
        {
            // SetVIDPID takes no handle; the pair it sets is what GetVIDPID returns.
            Assert.Equal(OK, ftdi.SetVIDPID(0x0403, 0x6015));
            USBID usbID = ftdi.GetVIDPID();
            Assert.Equal(0x0403u, usbID.VID);
            Assert.Equal(0x6015u, usbID.PID);
        }
    }
}
