using System.IO.Ports;
using ENET3_Manage;
using Xunit;

/// <summary>
/// Enet3_Manager on the program's end of a stand-in serial line, the test on the unit's end.
/// </summary>
public class Enet3_Manager_Tests
{
    private static void Arrive(Serial_Line Line, SerialPort Port, params byte[] Data)
    {
        int Waiting = Port.BytesToRead;

        Line.Write(Data);
        Ui.Pump_Until(() => Port.BytesToRead == Waiting + Data.Length);
    }

    [Fact]
    public void Sends_Commands_And_Blocks_As_Frames_And_Fails_On_A_Closed_Port()
    {
        Enet3_Manager ENET3 = new Enet3_Manager();

        using (Serial_Line Line = new Serial_Line())
        using (SerialPort Port = new SerialPort(Line.Program_End))
        {
            Port.Open();
            Assert.True(ENET3.Send_Command_To_Comm(Port, 0x15, 0x5A));
            Assert.Equal(new byte[] { 0x02, 0x04, 0x15, 0x5A }, Line.Read(4));
            ENET3.Send_Version_Upgrade_Array(new byte[] { 0xAA, 0xBB, 0xCC }, Port);
            Assert.Equal(new byte[] { 0x02, 0x05, 0xAA, 0xBB, 0xCC }, Line.Read(5));

            Port.Close();
            Assert.False(ENET3.Send_Command_To_Comm(Port, 0x66, 0));
        }
    }

    [Fact]
    public void Reads_One_Whole_Frame_A_Call()
    {
        Enet3_Manager ENET3 = new Enet3_Manager();

        using (Serial_Line Line = new Serial_Line())
        using (SerialPort Port = new SerialPort(Line.Program_End))
        {
            Port.Open();
            // A reply in pieces, after bytes that are no frame start, completes once, whole.
            Arrive(Line, Port, 0xFF, 0x00, 0x02, 0x07, 0x18);
            Assert.False(ENET3.Read_Data_From_Comm(Port));
            Arrive(Line, Port, 0x1A, 0x00, 0x00, 0x00);
            Assert.True(ENET3.Read_Data_From_Comm(Port));
            Assert.Equal(new byte[] { 0x02, 0x07, 0x18, 0x1A, 0x00, 0x00, 0x00 }, ENET3.Incoming_Data_Buffer);
            Assert.False(ENET3.Read_Data_From_Comm(Port));

            // Two frames waiting come back one a call; the first, not cleared, is dropped.
            Arrive(Line, Port, 0x02, 0x04, 0x15, 0x01, 0x02, 0x04, 0x15, 0x02);
            Assert.True(ENET3.Read_Data_From_Comm(Port));
            Assert.Equal(new byte[] { 0x02, 0x04, 0x15, 0x01 }, ENET3.Incoming_Data_Buffer);
            Assert.True(ENET3.Read_Data_From_Comm(Port));
            Assert.Equal(new byte[] { 0x02, 0x04, 0x15, 0x02 }, ENET3.Incoming_Data_Buffer);

            // In upgrade mode a request starts at 06 and is whole at 4 bytes.
            ENET3.Do_Init();
            ENET3.Process_Version_Upgrade_Protocol = true;
            Arrive(Line, Port, 0x02, 0x06, 0xFF, 0xFD, 0x03);
            Assert.True(ENET3.Read_Data_From_Comm(Port));
            Assert.Equal(new byte[] { 0x06, 0xFF, 0xFD, 0x03 }, ENET3.Incoming_Data_Buffer);
        }
    }
}
