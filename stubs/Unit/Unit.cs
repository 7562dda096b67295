// Stand-in for the parking-sensor unit (a device, not rebuilt here): it sits on the far end of the
// stand-in serial line and answers the ENET3 frames of ../shared/DESIGN.md, printing a line for
// each command it handles. Usage: mono Unit.exe PORT
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace Stand_In_Unit
{
    static class Unit
    {
        private static SerialPort Port;
        private static byte Serial_Byte = 0;
        private static byte SW_Ver = 1, SW_Rev = 5;

        static void Main(string[] Arguments)
        {
            byte[] Frame;

            Port = new SerialPort(Arguments[0]);
            Port.Open();
            Console.WriteLine("Unit on " + Arguments[0] + ": HwVer 2.01, SwVer " + SW_Ver + "." + SW_Rev.ToString("00"));
            while (true)
            {
                Frame = Read_Frame();
                if (Frame.Length < 4)
                    continue;
                switch (Frame[2])
                {
                    case 0x66:
                        Console.WriteLine("0x66 Load Version");
                        Reply(0x66, 2, 1, SW_Ver, SW_Rev, Encoding.ASCII.GetBytes("Stand-in unit"));
                        break;
                    case 0x15:
                        Serial_Byte = Frame[3];
                        Console.WriteLine("0x15 Set Serial: " + Serial_Byte.ToString("X2"));
                        Reply(0x15, Serial_Byte, 0, 0, 0, new byte[0]);
                        break;
                    case 0x18:
                        Console.WriteLine("0x18 Get Serial: " + Serial_Byte.ToString("X2"));
                        Reply(0x18, Serial_Byte, 0, 0, 0, new byte[0]);
                        break;
                    case 0x69:
                        Burn();
                        break;
                }
            }
        }

        /// <summary>
        /// Asks for the start block (first address, end address exclusive, new software version
        /// and revision), then for each block from the first address on, the next address being
        /// this one plus the block's length, then ends programming and takes the new version.
        /// </summary>
        private static void Burn()
        {
            byte[] Start_Block = Request_Block(0xFFFD);
            int First_Address = Start_Block[0] << 8 | Start_Block[1];
            int End_Address = Start_Block[2] << 8 | Start_Block[3];
            int Address = First_Address;
            int Bytes_Written = 0;
            byte[] Block;

            Console.WriteLine("0x69 Upgrade: blocks " + First_Address.ToString("X4") + " to " + End_Address.ToString("X4"));
            while (Address < End_Address)
            {
                Block = Request_Block(Address);
                Console.WriteLine("  block " + Address.ToString("X4") + ": " + Block.Length + " bytes");
                if (Block.Length == 0)
                {
                    Console.WriteLine("  no block at " + Address.ToString("X4") + ": upgrade stopped");
                    return;
                }
                Bytes_Written += Block.Length;
                Address += Block.Length;
            }
            Port.Write(new byte[] { 0x06, 0xFF, 0xFF, 0x03 }, 0, 4);
            SW_Ver = Start_Block[4];
            SW_Rev = Start_Block[5];
            Console.WriteLine("  " + Bytes_Written + " bytes written, new SwVer " + SW_Ver + "." + SW_Rev.ToString("00"));
        }

        private static byte[] Request_Block(int Address)
        {
            byte[] Frame;

            Port.Write(new byte[] { 0x06, (byte)(Address >> 8), (byte)Address, 0x03 }, 0, 4);
            Frame = Read_Frame();
            return Frame.Skip(2).ToArray();
        }

        private static void Reply(byte Command, byte D0, byte D1, byte D2, byte D3, byte[] More)
        {
            byte[] Frame = new byte[7 + More.Length];

            Frame[0] = 0x02;
            Frame[1] = (byte)Frame.Length;
            Frame[2] = Command;
            Frame[3] = D0;
            Frame[4] = D1;
            Frame[5] = D2;
            Frame[6] = D3;
            More.CopyTo(Frame, 7);
            Port.Write(Frame, 0, Frame.Length);
        }

        /// <summary>
        /// One frame, 02 LEN and the rest, bytes before its start skipped.
        /// </summary>
        private static byte[] Read_Frame()
        {
            byte[] Frame;
            int i;

            while (Port.ReadByte() != 0x02)
            {
            }
            Frame = new byte[Math.Max(Port.ReadByte(), 2)];
            Frame[0] = 0x02;
            Frame[1] = (byte)Frame.Length;
            for (i = 2; i < Frame.Length; i++)
                Frame[i] = (byte)Port.ReadByte();
            return Frame;
        }
    }
}
