/*
 * Most tests open a Serial_Line and show Form1 on its program end through Ui.Show_Form1. They then
 * press a button or call a handler, read the frames the form sent with Line.Read, and answer as
 * the unit with Line.Write. Ui.Pump_Until runs the form's messages until a reply is taken, a
 * status text appears or a message box has been noted in Ui.Messages. Results are checked by
 * message box text and control state. The upgrade file with two versions is written once and
 * shared by the tests that burn or open a file.
 */
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using ParkingSensorsProgrammer;
using Xunit;

/// <summary>
/// One test for each job, through Form1 as Program.Main shows it, with the test playing the unit.
/// </summary>
public class Form1_Tests
{
    /// <summary>
    /// The unit's reply to 0x66: LEN 0x0B counts all 11 bytes, the data bytes 2, 1, 1, 5 come back
    /// as HwVer 2.01 and SwVer 1.05, and the trailing ASCII bytes as the name KBD1.
    /// </summary>
    private static readonly byte[] Version_Reply = { 0x02, 0x0B, 0x66, 2, 1, 1, 5, (byte)'K', (byte)'B', (byte)'D', (byte)'1' };

    private static string Write_Upgrade_File(string Text)
    {
        // GetTempFileName creates an empty file; adding .ini gives another name, which
        // WriteAllText then creates and fills.
        string File_Name = Path.GetTempFileName() + ".ini";

        File.WriteAllText(File_Name, Text);
        return File_Name;
    }

    /// <summary>
    /// In 1.06 the start block 00 00 00 10 01 06 covers 0000 up to 0010 with one 16-byte block; in
    /// 1.07 the start block 00 00 00 20 01 07 covers 0000 up to 0020 with two blocks, whose bytes
    /// run 10 to 2F.
    /// </summary>
    private static readonly string Two_Versions = Write_Upgrade_File(
        "[KBD 1.06]\nFFFD=000000100106\n0000=000102030405060708090A0B0C0D0E0F\n" +
        "[KBD 1.07]\nFFFD=000000200107\n0000=101112131415161718191A1B1C1D1E1F\n0010=202122232425262728292A2B2C2D2E2F\n");

    [Fact]
    public void Start_Shows_Title_Ports_And_Disabled_Burning()
    {
        using (Form1 Form = new Form1())
        {
            Form.Show();
            ComboBox Com_Number = Ui.Field<ComboBox>(Form, "Com_Id_Combo_Box");

            Assert.Equal("KBD Programmer Version: 1.00", Form.Text);
            Assert.False(Ui.Field<Button>(Form, "Start_Burn_Button").Enabled);
            // Form1 is shown without Ui.Show_Form1, so the test chooses no port, and the list must
            // be the machine's port names in the same order.
            Assert.Equal(SerialPort.GetPortNames(), Com_Number.Items.Cast<string>().ToArray());
            Assert.Equal(0, Com_Number.SelectedIndex);
        }
    }

    [Fact]
    public void Choose_Port_Closes_The_Open_Port_And_Renames_It()
    {
        // The first line takes a name other than the default so that both program ends exist at
        // once and can both be listed.
        using (Serial_Line First = new Serial_Line("/dev/ttyUSB8"))
        using (Serial_Line Second = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(First.Program_End))
        {
            SerialPort Port = Ui.Field<SerialPort>(Form, "Port_Connection");

            // The test opens the port itself, so the check is only that choosing another port
            // closes whatever is open.
            Port.Open();
            Ui.Field<ComboBox>(Form, "Com_Id_Combo_Box").SelectedItem = Second.Program_End;
            Assert.False(Port.IsOpen);
            Assert.Equal(Second.Program_End, Port.PortName);
        }
    }

