/*
 * Checks section listing, block reading and progress against one file, written once by the static
 * constructor with comment lines, a blank line, padded keys, values and section names, and
 * lower-case keys and hex.
 */
using System.IO;
using IniFile;
using Xunit;

public class IniFile_Tests
{
    private static readonly string File_Name = Path.GetTempFileName();

    static IniFile_Tests()
    {
        // The first line holds brackets but starts with ;, so it opens no section; in 1.07 the
        // 0000 line is commented out.
        File.WriteAllText(File_Name,
            "; comment [Not A Version]\n\n[KBD 1.06]\nFFFD=000000200106\n" +
            " 0000 = 00112233445566778899AABBCCDDEEFF \n0010=ffeeddccbbaa99887766554433221100\n" +
            "[ KBD 1.07 ]\n; 0000=00\nfffd=000000100107\n0020=01\n0030=02\n");
    }

    [Fact]
    public void Sections_Come_In_File_Order_Without_Comments()
    {
        Assert.Equal(new[] { "KBD 1.06", "KBD 1.07" }, new VERSION_UPGRADE_INI().Get_Sections_Names(File_Name));
    }

    [Fact]
    public void Blocks_Are_Read_By_Address_Without_Case()
    {
        VERSION_UPGRADE_INI INI_File = new VERSION_UPGRADE_INI();

        Assert.Equal(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF }, INI_File.Get_Block_Data(0x0000, "KBD 1.06", File_Name));
        // The 0010 block is lower-case hex, and its first pair ff still gives 0xFF.
        Assert.Equal(0xFF, INI_File.Get_Block_Data(0x0010, "KBD 1.06", File_Name)[0]);
        // The key fffd is found by the address FFFD because keys match without case.
        Assert.Equal(new byte[] { 0x00, 0x00, 0x00, 0x10, 0x01, 0x07 }, INI_File.Get_Block_Data(0xFFFD, "KBD 1.07", File_Name));
        Assert.Empty(INI_File.Get_Block_Data(0x0000, "KBD 1.07", File_Name));
    }

    [Fact]
    public void Progress_Counts_The_Sections_Blocks_At_Or_Below_The_Address()
    {
        VERSION_UPGRADE_PROGRESS Progress = new VERSION_UPGRADE_PROGRESS(File_Name, "KBD 1.07");

        Assert.Equal(0, Progress.Calculate_Progress_Percentage(0x0000));
        // 1.07 has blocks 0020 and 0030 besides FFFD: at 0020, one of two is at or below, so 1 *
        // 100 / 2 = 50.
        Assert.Equal(50, Progress.Calculate_Progress_Percentage(0x0020));
        Assert.Equal(100, Progress.Calculate_Progress_Percentage(0x0030));
        Assert.Equal(100, Progress.Calculate_Progress_Percentage(0x1000));
    }
}
