/*
 * Loads a compiled program from a binary stream into the shared CRunner state, then starts it.
 * OpenCompiled3 reads the file in a fixed order: a header, then labels, subs, tokenized lines and
 * the jump table, then objects text, assembly names and an optional icon. It skips the
 * form-designer section and remembers where that section starts. BuildDesigner later seeks back to
 * that spot and, for each control code, calls the matching CRunner control's ShortAdd. Each static
 * *GetProperties method then reads that control's fields from the same static reader. Because
 * every reader shares one stream position, the field order in each method must match the writer
 * exactly.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Drawing;

namespace Dbasic
{
    /// <summary>
    /// Reads back a compiled program and its designer data; the instance holds the runner to fill,
    /// while the reader is static so the static property readers can use it.
    /// </summary>
    public class CBuildDesigner
    {
        /// <summary>
        /// Runner whose tables, lines, screen size, assemblies and icon are overwritten by
        /// OpenCompiled3 and whose control objects BuildDesigner adds to.
        /// </summary>
        CRunner CRunner;
        /// <summary>
        /// Stream offset of the first designer record, just past the designer length field; set by
        /// OpenCompiled3 and used by BuildDesigner to seek back.
        /// </summary>
        long designPosition = 0;
        /// <summary>
        /// Shared by every method here, including the static *GetProperties readers, which read
        /// from wherever its position is at the call.
        /// </summary>
        static BinaryReader br;
        public CBuildDesigner(CRunner CRunner)
        {
            this.CRunner = CRunner;
        }
        /// <summary>
        /// Rebuilds all runner tables from scratch, so a second load replaces the previous program;
        /// on success it ends by calling CRunner.StartProgram.
        /// </summary>
        public void OpenCompiled3(Stream fs)
        {
            CRunner.htSubs = new Hashtable();
            CRunner.lines = new ArrayList();
            CRunner.htLabels = new Hashtable();
            // Index 0 is filled with null, so the first loaded line lands at index 1.
            CRunner.lines.Add(null);
            CRunner.alGotoWords = new ArrayList();
            // The same placeholder offsets the jump table, so the first decoded entry is at index
            // 1.
            CRunner.alGotoWords.Add(null);
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // Strings in the stream are length-prefixed UTF-8, as BinaryReader.ReadString
                // expects.
                br = new BinaryReader(fs, System.Text.Encoding.UTF8);
                // The version string is parsed with the runner's culture; if it is not a number,
                // Parse throws and the catch below reports the load as failed.
                double version = double.Parse(br.ReadString(), CRunner.cul);
                CRunner.screenX = br.ReadInt32();
                CRunner.screenY = br.ReadInt32();
                int i;
                // Place is assigned field by field without new, so it is a value type; each
                // Hashtable.Add boxes a copy, and reusing the local across iterations does not
                // alias entries.
                Place place;
                string name;
                int count = br.ReadInt32();
                for (i = 0; i < count; i++)
                {
                    name = br.ReadString();
                    place.LineI = br.ReadInt32();
                    place.WordI = br.ReadInt32();
                    // Hashtable.Add throws on a repeated label name, and the load is then reported
                    // as an error.
                    CRunner.htLabels.Add(name, place);
                }
                count = br.ReadInt32();
                for (i = 0; i < count; i++)
                {
                    name = br.ReadString();
                    place.LineI = br.ReadInt32();
                    place.WordI = br.ReadInt32();
                    // Subs use the same record layout as labels: a name, then line index, then
                    // word index.
                    CRunner.htSubs.Add(name, place);
                }
                int LineNumber;
                Line line;
                Word word = new Word();
                count = br.ReadInt32();
                // Each line record is its number, then a word count, then that many word records.
                for (i = 0; i < count; i++)
                {
                    LineNumber = br.ReadInt32();
                    line = new Line();
                    line.number = LineNumber;
                    // Only the tokens are stored in the file, so the source text of each line is
                    // left empty.
                    line.text = "";
                    int wordCount = br.ReadInt32();
                    line.words = new ArrayList(wordCount);
                    for (int x = 0; x < wordCount; x++)
                    {
                        // The word type is stored as a single byte and cast straight to the enum,
                        // with no range check.
                        word.wordType = (Word.WordType)br.ReadByte();
                        word.KeyWord = br.ReadInt32();
                        word.Level = br.ReadInt32();
                        // Keyword words carry no string in the stream; reading one here would
                        // shift every later field.
                        if (word.wordType != Word.WordType.KeyWord)
                        {
                            word.Value = br.ReadString();
                        }
                        else
                        {
                            word.Value = "";
                        }
                        line.words.Add(word);
                    }
                    CRunner.lines.Add(line);
                }
                // The Int64 length seems to count its own eight bytes. Subtracting 8 after reading
                // it skips just the designer records. For example, with a length of 108, the
                // reader moves 100 bytes past the length field.
                long designLength = br.ReadInt64();
                // The position is saved before the skip so BuildDesigner can return to the first
                // designer record.
                designPosition = br.BaseStream.Position;
                br.BaseStream.Seek(designLength - 8, SeekOrigin.Current);

                // The jump table comes right after the designer section, so it must be read after
                // the seek and before the objects text.
                DecompileAlGotoWords();
                CRunner.objectsText = br.ReadString();

                int NumberOfFiles;
                NumberOfFiles = br.ReadInt32();
                // Each entry is one length-prefixed string added to the runner's assembly list; a
                // count of 0 adds none.
                for (int f = 0; f < NumberOfFiles; f++)
                {
                    CRunner.alAssembly.Add(br.ReadString());
                }
                // A byte of 1 means an icon follows; any other value means the icon section is
                // absent.
                int hasIcon = br.ReadByte();
                if (hasIcon == 1)
                {
                    // The icon is written as an Int64 byte length followed by the raw icon bytes.
                    long streamLength = br.ReadInt64();
                    byte[] streamBuffer = new byte[streamLength];
                    // The bytes are read through the underlying stream rather than the
                    // BinaryReader, then wrapped in a MemoryStream so Icon can parse them.
                    fs.Read(streamBuffer, 0, (int)streamLength);
                    MemoryStream mem = new MemoryStream(streamBuffer);
                    CRunner.icon = new Icon(mem);
                    mem.Close();
                }
                // The stream is left open here, because BuildDesigner still needs the static
                // reader to read the designer section.
                CRunner.StartProgram();

            }
            catch (Exception x)
            {
                // Any failure resets the cursor and shows the exception text. Tables already
                // filled stay as they were when the error hit.
                Cursor.Current = Cursors.Default;
                MessageBox.Show("Error loading file: \n\r" + x.ToString(), "Basic4ppc",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Decodes the jump table into CRunner.alGotoWords as a flat list of records, reading until
        /// the tag 888 appears.
        /// </summary>
        void DecompileAlGotoWords()
        {
            int go = br.ReadInt32();
            int Number;
            ArrayList alGoto = CRunner.alGotoWords;
            Place pl;
            // Each pass reads one Int32 tag and then that tag's payload. A tag other than 1 or 3
            // carries no payload here and is skipped.
            while (go != 888)
            {
                switch (go)
                {
                    case 1:
                        Number = br.ReadInt32();
                        // The count is stored in the list before its entries, so a reader knows
                        // how many entries follow.
                        alGoto.Add(Number);
                        // The count covers list entries, not pairs. Each pass reads a string and a
                        // Place and adds two entries. With Number = 4 there are two passes. An odd
                        // count such as 3 still runs twice (x = 0, 2), so four entries follow.
                        for (int x = 0; x < Number; x += 2)
                        {
                            alGoto.Add(br.ReadString());
                            // C# evaluates arguments left to right, so the first Int32 read is the
                            // first constructor argument.
                            pl = new Place(br.ReadInt32(), br.ReadInt32());
                            alGoto.Add(pl);
                        }
                        break;
                    case 3:
                        // A tag of 3 adds a single Place with no name and no count.
                        pl = new Place(br.ReadInt32(), br.ReadInt32());
                        alGoto.Add(pl);
                        break;
                }
                go = br.ReadInt32();
            }
        }
        /// <summary>
        /// Builds the designer controls from the section OpenCompiled3 skipped. It relies on
        /// designPosition and an open br, so it must run after OpenCompiled3 and only once, since
        /// it closes the reader.
        /// </summary>
        public void BuildDesigner()
        {
            br.BaseStream.Seek(designPosition, SeekOrigin.Begin);
            int code = br.ReadInt32();
            // Each record starts with an Int32 control code, and the loop stops when it reads 999.
            while (code != 999)
            {
                // Each ShortAdd must use up its control's entire record, so that the next Int32
                // read is the next control code.
                switch (code)
                {
                    case 1: //form
                        CRunner.Cform.ShortAdd("");
                        break;
                    case 2: //panel
                        CRunner.CPanel.ShortAdd("");
                        break;
                    case 3: //menu
                        CRunner.CMenu.ShortAdd("");
                        break;
                    case 4: //button
                        CRunner.Cbutton.ShortAdd("");
                        break;
                    case 5: //textBox
                        CRunner.CtextBox.ShortAdd("");
                        break;
                    case 6: //combo
                        CRunner.CCombo.ShortAdd("");
                        break;
                    case 7:  //list
                        CRunner.CListBox.ShortAdd("");
                        break;
                    case 8: //radioBtn
                        CRunner.CRadioBtn.ShortAdd("");
                        break;
                    case 9: //checkBox
                        CRunner.CCheckBox.ShortAdd("");
                        break;
                    case 10: //Image
                        CRunner.CImage.ShortAdd("");
                        break;
                    case 11: //Label
                        CRunner.CLabel.ShortAdd("");
                        break;
                    case 12: //Timer
                        CRunner.CTimer.ShortAdd("");
                        break;
                    case 13:
                        CRunner.COpenDialog.ShortAdd("");
                        break;
                    case 14:
                        CRunner.CSaveDialog.ShortAdd("");
                        break;
                    case 15:
                        CRunner.CDateTime.ShortAdd("");
                        break;
                    case 16:
                        CRunner.CNumUpDown.ShortAdd("");
                        break;
                    case 17:
                        CRunner.CImageList.ShortAdd("");
                        break;
                    case 18:
                        CRunner.CArrayList.ShortAdd("");
                        break;
                    case 19:
                        CRunner.CImageButton.ShortAdd("");
                        break;
                    case 20:
                        CRunner.CTable.ShortAdd("");
                        break;
                    default:
                        // An unknown code throws outside any try block here, so the exception
                        // leaves BuildDesigner and the reader stays open.
                        throw new Exception("Error reading file.");
                }
                code = br.ReadInt32();
            }
            // Closing the BinaryReader also closes the underlying stream, so none of the static
            // readers below can be used after this.
            br.Close();
        }
        /// <summary>
        /// Reads only the form name, control name and the four Int32 bounds (left, top, width,
        /// height).
        /// </summary>
        public static void ArrayListGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
        }
        /// <summary>
        /// Full layout for a visible text control: form name, name, bounds, text, two ARGB colors,
        /// enabled and visible bytes, then a four-byte float font size.
        /// </summary>
        public static void ButtonGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            // Colors are stored as one 32-bit ARGB integer each and rebuilt with Color.FromArgb.
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Same layout as a button, with a checked flag between visible and font size.
        /// </summary>
        public static void CheckBoxGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out bool myChecked, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            myChecked = br.ReadBoolean();
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Same layout as a button, but a count-prefixed string array comes before the font size.
        /// </summary>
        public static void ComboGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out string[] items, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            int LengthItems = br.ReadInt32();
            // A count of 0 gives an empty array, and the font size is read right after.
            items = new string[LengthItems];
            for (int i = 0; i < LengthItems; i++)
            {
                items[i] = br.ReadString();
            }
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Same field order as a button record.
        /// </summary>
        public static void DateTimeGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Forms have no bounds: they store a name, title text, a picture file string and a
        /// background color.
        /// </summary>
        public static void FormGetProperties(string s, out string Name, out string Text, out string PicFile, out Color BackColor)
        {
            Name = br.ReadString();
            Text = br.ReadString();
            PicFile = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
        }
        /// <summary>
        /// Images have no text, foreground color or font size; the mode and picture file strings
        /// come before the background color.
        /// </summary>
        public static void ImageGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string imageMode, out string picFile, out Color BackColor,
            out bool myEnabled, out bool myVisible)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            imageMode = br.ReadString();
            picFile = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
        }
        /// <summary>
        /// Button layout with an image mode, a picture file and a transparency flag inserted
        /// between the colors and the enabled flag.
        /// </summary>
        public static void ImageButtonGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out string ImageMode, out string picFile, out bool transparent, out bool myEnabled,
            out bool myVisible, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            ImageMode = br.ReadString();
            picFile = br.ReadString();
            transparent = br.ReadBoolean();
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Same six fields as the ArrayList record: form name, name and four Int32 bounds.
        /// </summary>
        public static void ImageListGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
        }
        /// <summary>
        /// Same field order as a button record.
        /// </summary>
        public static void LabelGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Same layout as a combo record, including the count-prefixed item list before the font
        /// size.
        /// </summary>
        public static void ListBoxGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out string[] items, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            int LengthItems = br.ReadInt32();
            items = new string[LengthItems];
            for (int i = 0; i < LengthItems; i++)
            {
                items[i] = br.ReadString();
            }
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Menu records name a parent instead of a form and store no position or size.
        /// </summary>
        public static void MenuGetProperties(string s, out string parent, out string Name,
            out string Text, out bool myEnabled, out bool myChecked)
        {
            parent = br.ReadString();
            Name = br.ReadString();
            Text = br.ReadString();
            myEnabled = br.ReadBoolean();
            myChecked = br.ReadBoolean();
        }
        /// <summary>
        /// No height is stored. After the width come the current value and the maximum as Int32
        /// values, then the color and the two flags.
        /// </summary>
        public static void NumUpDownGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Value, out int Maximum, out Color BackColor,
            out bool myEnabled, out bool myVisible)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Value = br.ReadInt32();
            Maximum = br.ReadInt32();
            BackColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
        }
        /// <summary>
        /// Dialog records hold only a position and a filter string after the names.
        /// </summary>
        public static void OpenDialogGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out string Filter)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Filter = br.ReadString();
        }
        /// <summary>
        /// Panels have bounds, a background color and the two flags, but no text, foreground color
        /// or font size.
        /// </summary>
        public static void PanelGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out Color BackColor, out bool myEnabled, out bool myVisible)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            BackColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
        }
        /// <summary>
        /// Same layout as a check box record, with a checked flag before the font size.
        /// </summary>
        public static void RadioBtnGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out bool myChecked, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            myChecked = br.ReadBoolean();
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Same layout as the open-dialog record.
        /// </summary>
        public static void SaveDialogGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out string Filter)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Filter = br.ReadString();
        }
        /// <summary>
        /// Button layout with a multiline flag between visible and font size.
        /// </summary>
        public static void TextBoxGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out bool MultiLine, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            MultiLine = br.ReadBoolean();
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Same field order as a button record.
        /// </summary>
        public static void TableGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out int Width, out int Height, out string Text, out Color BackColor, out Color ForeColor,
            out bool myEnabled, out bool myVisible, out float FontSize)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Width = br.ReadInt32();
            Height = br.ReadInt32();
            Text = br.ReadString();
            BackColor = Color.FromArgb(br.ReadInt32());
            ForeColor = Color.FromArgb(br.ReadInt32());
            myEnabled = br.ReadBoolean();
            myVisible = br.ReadBoolean();
            FontSize = br.ReadSingle();
        }
        /// <summary>
        /// Timer records hold a position, then the interval, which is stored and returned as a
        /// string rather than a number.
        /// </summary>
        public static void TimerGetProperties(string s, out string FrmName, out string Name, out int Left, out int Top,
            out string Interval)
        {
            FrmName = br.ReadString();
            Name = br.ReadString();
            Left = br.ReadInt32();
            Top = br.ReadInt32();
            Interval = br.ReadString();
        }
    }
}