    [Fact]
    public void Open_File_Lists_Its_Versions_And_Enables_Burning()
    {
        using (Serial_Line Line = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(Line.Program_End, Two_Versions))
        {
            ComboBox Version_Id = Ui.Field<ComboBox>(Form, "Version_Id_Combo_Box");

            // The dialog is answered with the file given to Show_Form1, so the combo lists both
            // section names in file order.
            Ui.Field<Button>(Form, "Open_File_Button").PerformClick();
            Assert.Equal(new[] { "KBD 1.06", "KBD 1.07" }, Version_Id.Items.Cast<string>().ToArray());
            Assert.Equal(0, Version_Id.SelectedIndex);
            Assert.True(Ui.Field<Button>(Form, "Start_Burn_Button").Enabled);
        }
    }

    [Fact]
    public void Load_Version_Shows_The_Units_Versions_And_Name()
    {
        using (Serial_Line Line = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(Line.Program_End))
        {
            Ui.Field<Button>(Form, "Load_Version_Button").PerformClick();
            Assert.Equal(new byte[] { 0x02, 0x04, 0x66, 0x00 }, Line.Read(4));
            Line.Write(Version_Reply);
            // Waits until the form has read the reply and its message box has been noted and
            // closed.
            Ui.Pump_Until(() => Ui.Messages.Count > 0);
            Assert.Equal("Programmer: Succesfully finish to Load version From Device.", Ui.Messages[0]);
            Assert.Equal("HwVer: 2.01   SwVer: 1.05   Name: KBD1", Ui.Field<Label>(Form, "Device_Ver_Resault").Text);
        }
    }

    [Fact]
    public void Load_Version_Without_Reply_Sends_Four_Times_Then_Reports_No_Response()
    {
        using (Serial_Line Line = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(Line.Program_End))
        {
            Ui.Field<Button>(Form, "Load_Version_Button").PerformClick();
            Ui.Pump_Until(() => Ui.Messages.Count > 0);
            Assert.Equal("Programmer Error: No Respone From Unit Please Try To Reconnect", Ui.Messages[0]);
            // After the failure message, everything waiting at the unit's end is read, and it must
            // be exactly four 02 04 66 00 frames back to back, 16 bytes.
            Assert.Equal(Enumerable.Repeat(new byte[] { 0x02, 0x04, 0x66, 0x00 }, 4).SelectMany(Frame => Frame), Line.Read(Line.Unit_End.BytesToRead));
        }
    }

    [Fact]
    public void Requests_On_A_Port_That_Cannot_Be_Opened_Say_Why()
    {
        // Not in a using: the line is disposed inside the block, which kills socat and removes the
        // program end before any request is made.
        Serial_Line Line = new Serial_Line();

        using (Form1 Form = Ui.Show_Form1(Line.Program_End))
        {
            Line.Dispose();
            Ui.Field<TextBox>(Form, "txtSerial").Text = "5A";
            Ui.Field<Button>(Form, "Load_Version_Button").PerformClick();
            Ui.Click(Form, "btnSetSerial_Click");
            Ui.Click(Form, "btnGetSerial_Click");
            // Each of the three requests must report its own error, so exactly three error
            // messages are counted.
            Assert.Equal(3, Ui.Messages.Count(Message => Message.StartsWith("Programmer Error: ")));
        }
    }

    [Fact]
    public void Start_Burning_Serves_The_Chosen_Versions_Blocks()
    {
        using (Serial_Line Line = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(Line.Program_End, Two_Versions))
        {
            Ui.Field<Button>(Form, "Open_File_Button").PerformClick();
            // Index 1 picks KBD 1.07, the version with two blocks.
            Ui.Field<ComboBox>(Form, "Version_Id_Combo_Box").SelectedIndex = 1;
            Ui.Field<Button>(Form, "Start_Burn_Button").PerformClick();
            Assert.Equal(new byte[] { 0x02, 0x04, 0x69, 0x00 }, Line.Read(4));

            // The unit asks for the start block at FFFD, and the form answers with its six bytes
            // in a frame of LEN 08.
            Line.Write(0x06, 0xFF, 0xFD, 0x03);
            Assert.Equal(new byte[] { 0x02, 0x08, 0x00, 0x00, 0x00, 0x20, 0x01, 0x07 }, Line.Read(8));
            // Address runs 00, then 10; each request gets a frame 02 12 with the block's 16 bytes,
            // 10 to 1F for the first and 20 to 2F for the second.
            for (byte Address = 0x00; Address <= 0x10; Address += 0x10)
            {
                Line.Write(0x06, 0x00, Address, 0x03);
                Assert.Equal(new byte[] { 0x02, 0x12 }.Concat(Enumerable.Range(Address + 0x10, 16).Select(Value => (byte)Value)), Line.Read(18));
            }
            // With both blocks served, the status shows 100 % before the unit sends its end
            // request.
            Ui.Pump_Until(() => Ui.Field<ToolStripStatusLabel>(Form, "Status_Label").Text == "100 % ");

            // 06 FF FF 03 is the request the unit sends once all blocks are written, and only then
            // does the success message appear.
            Line.Write(0x06, 0xFF, 0xFF, 0x03);
            Ui.Pump_Until(() => Ui.Messages.Count > 0);
            Assert.Equal("Programmer: Succesfully finish to Upgrade version.", Ui.Messages[0]);
        }
    }

