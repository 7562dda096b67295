using System;
using System.Collections.Generic;
using System.IO;

namespace IniFile
{
    /// <summary>
    /// A version upgrade file is plain INI text with one section a version. Its keys are block
    /// addresses in four hex digits (FFFD is the start block) and its values the block's bytes,
    /// two hex digits each.
    /// </summary>
    public class VERSION_UPGRADE_INI
    {
        public List<string> Get_Sections_Names(string File_Name)
        {
            List<string> Section_Names = new List<string>();

            foreach (KeyValuePair<string, Dictionary<string, string>> Section in Read_Sections(File_Name))
                Section_Names.Add(Section.Key);

            return Section_Names;
        }

        /// <summary>
        /// A key that the section does not hold gives an empty block.
        /// </summary>
        public byte[] Get_Block_Data(int Address, string Section_Name, string File_Name)
        {
            string Value;
            byte[] Block;
            int i;

            if (!Read_Section(File_Name, Section_Name).TryGetValue(Address.ToString("X4"), out Value))
                return new byte[0];

            Block = new byte[Value.Length / 2];
            for (i = 0; i < Block.Length; i++)
                Block[i] = Convert.ToByte(Value.Substring(i * 2, 2), 16);

            return Block;
        }

        /// <summary>
        /// The keys and values of the first section of that name; none where there is no such
        /// section.
        /// </summary>
        internal static Dictionary<string, string> Read_Section(string File_Name, string Section_Name)
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> Section in Read_Sections(File_Name))
            {
                if (Section.Key == Section_Name)
                    return Section.Value;
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// The sections in file order. Blank lines and comment lines (;) are skipped, names, keys
        /// and values are trimmed, and keys match without case.
        /// </summary>
        private static List<KeyValuePair<string, Dictionary<string, string>>> Read_Sections(string File_Name)
        {
            List<KeyValuePair<string, Dictionary<string, string>>> Sections = new List<KeyValuePair<string, Dictionary<string, string>>>();

            foreach (string File_Line in File.ReadAllLines(File_Name))
            {
                string Line = File_Line.Trim();
                int Equal_Position = Line.IndexOf('=');

                if (Line.StartsWith("[") && Line.EndsWith("]"))
                {
                    Sections.Add(new KeyValuePair<string, Dictionary<string, string>>(Line.Substring(1, Line.Length - 2).Trim(), new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)));
                }
                else if (!Line.StartsWith(";") && Equal_Position > 0 && Sections.Count > 0)
                {
                    Sections[Sections.Count - 1].Value[Line.Substring(0, Equal_Position).Trim()] = Line.Substring(Equal_Position + 1).Trim();
                }
            }
            return Sections;
        }
    }

    /// <summary>
    /// Progress through the blocks of one section of a version upgrade file, the start block
    /// (FFFD) aside.
    /// </summary>
    public class VERSION_UPGRADE_PROGRESS
    {
        private List<int> Block_Addresses = new List<int>();

        public VERSION_UPGRADE_PROGRESS(string File_Name, string Section_Name)
        {
            foreach (string Key in VERSION_UPGRADE_INI.Read_Section(File_Name, Section_Name).Keys)
            {
                if (Convert.ToInt32(Key, 16) != 0xFFFD)
                    Block_Addresses.Add(Convert.ToInt32(Key, 16));
            }
        }

        /// <summary>
        /// The blocks at or below Address, times 100, over all blocks: 0 to 100, and 0 for a
        /// section with no blocks.
        /// </summary>
        public int Calculate_Progress_Percentage(int Address)
        {
            return Block_Addresses.FindAll(Block_Address => Block_Address <= Address).Count * 100 / Math.Max(Block_Addresses.Count, 1);
        }
    }
}
