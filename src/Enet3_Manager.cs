using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace ENET3_Manage
{
    /// <summary>
    /// ENET3 frames on a serial port, both ways: 02 (STX), LEN (bytes in the whole frame), then
    /// the payload. While Process_Version_Upgrade_Protocol is set the unit sends 4-byte requests
    /// 06 ADDR_HI ADDR_LO 03 instead.
    /// </summary>
    public class Enet3_Manager
    {
        private const byte STX = 0x02;
        private const byte UPGRADE_REQUEST_START = 0x06;
        private const int UPGRADE_REQUEST_LENGTH = 4;

        /// <summary>
        /// The frame being received, from its start byte on.
        /// </summary>
        public List<byte> Incoming_Data_Buffer = new List<byte>();
        public bool Process_Version_Upgrade_Protocol = false;

        public void Do_Init()
        {
            Incoming_Data_Buffer.Clear();
        }

        /// <summary>
        /// Sends CMD and DATA as one frame: 02 04 CMD DATA. False when the write fails.
        /// </summary>
        public bool Send_Command_To_Comm(SerialPort Port, byte Command, byte Data)
        {
            return Send_Frame(new byte[] { Command, Data }, Port);
        }

        public void Send_Version_Upgrade_Array(byte[] Block, SerialPort Port)
        {
            Send_Frame(Block, Port);
        }

        /// <summary>
        /// Takes the waiting bytes one at a time and returns true as soon as a frame is complete,
        /// leaving later bytes on the port. Bytes before a frame start are dropped, and so is a
        /// complete frame that Do_Init did not clear, once the next byte arrives.
        /// </summary>
        public bool Read_Data_From_Comm(SerialPort Port)
        {
            byte Data;

            while (Port.BytesToRead > 0)
            {
                Data = (byte)Port.ReadByte();

                if (Frame_Complete())
                    Incoming_Data_Buffer.Clear();

                if (Incoming_Data_Buffer.Count == 0 && Data != (Process_Version_Upgrade_Protocol ? UPGRADE_REQUEST_START : STX))
                    continue;

                Incoming_Data_Buffer.Add(Data);
                if (Frame_Complete())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A frame is complete at LEN bytes (at 2 where LEN is smaller), an upgrade request at 4.
        /// </summary>
        private bool Frame_Complete()
        {
            if (Process_Version_Upgrade_Protocol)
                return Incoming_Data_Buffer.Count == UPGRADE_REQUEST_LENGTH;

            return Incoming_Data_Buffer.Count >= 2 && Incoming_Data_Buffer.Count >= Incoming_Data_Buffer[1];
        }

        private bool Send_Frame(byte[] Payload, SerialPort Port)
        {
            byte[] Frame = new byte[Payload.Length + 2];

            Frame[0] = STX;
            Frame[1] = (byte)Frame.Length;
            Payload.CopyTo(Frame, 2);
            try
            {
                Port.Write(Frame, 0, Frame.Length);
                return true;
            }
            catch (Exception)   // the port is closed or gone
            {
                return false;
            }
        }
    }
}
