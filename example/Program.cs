using System;
using System.Windows.Forms;

namespace LV3327.Example
{
    /// <summary>
    /// A caller's part: SAVE_DATA and its Clone, then FTDI's hot-plug detection, opening and
    /// trying each device it announces.
    /// Usage: Example.exe SECONDS
    /// </summary>
    static class Program
    {
        static FTDI ftdi;

        static int Main(string[] args)
        {
            SAVE_DATA data = new SAVE_DATA();
            SAVE_DATA copy = data.Clone();
            copy.Volume_control_L = 100;
            Console.WriteLine("Volume_control_L: SAVE_DATA {0}, its Clone {1}", data.Volume_control_L, copy.Volume_control_L);

            ftdi = new FTDI();
            ftdi.FTDIEvent += OnFTDIEvent;
            if (!ftdi.FTDI_START())
            {
                Console.WriteLine("FTDI_START failed: the D2XX driver cannot be used");
                return 1;
            }
            Timer end = new Timer();
            end.Interval = int.Parse(args[0]) * 1000;
            end.Tick += (sender, e) => Application.Exit();
            end.Start();
            Application.Run();
            ftdi.FTDI_STOP();
            return 0;
        }

        static void OnFTDIEvent(FTDI_EVENTS e)
        {
            if (e != FTDI_EVENTS.ADD_DEVICE)
            {
                Console.WriteLine(e);
                return;
            }
            // The event comes before LastDeviceNumber counts the new device, so it is the index
            // of the device just announced.
            string serial = ftdi.GetSerialNumber(ftdi.LastDeviceNumber);
            UInt32 ftHandle = ftdi.Open(serial);
            FTDI_ID id;
            ftdi.GetFTDI_ID(ftHandle, out id);
            Console.WriteLine("ADD_DEVICE {0}: {1}, {2} / {3} / {4} / {5}", serial, ftdi.GetDeviceType(ftHandle),
                id.Manufacture, id.ManufactureID, id.Description, id.SerialNumber);

            ftdi.SetCBUSIOMODE(ftHandle, FT_CBUSIO.OUTPUT, FT_CBUSIO.OUTPUT, FT_CBUSIO.OUTPUT, FT_CBUSIO.OUTPUT);
            ftdi.WriteCBUS(ftHandle, 1, 0, 1, 0);
            ftdi.WriteStr(ftHandle, "hello from " + serial + "\n");
            Console.Write("  read back: " + ftdi.ReadStrTo(ftHandle, "\n"));
            ftdi.Close(ftHandle);
        }
    }
}
