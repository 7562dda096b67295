using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ParkingSensorsProgrammer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The test's side of a stand-in serial line: a socat null-modem pair whose program end is a name
/// that SerialPort lists, and whose far end is opened here, where the test plays the unit. The
/// shim in stubs/ must be preloaded (the README's test command does it).
/// </summary>
sealed class Serial_Line : IDisposable
{
    public readonly string Program_End;
    public readonly SerialPort Unit_End;
    private readonly Process Socat;

    public Serial_Line(string Program_End = "/dev/ttyUSB9")
    {
        string Unit_Path = Path.Combine(Path.GetTempPath(), "kbd-unit-" + Guid.NewGuid().ToString("N"));

        this.Program_End = Program_End;
        Socat = Process.Start("socat", "pty,raw,echo=0,link=" + Program_End + " pty,raw,echo=0,link=" + Unit_Path);
        Ui.Pump_Until(() => File.Exists(Program_End) && File.Exists(Unit_Path));
        Unit_End = new SerialPort(Unit_Path);
        Unit_End.Open();
    }

    /// <summary>
    /// The next Count bytes at the unit's end, pumping the program's messages while they come.
    /// </summary>
    public byte[] Read(int Count)
    {
        byte[] Data = new byte[Count];

        Ui.Pump_Until(() => Unit_End.BytesToRead >= Count);
        Unit_End.Read(Data, 0, Count);
        return Data;
    }

    public void Write(params byte[] Data)
    {
        Unit_End.Write(Data, 0, Data.Length);
    }

    public void Dispose()
    {
        Unit_End.Close();
        Socat.Kill();
        Socat.WaitForExit();
    }
}

/// <summary>
/// Drives Form1 as a user would: shows it, pumps its messages, and answers its dialogs.
/// </summary>
static class Ui
{
    /// <summary>
    /// Each message box shown, as "caption: text", in order.
    /// </summary>
    public static readonly List<string> Messages = new List<string>();
    private static string File_To_Open;

    public static Form1 Show_Form1(string Port_Name, string File_Name = null)
    {
        System.Windows.Forms.Timer Dialog_Timer = new System.Windows.Forms.Timer { Interval = 50 };
        Form1 Form = new Form1();

        Messages.Clear();
        File_To_Open = File_Name;
        Dialog_Timer.Tick += (sender, e) => Answer_Dialogs();
        Form.Disposed += (sender, e) => Dialog_Timer.Dispose();
        Dialog_Timer.Start();
        Form.Show();
        Field<ComboBox>(Form, "Com_Id_Combo_Box").SelectedItem = Port_Name;
        return Form;
    }

    public static void Pump_Until(Func<bool> Done)
    {
        DateTime Deadline = DateTime.Now.AddSeconds(15);

        while (!Done())
        {
            Assert.True(DateTime.Now < Deadline, "timed out");
            Application.DoEvents();
            Thread.Sleep(5);
        }
    }

    public static T Field<T>(object Owner, string Name)
    {
        return (T)Owner.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Owner);
    }

    /// <summary>
    /// Calls a click handler, for the buttons the designer hides.
    /// </summary>
    public static void Click(Form1 Form, string Handler)
    {
        typeof(Form1).GetMethod(Handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Form, EventArgs.Empty });
    }

    /// <summary>
    /// A message box is noted and closed; the file dialog gets File_To_Open typed and Open clicked.
    /// </summary>
    private static void Answer_Dialogs()
    {
        foreach (Form Open_Form in new List<Form>(Application.OpenForms.Cast<Form>()))
        {
            FieldInfo Text_Field = Open_Form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

            if (Text_Field != null)
            {
                Messages.Add(Open_Form.Text + ": " + Text_Field.GetValue(Open_Form));
                Open_Form.Close();
            }
            else if (!(Open_Form is Form1))
            {
                Control Name_Box = Find(Open_Form, Item => Item is ComboBox && Item.Text == "*.ini");
                Control Open_Button = Find(Open_Form, Item => Item is Button && Item.Text.Replace("&", "") == "Open");

                if (Name_Box != null && Open_Button != null)
                {
                    Name_Box.Text = File_To_Open;
                    ((Button)Open_Button).PerformClick();
                }
            }
        }
    }

    private static Control Find(Control Parent, Func<Control, bool> Match)
    {
        foreach (Control Child in Parent.Controls)
        {
            Control Found = Match(Child) ? Child : Find(Child, Match);
            if (Found != null)
                return Found;
        }
        return null;
    }
}