    [Fact]
    public void Start_Burning_A_File_Without_Versions_Asks_For_One()
    {
        using (Serial_Line Line = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(Line.Program_End, Write_Upgrade_File("; no versions\n")))
        {
            Ui.Field<Button>(Form, "Open_File_Button").PerformClick();
            Ui.Field<Button>(Form, "Start_Burn_Button").PerformClick();
            Assert.Equal(new[] { "Programmer Error: You must choose Relevant version from a file" }, Ui.Messages);
            // Nothing reaches the unit when the file has no section to choose.
            Assert.Equal(0, Line.Unit_End.BytesToRead);
        }
    }

    [Fact]
    public void Set_Serial_Sends_The_Byte_And_Reports_The_Ack()
    {
        using (Serial_Line Line = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(Line.Program_End))
        {
            // The box is read as hex, so 5A goes out as the data byte 0x5A.
            Ui.Field<TextBox>(Form, "txtSerial").Text = "5A";
            Ui.Click(Form, "btnSetSerial_Click");
            Assert.Equal(new byte[] { 0x02, 0x04, 0x15, 0x5A }, Line.Read(4));
            // The unit echoes the byte in D0 of a 7-byte reply.
            Line.Write(0x02, 0x07, 0x15, 0x5A, 0, 0, 0);
            Ui.Pump_Until(() => Ui.Messages.Count > 0);
            Assert.Equal("Programmer: Succesfully finish to Set Serial.", Ui.Messages[0]);
        }
    }

    [Fact]
    public void Set_Serial_With_An_Empty_Box_Asks_For_A_Number_And_Sends_Nothing()
    {
        using (Serial_Line Line = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(Line.Program_End))
        {
            Ui.Click(Form, "btnSetSerial_Click");
            Assert.Equal(new[] { "Application Error: Enter Serial Number" }, Ui.Messages);
            // The communication timer staying off shows that no request was started.
            Assert.False(Ui.Field<Timer>(Form, "Communication_Timer").Enabled);
            Assert.Equal(0, Line.Unit_End.BytesToRead);
        }
    }

    [Fact]
    public void Get_Serial_Shows_The_Units_Byte_In_Lower_Case_Hex()
    {
        using (Serial_Line Line = new Serial_Line())
        using (Form1 Form = Ui.Show_Form1(Line.Program_End))
        {
            Ui.Click(Form, "btnGetSerial_Click");
            Assert.Equal(new byte[] { 0x02, 0x04, 0x18, 0x00 }, Line.Read(4));
            // The serial byte 0x1A in D0 comes back into the text box as two lower-case hex
            // digits.
            Line.Write(0x02, 0x07, 0x18, 0x1A, 0, 0, 0);
            Ui.Pump_Until(() => Ui.Messages.Count > 0);
            Assert.Equal("Programmer: Succesfully finish to Get Serial.", Ui.Messages[0]);
            Assert.Equal("1a", Ui.Field<TextBox>(Form, "txtSerial").Text);
        }
    }
}
