/*
 * A Windows Forms tool that talks to a device over a serial port to read its version, to get or
 * set a one-byte serial value, or to send it an upgrade image described by an INI file. Button
 * handlers open the port, start Communication_Timer, reset the shared state and either queue one
 * command byte or send the upgrade start command directly. Each timer tick then reads from the
 * port through ENET3. In upgrade mode it answers each acknowledged address with the matching
 * block; otherwise it resends the queued command on a countdown with a retry limit and parses the
 * reply. Do_Disconnect_Operations ends every exchange by closing the port, stopping the timer and
 * re-enabling the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.IO.Ports;
using System.Threading;

using IniFile;
using ENET3_Manage;
using System.Management;
namespace ParkingSensorsProgrammer
{
    public class Form1 : System.Windows.Forms.Form
	{
        private System.Windows.Forms.ProgressBar Progress_Bar;
        private System.Windows.Forms.ComboBox Com_Id_Combo_Box;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox Version_Id_Combo_Box;
        private System.Windows.Forms.StatusStrip Status_Strip;
        private System.Windows.Forms.ToolStripStatusLabel Status_Label;
        private System.Windows.Forms.OpenFileDialog Open_File_Dlg;
        private System.IO.Ports.SerialPort Port_Connection;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button Load_Version_Button;
        private System.Windows.Forms.Button Start_Burn_Button;
        private System.Windows.Forms.Button Open_File_Button;
        private System.Windows.Forms.Label Device_Ver_Resault;
        private System.Windows.Forms.Timer Communication_Timer;
        private System.Windows.Forms.Button btnSetSerial;
        private System.Windows.Forms.TextBox txtSerial;
        private System.Windows.Forms.Button btnGetSerial;
        private Enet3_Manager ENET3;
        /// <summary>
        /// Queue of command bytes for the non-upgrade exchanges; only the entry at
        /// Commands_List_Position is sent, and every handler here leaves that position at 0 and
        /// adds one byte.
        /// </summary>
        private List<byte> Commands_List = null;
        private IniFile.VERSION_UPGRADE_PROGRESS Upgrade_Progress_Calculator = null;
        /// <summary>
        /// Exactly one of these flags is set per exchange, after Reset_Communication_Variabels, and
        /// it picks which reply parser the timer tick uses; with none set, replies are parsed as
        /// version information.
        /// </summary>
        private bool Send_Version_Upgrade_Command =false;
        private bool Send_Load_Version_Command=false;
        private bool Send_Set_Serial_Command = false;
        private bool  Send_Get_Serial_Command = false;
        private string Vesrion_Upgrade_File_Name = "";
        private string Vesrion_Upgrade_Section_Name = "";
        private int Commands_List_Position=0;
        /// <summary>
        /// Ticks left before the queued command is sent again; 0 means send on the next tick.
        /// </summary>
        private int Send_Command_Timeout_Timer=0;
        /// <summary>
        /// Number of sends of the queued command so far; the tick gives up once this passes 3, so
        /// at most four sends are made.
        /// </summary>
        private int Send_Command_Total_Retries=0;
        /// <summary>
        /// Passed as the second argument with every queued command, not only the set-serial one,
        /// and it keeps its last value because Reset_Communication_Variabels does not clear it.
        /// </summary>
        public byte SerialByte = 0;

       

        public Form1()
		{
                InitializeComponent();
		}

        private void GetAvailableComPorts()
        {
            int i;
            string c;
            Com_Id_Combo_Box.Items.Clear();

            string[] ComPorts = SerialPort.GetPortNames();
            
            // If a port name ends in a non-digit, that one trailing character is dropped before
            // listing, so "COM3x" is shown as "COM3"; only a single character is removed.
            for (i = 0; i < ComPorts.Length; i++)
            {
                int p = ComPorts[i].Length;
                c = ComPorts [i].Substring(p - 1);

                if (c != "0" && c != "1" && c != "2" && c != "3" && c != "4" && c != "5" && c != "6" && c != "7" && c != "8" && c != "9")
                    ComPorts[i] =  ComPorts[i].Remove(p - 1, 1);
                Com_Id_Combo_Box.Items.Add(ComPorts[i]);
            }
            
            // Setting SelectedIndex raises SelectedIndexChanged, which also assigns PortName; with
            // no ports found the combo stays empty and PortName keeps its default.
            if (ComPorts.Length > 0)
            {
                Com_Id_Combo_Box.SelectedIndex = 0;
                Port_Connection.PortName = Com_Id_Combo_Box.Text;
            }
        }

        private void GetAvailableVersions()
        {
            int i=0;
            Version_Id_Combo_Box.Items.Clear();
            VERSION_UPGRADE_INI INI_File = new VERSION_UPGRADE_INI ();
            List<string> Section_Strings;
            // Each section name in the chosen INI file is offered as a selectable version.
            Section_Strings = INI_File.Get_Sections_Names(Vesrion_Upgrade_File_Name);

            for (i=0;i< Section_Strings.Count;i++)
                Version_Id_Combo_Box.Items.Add(Section_Strings[i]);    
            
            // With no sections, the previously chosen section name is kept in
            // Vesrion_Upgrade_Section_Name, because it is only assigned here when a first item
            // exists.
            if (Version_Id_Combo_Box.Items.Count > 0)
            {
                Version_Id_Combo_Box.SelectedIndex = 0;
                Vesrion_Upgrade_Section_Name = Version_Id_Combo_Box.Text;
            }
        }

        private void Com_Id_Combo_Box_SelectedIndexChanged(object sender, System.EventArgs e)
        {
                                // SerialPort does not allow PortName to change while the port is
                                // open, so the port is closed first.
                                if (Port_Connection.IsOpen)
                                {
                                    Port_Connection.Close();  // Close the serial port
                                }
                                Port_Connection.PortName = Com_Id_Combo_Box.Text;
        }
        
        private void Version_Id_Combo_Box_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Vesrion_Upgrade_Section_Name = Version_Id_Combo_Box.Text;
        }

        private void OnLoad(object sender, System.EventArgs e)
        {
            int Version_Number;
            int Revision_Number;

            GetAvailableComPorts() ;
           
            // Creates Commands_List, so the later Add calls in the button handlers never meet a
            // null list.
            Reset_Communication_Variabels();

            // Burning stays disabled until an upgrade file has been chosen in
            // Open_File_Button_Click.
            Start_Burn_Button.Enabled = false;
            ENET3 = new Enet3_Manager(); 

            Version_Number = 1;
            Revision_Number = 0;
            // ToString("00") pads the revision, so version 1 and revision 0 give the title "KBD
            // Programmer Version: 1.00".
            this.Text = "KBD Programmer Version: " + Version_Number + "." + Revision_Number.ToString("00");  
        }

        private void Open_File_Button_Click(object sender, System.EventArgs e)
        {
            Open_File_Dlg.Title = "Open Version Upgrad File";
            Open_File_Dlg.DefaultExt = "ini";
            Open_File_Dlg.Filter = "Version Upgrade File(*.ini)|*.ini";
            Open_File_Dlg.FileName = "*.ini";
            if ( Open_File_Dlg.ShowDialog()== DialogResult.OK)
            {
                Vesrion_Upgrade_File_Name = Open_File_Dlg.FileName;
                GetAvailableVersions();
                Start_Burn_Button.Enabled = true;
            }
        }

        private void Load_Version_Button_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!Port_Connection.IsOpen)
                    Port_Connection.Open();

                Communication_Timer.Start();  // start handling recieving bytes from comm port

                // Runs after the timer starts but before the command is queued; it empties the
                // list and clears all flags, so only this command is pending. The first tick then
                // sends it at once because the countdown is 0.
                Reset_Communication_Variabels(); // reset communication variabales
                Commands_List.Add(0x66);
                Send_Load_Version_Command = true;

                Device_Ver_Resault.Text = "";
                Set_Button_States(true);

            }
            catch (Exception xx)
            {
                // Any failure, such as the port not opening, closes the port, stops the timer and
                // restores the controls before the error is shown.
                Do_Disconnect_Operations();

                MessageBox.Show(xx.Message, "Programmer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Start_Burn_Button_Click(object sender, System.EventArgs e)
        {
           try
            {
                if ((Vesrion_Upgrade_File_Name != "") && (Vesrion_Upgrade_File_Name != null))
                {
                   if ((Vesrion_Upgrade_Section_Name != "") && (Vesrion_Upgrade_Section_Name != null))
                   {

                    if (!Port_Connection.IsOpen)
                        Port_Connection.Open();

                    Communication_Timer.Start();  // start handling recieving bytes from comm port

                    Reset_Communication_Variabels(); // reset communication variabales

                     // The upgrade start command goes out immediately with a zero second byte
                     // rather than through Commands_List, so it has no timeout or retries. Upgrade
                     // mode is entered only when this send returns true.
                     if(ENET3.Send_Command_To_Comm(Port_Connection, 0x69, 0))
                       {
                        // Set after Reset_Communication_Variabels, which would otherwise clear it;
                        // from here on, every timer tick takes the upgrade branch.
                        Send_Version_Upgrade_Command = true;
                        this.ENET3.Do_Init();
                        this.ENET3.Process_Version_Upgrade_Protocol = true;

                        Set_Button_States(true);
                        Progress_Bar.Visible = true;
                        Progress_Bar.Value = 0;
                        // Built from the same file and section used for block lookup, so the
                        // percentages match the addresses the device acknowledges.
                        Upgrade_Progress_Calculator = new VERSION_UPGRADE_PROGRESS(Vesrion_Upgrade_File_Name, Vesrion_Upgrade_Section_Name);
                             }
                }
                else
                   {
                        MessageBox.Show("You must choose Relevant version from a file", "Programmer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("You must choose version upgrade file", "Programmer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception xx)
            {
                Do_Disconnect_Operations();

                MessageBox.Show(xx.Message, "Programmer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void Process_Recieved_Version_Upgrade_Message()
        {
            ushort Address;
            int Progress;
            VERSION_UPGRADE_INI File_Data = new VERSION_UPGRADE_INI();

            // Only a four-byte buffer is treated as an acknowledgement; buffers of any other
            // length are ignored, without a call to Do_Init.
            if (ENET3.Incoming_Data_Buffer.Count == 4) //Ack Message
            {
                // Bytes 1 and 2 form a big-endian address, so a buffer of x, 0x12, 0x34, y gives
                // 0x1234.
                Address = (ushort)(ENET3.Incoming_Data_Buffer[1] << 8);
                Address = (ushort)(ENET3.Incoming_Data_Buffer[2] | Address);
                
                // ENET3 is re-initialised before any reply is sent, in each of the three cases
                // below.
                ENET3.Do_Init();

                // The 0xFFFD acknowledgement is answered with the block stored under 0xFFFD. It
                // does not update the progress bar.
                if (Address == 0xFFFD) 						// Program start Message
                {
                    Set_Button_States(true);
                    Status_Label.Text = "Start Version Upgrade";
                    ENET3.Send_Version_Upgrade_Array(File_Data.Get_Block_Data(0xFFFD, Vesrion_Upgrade_Section_Name, Vesrion_Upgrade_File_Name), Port_Connection);
                }
                else
                {
                    if (Address == 0xFFFF)					// Program end Message
                    {
                        // Clears Send_Version_Upgrade_Command before the message box opens, so
                        // ticks that arrive while the box is shown no longer take the upgrade
                        // branch.
                        Reset_Communication_Variabels();
                        ENET3.Process_Version_Upgrade_Protocol = false;
                        ENET3.Do_Init();

                            Do_Disconnect_Operations();

                            MessageBox.Show("Succesfully finish to Upgrade version.", "Programmer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else   // transmit data
                    {
                        ENET3.Send_Version_Upgrade_Array(File_Data.Get_Block_Data(Address, Vesrion_Upgrade_Section_Name, Vesrion_Upgrade_File_Name), Port_Connection);
                        // Progress is computed from the acknowledged address and written straight
                        // into the bar, so the calculator's result is relied on to stay within the
                        // bar's 0 to 100 range.
                        Progress = Upgrade_Progress_Calculator.Calculate_Progress_Percentage(Address);
                        Progress_Bar.Value = Progress;
                        Status_Label.Text = Progress + " % ";
                    }
                }
            }
        }
        private bool Process_Recieved_Version_Information(List<byte> Data_List)
        {
            int i;
            byte SW_Rev, SW_Ver;
            // A byte array copy is made because Encoding.GetString needs an array and an offset,
            // not a List.
            byte[] SB_Array= new byte[Data_List.Count];
            
            for (i = 0; i < Data_List.Count; i++)
                SB_Array[i] = Data_List[i];

            // The reply needs at least seven bytes, with byte 2 echoing the 0x66 command. Bytes 3
            // and 4 are the hardware version and revision, and bytes 5 and 6 the software ones;
            // for example, bytes 3 and 4 of 2 and 5 give "HwVer: 2.05".
            if (Data_List.Count >= 7)
            {
                if (Data_List[2] == 0x66)
                {
                    Device_Ver_Resault.Text = "HwVer: " + Data_List[3] + "." + Data_List[4].ToString("00");
                    
                    SW_Ver = Data_List[5];
                    SW_Rev = Data_List[6];
                    Device_Ver_Resault.Text = Device_Ver_Resault.Text + "   SwVer: " + SW_Ver + "." + SW_Rev.ToString("00");

                    // A name is only shown when at least three bytes follow byte 6; all bytes from
                    // index 7 to the end are decoded with the system default encoding, so replies
                    // of eight or nine bytes show no name.
                    if (Data_List.Count >= 10)
                    {
                        Device_Ver_Resault.Text = Device_Ver_Resault.Text + "   Name: " + Encoding.Default.GetString(SB_Array, 7, (Data_List.Count - 7)); 
                    }

                    return true;
                }
            }
            
            return false;
        }

        private bool Process_Recieved_Serial_Information(List<byte> Data_List)
        {
            if (Data_List.Count >= 7)
            {
                // Only the length and the echoed 0x15 in byte 2 are checked; no other content of
                // the reply is read.
                if (Data_List[2] == 0x15)
                {
                    return true;
                }
            }
            return false;
        }

        private bool Process_Got_Serial_Information(List<byte> Data_List)
        {
            if (Data_List.Count >= 7)
            {
                if (Data_List[2] == 0x18)
                {
                    // Byte 3 is shown in lowercase hex without padding, so 0x2A gives "2a" and
                    // 0x05 gives "5".
                    txtSerial.Text = Convert.ToString(Data_List[3],16);
                    return true;
                }
            }
            return false;
        }
        
        private void Communication_Timer_Tick(object sender, System.EventArgs e)
        {

            if (Send_Version_Upgrade_Command == true) //process the version upgrade
            {
                if (ENET3.Read_Data_From_Comm(Port_Connection) == true)
                {
                    Process_Recieved_Version_Upgrade_Message();
                }
            }
            else       // not a version upgrade
            {
                 if (Commands_List != null && Commands_List.Count > 0)
                    {
                        // Trace of the countdown: a send sets it to 10. The next nine ticks
                        // decrement it to 9 down to 1 and try to read a reply. The tenth tick
                        // brings it to 0 and resends, so each attempt lasts ten ticks, about one
                        // second at the timer's default 100 ms interval.
                        if (Send_Command_Timeout_Timer != 0)
                        {
                            Send_Command_Timeout_Timer -= 1;
                        }

                        if (Send_Command_Timeout_Timer == 0)		// time out from last command
                        {
                            // Retries run 0, 1, 2 and 3 before the check fails, so the command is
                            // sent four times before the failure message.
                            if (Send_Command_Total_Retries <= 3)		// to 3 retries before entering fault mode
                            {
                                ENET3.Send_Command_To_Comm(Port_Connection, Commands_List[Commands_List_Position], SerialByte);
                                Send_Command_Timeout_Timer = 10;
                                Send_Command_Total_Retries += 1;
                            }
                            else
                            {
                                // State is cleared before the modal message box, because the timer
                                // keeps ticking while the box is open; an empty Commands_List
                                // makes those ticks do nothing.
                                Reset_Communication_Variabels();            // reset communication variabales
                                           
                                MessageBox.Show("No Respone From Unit Please Try To Reconnect", "Programmer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                Do_Disconnect_Operations();
                            }
                        }
                        else 	                                        // check incoming command
                        {                                   
                             // A completed message that does not match the expected reply is
                             // ignored here. The countdown continues, and the command is sent
                             // again when it runs out.
                             if (ENET3.Read_Data_From_Comm(Port_Connection) == true)
                             {	                                                                                            // if a command was completed
                                 if (Send_Set_Serial_Command == true)
                                {
                                      if (Process_Recieved_Serial_Information(ENET3.Incoming_Data_Buffer))
                                        {
                                            // Each success path re-initialises ENET3, clears the
                                            // state and disconnects before showing its message,
                                            // for the same reason as the failure path.
                                            ENET3.Do_Init();
                                            Reset_Communication_Variabels();            // reset communication variabales
                                            Do_Disconnect_Operations();

                                            MessageBox.Show("Succesfully finish to Set Serial.", "Programmer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        }
                                }
                                else if (Send_Get_Serial_Command == true)
                                {
                                    if (Process_Got_Serial_Information(ENET3.Incoming_Data_Buffer))
                                    {
                                        ENET3.Do_Init();
                                        Reset_Communication_Variabels();            // reset communication variabales
                                        Do_Disconnect_Operations();

                                        MessageBox.Show("Succesfully finish to Get Serial.", "Programmer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                }
                                else
                                {
                                    if (Process_Recieved_Version_Information(ENET3.Incoming_Data_Buffer))
                                    {
                                        ENET3.Do_Init();
                                        Reset_Communication_Variabels();            // reset communication variabales
                                        Do_Disconnect_Operations();

                                        MessageBox.Show("Succesfully finish to Load version From Device.", "Programmer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                }
			                }

                           
                        }
                    }
                 }
         }

        /// <summary>
        /// Clears the command queue, counters and all four mode flags. It leaves the port, the
        /// timer and SerialByte untouched, so callers open, start or stop those themselves.
        /// </summary>
        private void Reset_Communication_Variabels()
        {
            if (Commands_List == null)
            {
                Commands_List = new List<byte>();
            }
            else
            {
                Commands_List.Clear();
            }

            Commands_List_Position = 0;
            Send_Command_Timeout_Timer = 0;
            Send_Command_Total_Retries = 0;
            Send_Version_Upgrade_Command = false;
            Send_Load_Version_Command = false;
            Send_Set_Serial_Command = false;
            Send_Get_Serial_Command = false;
        }

        private void Do_Disconnect_Operations()
        {
            try
            {
                // Wrapped in try because closing the port can throw; the timer is stopped so no
                // later tick reads from a closed port.
                if (Port_Connection.IsOpen)
                    Port_Connection.Close();
                Communication_Timer.Stop();

                Reset_Communication_Variabels();
                Set_Button_States(false);
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message, "Programmer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Set_Button_States(bool For_Communication_Start)
        {
            // The true case locks the five main controls for the whole exchange. The false case
            // re-enables all five, Start_Burn_Button included, and hides and zeroes the progress
            // bar. The serial buttons and text box are not changed in either case.
            if (For_Communication_Start != false)
            {
               Open_File_Button.Enabled = false;
               Start_Burn_Button.Enabled = false;
               Load_Version_Button.Enabled = false;
               Com_Id_Combo_Box.Enabled = false;
               Version_Id_Combo_Box.Enabled = false;
               Status_Label.Text = "";
            }
            else
            {
                Open_File_Button.Enabled = true;
                Start_Burn_Button.Enabled = true;
                Load_Version_Button.Enabled = true;
                Com_Id_Combo_Box.Enabled = true;
                Version_Id_Combo_Box.Enabled = true;
                Status_Label.Text = "";
                Progress_Bar.Visible = false;
                Progress_Bar.Value = 0;
            }
        }
        /// <summary>
        /// No Interval is set on Communication_Timer, so it uses the Windows Forms default of 100
        /// ms. No baud rate or framing is set on Port_Connection, so it uses the SerialPort
        /// defaults. The serial controls start hidden.
        /// </summary>
        public void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParkingSensorsProgrammer.Form1));
            this.Progress_Bar = new System.Windows.Forms.ProgressBar();
            this.Com_Id_Combo_Box = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.Version_Id_Combo_Box = new System.Windows.Forms.ComboBox();
            this.Status_Strip = new System.Windows.Forms.StatusStrip();
            this.Status_Label = new System.Windows.Forms.ToolStripStatusLabel();
            this.Open_File_Dlg = new System.Windows.Forms.OpenFileDialog();
            this.Port_Connection = new System.IO.Ports.SerialPort(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.Device_Ver_Resault = new System.Windows.Forms.Label();
            this.Communication_Timer = new System.Windows.Forms.Timer(this.components);
            this.Load_Version_Button = new System.Windows.Forms.Button();
            this.Start_Burn_Button = new System.Windows.Forms.Button();
            this.Open_File_Button = new System.Windows.Forms.Button();
            this.btnSetSerial = new System.Windows.Forms.Button();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.btnGetSerial = new System.Windows.Forms.Button();
            this.Status_Strip.SuspendLayout();
            this.SuspendLayout();
            // 
            // Progress_Bar
            // 
            this.Progress_Bar.Location = new System.Drawing.Point(2, 156);
            this.Progress_Bar.Name = "Progress_Bar";
            this.Progress_Bar.Size = new System.Drawing.Size(358, 12);
            this.Progress_Bar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.Progress_Bar.TabIndex = 2;
            this.Progress_Bar.Visible = false;
            // 
            // Com_Id_Combo_Box
            // 
            this.Com_Id_Combo_Box.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Com_Id_Combo_Box.FormattingEnabled = true;
            this.Com_Id_Combo_Box.Location = new System.Drawing.Point(91, 66);
            this.Com_Id_Combo_Box.Name = "Com_Id_Combo_Box";
            this.Com_Id_Combo_Box.Size = new System.Drawing.Size(208, 21);
            this.Com_Id_Combo_Box.TabIndex = 3;
            this.Com_Id_Combo_Box.SelectedIndexChanged += new System.EventHandler(this.Com_Id_Combo_Box_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 70);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Com Number";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 97);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Version ID";
            // 
            // Version_Id_Combo_Box
            // 
            this.Version_Id_Combo_Box.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Version_Id_Combo_Box.FormattingEnabled = true;
            this.Version_Id_Combo_Box.Location = new System.Drawing.Point(91, 93);
            this.Version_Id_Combo_Box.Name = "Version_Id_Combo_Box";
            this.Version_Id_Combo_Box.Size = new System.Drawing.Size(208, 21);
            this.Version_Id_Combo_Box.TabIndex = 5;
            this.Version_Id_Combo_Box.SelectedIndexChanged += new System.EventHandler(this.Version_Id_Combo_Box_SelectedIndexChanged);
            // 
            // Status_Strip
            // 
            this.Status_Strip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Status_Label});
            this.Status_Strip.Location = new System.Drawing.Point(0, 169);
            this.Status_Strip.Name = "Status_Strip";
            this.Status_Strip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.Status_Strip.Size = new System.Drawing.Size(364, 22);
            this.Status_Strip.SizingGrip = false;
            this.Status_Strip.TabIndex = 7;
            // 
            // Status_Label
            // 
            this.Status_Label.Name = "Status_Label";
            this.Status_Label.Size = new System.Drawing.Size(0, 17);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 125);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Device version";
            // 
            // Device_Ver_Resault
            // 
            this.Device_Ver_Resault.AutoSize = true;
            this.Device_Ver_Resault.Location = new System.Drawing.Point(88, 126);
            this.Device_Ver_Resault.Name = "Device_Ver_Resault";
            this.Device_Ver_Resault.Size = new System.Drawing.Size(0, 13);
            this.Device_Ver_Resault.TabIndex = 9;
            // 
            // Communication_Timer
            // 
            this.Communication_Timer.Tick += new System.EventHandler(this.Communication_Timer_Tick);
            // 
            // Load_Version_Button
            // 
            this.Load_Version_Button.Image = ((System.Drawing.Image)(resources.GetObject("Load_Version_Button.Image")));
            this.Load_Version_Button.Location = new System.Drawing.Point(235, 6);
            this.Load_Version_Button.Name = "Load_Version_Button";
            this.Load_Version_Button.Size = new System.Drawing.Size(64, 54);
            this.Load_Version_Button.TabIndex = 13;
            this.Load_Version_Button.Text = "Load Version";
            this.Load_Version_Button.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.Load_Version_Button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.Load_Version_Button.UseVisualStyleBackColor = true;
            this.Load_Version_Button.Click += new System.EventHandler(this.Load_Version_Button_Click);
            // 
            // Start_Burn_Button
            // 
            this.Start_Burn_Button.Image = ((System.Drawing.Image)(resources.GetObject("Start_Burn_Button.Image")));
            this.Start_Burn_Button.Location = new System.Drawing.Point(163, 6);
            this.Start_Burn_Button.Name = "Start_Burn_Button";
            this.Start_Burn_Button.Size = new System.Drawing.Size(64, 54);
            this.Start_Burn_Button.TabIndex = 12;
            this.Start_Burn_Button.Text = "Start Burning";
            this.Start_Burn_Button.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.Start_Burn_Button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.Start_Burn_Button.UseVisualStyleBackColor = true;
            this.Start_Burn_Button.Click += new System.EventHandler(this.Start_Burn_Button_Click);
            // 
            // Open_File_Button
            // 
            this.Open_File_Button.Image = ((System.Drawing.Image)(resources.GetObject("Open_File_Button.Image")));
            this.Open_File_Button.Location = new System.Drawing.Point(91, 6);
            this.Open_File_Button.Name = "Open_File_Button";
            this.Open_File_Button.Size = new System.Drawing.Size(64, 54);
            this.Open_File_Button.TabIndex = 11;
            this.Open_File_Button.Text = "Open  File";
            this.Open_File_Button.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.Open_File_Button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.Open_File_Button.UseVisualStyleBackColor = true;
            this.Open_File_Button.Click += new System.EventHandler(this.Open_File_Button_Click);
            // 
            // btnSetSerial
            // 
            this.btnSetSerial.Location = new System.Drawing.Point(251, 34);
            this.btnSetSerial.Name = "btnSetSerial";
            this.btnSetSerial.Size = new System.Drawing.Size(64, 26);
            this.btnSetSerial.TabIndex = 14;
            this.btnSetSerial.Text = "Set Serial";
            this.btnSetSerial.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnSetSerial.UseVisualStyleBackColor = true;
            this.btnSetSerial.Visible = false;
            this.btnSetSerial.Click += new System.EventHandler(this.btnSetSerial_Click);
            // 
            // txtSerial
            // 
            this.txtSerial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.txtSerial.Location = new System.Drawing.Point(321, 24);
            this.txtSerial.MaxLength = 2;
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(27, 20);
            this.txtSerial.TabIndex = 15;
            this.txtSerial.Visible = false;
            // 
            // btnGetSerial
            // 
            this.btnGetSerial.Location = new System.Drawing.Point(251, 6);
            this.btnGetSerial.Name = "btnGetSerial";
            this.btnGetSerial.Size = new System.Drawing.Size(64, 26);
            this.btnGetSerial.TabIndex = 16;
            this.btnGetSerial.Text = "Get Serial";
            this.btnGetSerial.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnGetSerial.UseVisualStyleBackColor = true;
            this.btnGetSerial.Visible = false;
            this.btnGetSerial.Click += new System.EventHandler(this.btnGetSerial_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(364, 191);
            this.Controls.Add(this.btnGetSerial);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.btnSetSerial);
            this.Controls.Add(this.Progress_Bar);
            this.Controls.Add(this.Load_Version_Button);
            this.Controls.Add(this.Start_Burn_Button);
            this.Controls.Add(this.Open_File_Button);
            this.Controls.Add(this.Device_Ver_Resault);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.Status_Strip);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.Version_Id_Combo_Box);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Com_Id_Combo_Box);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "External Device Burner";
            this.Load += new System.EventHandler(this.OnLoad);
            this.Status_Strip.ResumeLayout(false);
            this.Status_Strip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        /// <summary>
        /// The port and the timer were created with this.components, so disposing that container
        /// also disposes them; the finally block makes base disposal run even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				Dispose_Components();
				}
                finally
                {
                    base.Dispose(true);
                }
			}
			else
			{
			base.Dispose(false);
			}
		}
		private void Dispose_Components()
		{
			
			if (this.components != null)
			{
				this.components.Dispose();
			}

		}

        private void btnSetSerial_Click(object sender, EventArgs e)
        {
            bool Serial_Set_Ok = true;
            try
            {
                String x = "";

                x = txtSerial.Text;

                // With no text, nothing is sent and the port is not opened.
                if (x == "")
                {
                    MessageBox.Show("Enter Serial Number", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    try
                    {
                        // The text is parsed as hexadecimal, and the box allows at most two
                        // characters, so "1F" gives 31. Text that is not valid hex leaves
                        // SerialByte unchanged and sends nothing.
                        SerialByte = Convert.ToByte(x, 16); 
                    }
                    catch (Exception)
                    {
                        Serial_Set_Ok = false;
                        MessageBox.Show("Invalid Serial Number", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    if (Serial_Set_Ok == true)
                    {
                        if (!Port_Connection.IsOpen)
                            Port_Connection.Open();

                        Communication_Timer.Start();  // start handling recieving bytes from comm port

                        Reset_Communication_Variabels(); // reset communication variabales
                        // SerialByte was set above, so the queued 0x15 command goes out with that
                        // value on the first tick.
                        Commands_List.Add(0x15);
                        Send_Set_Serial_Command = true;

                        Device_Ver_Resault.Text = "";
                        Set_Button_States(true);
                    }

                }
            }
            catch (Exception xx)
            {
                Do_Disconnect_Operations();

                MessageBox.Show(xx.Message, "Programmer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        private void btnGetSerial_Click(object sender, EventArgs e)
        {
           try
            {
                if (!Port_Connection.IsOpen)
                    Port_Connection.Open();

                Communication_Timer.Start();  // start handling recieving bytes from comm port

                Reset_Communication_Variabels(); // reset communication variabales
                // Follows the same sequence as Load_Version_Button_Click, but queues 0x18 and sets
                // the get-serial flag, so the reply fills txtSerial.
                Commands_List.Add(0x18);
                Send_Get_Serial_Command = true;

                Device_Ver_Resault.Text = "";
                Set_Button_States(true);
            }
            catch (Exception xx)
            {
                Do_Disconnect_Operations();

                MessageBox.Show(xx.Message, "Programmer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
	}
}
