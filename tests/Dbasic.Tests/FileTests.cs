/*
 * Runs tokenised BASIC listings through a Program harness against files in the program folder
 * p.dir, then checks the globals, the files on disk and the open-stream table p.cr.htStreams. Each
 * test writes its input files, starts the listing, and where an error is expected answers the box
 * with Yes through Program.Answer and checks the text it returns. In each listing a # line shows
 * the statement that the > lines after it encode. The failing statement comes last, so an unset
 * global after proves that the error ended app_start.
 */
using System;
using System.IO;
using System.Text;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
    // The file keywords on files in the program's folder (p.dir = CRunner.b4pDir).
    // Constants as the IDE writes them: cRead 0, cWrite 1, cRandom 2, cAppend/cASCII by name, EOF "@eof@".
    public class FileTests
    {
        /// <summary>
        /// Designer record for form1, added to listings that show form1 or place array lists on it.
        /// </summary>
        const string Form = "design form s:form1 s:Files s:\"\" c:#FFFFFF\n";

        [Fact]
        public void TextFilesAreReadLineByLineWrittenAppendedAndClosedAtTheEnd()
        {
            // The Do While keeps reading until FileRead returns the EOF text @eof@. The empty
            // third line comes back as "" and does not end the loop, which is why all holds "||".
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
# FileOpen(c1, ""in.txt"", cRead)
> K:fileopen G:( V:c1 G:, T[imm]:in.txt G:, N:0 G:)
# r = FileRead(c1)
> V[asg,glob]:r G:= K:fileread G:( V:c1 G:)
# Do While r <> EOF
> K[lvl=@l1]:while V[imm,glob]:r G[cond]:<> T[imm]:@eof@
#   all = all & r & ""|""
> V[asg,glob]:all G:= V[glob]:all O:& V[glob]:r O:& T:""|""
#   r = FileRead(c1)
> V[asg,glob]:r G:= K:fileread G:( V:c1 G:)
# Loop
>@e1 G:loop
goto l1 place @e1 0
# FileClose(c1) : FileClose(c1)   (the second is ignored)
> K:fileclose G:( V:c1 G:)
> K:fileclose G:( V:c1 G:)
# FileOpen(c2, ""in.txt"", cRead, , cASCII) : asc = FileReadToEnd(c2) : FileClose(c2)
> K:fileopen G:( V:c2 G:, T[imm]:in.txt G:, N:0 G:, G:, G:cascii G:)
> V[asg,glob]:asc G:= K:filereadtoend G:( V:c2 G:)
> K:fileclose G:( V:c2 G:)
# FileOpen(c1, ""in.txt"", cRead) : utf = FileReadToEnd(c1) : FileClose(c1)
> K:fileopen G:( V:c1 G:, T[imm]:in.txt G:, N:0 G:)
> V[asg,glob]:utf G:= K:filereadtoend G:( V:c1 G:)
> K:fileclose G:( V:c1 G:)
# FileOpen(c3, ""out.txt"", cWrite) : FileWrite(c3, ""first"") : FileWrite(c3, all) : FileClose(c3)
> K:fileopen G:( V:c3 G:, T[imm]:out.txt G:, N:1 G:)
> K:filewrite G:( V:c3 G:, T[imm]:first G:)
> K:filewrite G:( V:c3 G:, V[imm,glob]:all G:)
> K:fileclose G:( V:c3 G:)
# FileOpen(c3, ""out.txt"", cWrite, cAppend) : FileWrite(c3, ""appended"") : FileClose(c3)
> K:fileopen G:( V:c3 G:, T[imm]:out.txt G:, N:1 G:, G:cappend G:)
> K:filewrite G:( V:c3 G:, T[imm]:appended G:)
> K:fileclose G:( V:c3 G:)
# FileOpen(c4, ""asc.txt"", cWrite, , cASCII) : FileWrite(c4, ""é-"" & r) : FileClose(c4)
> K:fileopen G:( V:c4 G:, T[imm]:asc.txt G:, N:1 G:, G:, G:cascii G:)
> K:filewrite G:( V:c4 G:, T:é- O:& V[glob]:r G:)
> K:fileclose G:( V:c4 G:)
# FileOpen(c5, ""left.txt"", cWrite) : FileWrite(c5, ""kept"")   (never closed)
> K:fileopen G:( V:c5 G:, T[imm]:left.txt G:, N:1 G:)
> K:filewrite G:( V:c5 G:, T[imm]:kept G:)
# FileOpen(""c6"", ""in.txt"", cRead)   not a connection name: an error
> K:fileopen G:( T:c6 G:, T[imm]:in.txt G:, N:0 G:)
> V[asg,glob]:after G:= T[imm]:reached
> G:""end sub""
" + Form;
            using (Program p = new Program())
            {
                // UTF-8 with no byte-order mark, so é is the file's only multi-byte character, and
                // there is no line break after last.
                File.WriteAllText(Path.Combine(p.dir, "in.txt"), "café\nline two\n\nlast", new UTF8Encoding(false));
                string box = Program.Answer("Yes", () => p.Start(listing));

                // Trace: café, line two, "" and last each get a "|" after them, and the fifth read
                // gives @eof@, which stops the loop.
                Assert.Equal("café|line two||last|", p.Global("all"));
                Assert.Equal("@eof@", p.Global("r"));
                // Opening with cASCII turns each of é's two UTF-8 bytes into ?, giving caf??,
                // while the default open below decodes UTF-8. FileReadToEnd keeps the inner line
                // breaks.
                Assert.Equal("caf??\nline two\n\nlast", p.Global("asc"));
                Assert.Equal("café\nline two\n\nlast", p.Global("utf"));
                // cWrite started out.txt with two lines, and cAppend added a third instead of
                // truncating. Each FileWrite ends its text with a line break.
                Assert.Equal(new[] { "first", "café|line two||last|", "appended" },
                    File.ReadAllLines(Path.Combine(p.dir, "out.txt"), Encoding.UTF8));
                // r still holds @eof@ from the loop. é cannot be written as ASCII, so it becomes a
                // single ?.
                Assert.Equal(Encoding.ASCII.GetBytes("?-@eof@" + Environment.NewLine),
                    File.ReadAllBytes(Path.Combine(p.dir, "asc.txt")));
                // The string "c6" is rejected as a connection name, and the error ends app_start
                // before after is assigned.
                Assert.StartsWith("Basic4ppc|An error occurred on sub app_start.", box);
                Assert.Contains("Invalid Connection Name.", box);
                Assert.Null(p.Global("after"));
                // Only c5 is still open. The repeated FileClose(c1) raised no error, because
                // app_start went on to fill asc and utf.
                Assert.Single(p.cr.htStreams);
                // While c5 is open, nothing of kept has reached the disk yet.
                Assert.Equal("", ReadShared(Path.Combine(p.dir, "left.txt")));

                // the user closes the main form: the program ends and closes the stream left open
                p.Do(() => p.Control<CEnhancedForm>("form1").Close());

                // Ending the program through the main form closes c5, and that writes its buffered
                // line.
                Assert.Empty(p.cr.htStreams);
                Assert.Equal("kept" + Environment.NewLine, File.ReadAllText(Path.Combine(p.dir, "left.txt")));
            }
        }

        [Fact]
        public void RandomAccessReadsAndWritesNumbersStringsAndBytesAtPositions()
        {
            // Mode 2 is cRandom. FileGet with two arguments reads an 8-byte double at a byte
            // offset. With three arguments it reads that many bytes as a string.
            string listing = @"
> G:sub V:app_start
# FileOpen(c1, ""data.bin"", cRandom)
> K:fileopen G:( V:c1 G:, T[imm]:data.bin G:, N:2 G:)
# old = FileGet(c1, 0) : olds = FileGet(c1, 8, 3)
> V[asg,glob]:old G:= K:fileget G:( V:c1 G:, N[imm]:0 G:)
> V[asg,glob]:olds G:= K:fileget G:( V:c1 G:, N[imm]:8 G:, N[imm]:3 G:)
# FilePut(c1, 0, old * 2)   (the IDE adds the value's kind: false = number)
> K:fileput G:( V:c1 G:, N[imm]:0 G:, G:false G:, V[glob]:old O:* N:2 G:)
# FilePut(c1, 4 * 2, ""abc"")   (true = string)
> K:fileput G:( V:c1 G:, N:4 O:* N:2 G:, G:true G:, T[imm]:abc G:)
# FilePutByte(c1, 11, 200)
> K:fileputbyte G:( V:c1 G:, N[imm]:11 G:, N[imm]:200 G:)
# n = FileGet(c1, 0) : s = FileGet(c1, 8, 3) : b = FileGetByte(c1, 11) : e = FileGetByte(c1, 12)
> V[asg,glob]:n G:= K:fileget G:( V:c1 G:, N[imm]:0 G:)
> V[asg,glob]:s G:= K:fileget G:( V:c1 G:, N[imm]:8 G:, N[imm]:3 G:)
> V[asg,glob]:b G:= K:filegetbyte G:( V:c1 G:, N[imm]:11 G:)
> V[asg,glob]:e G:= K:filegetbyte G:( V:c1 G:, N[imm]:12 G:)
> K:fileclose G:( V:c1 G:)
# FileOpen(c2, ""new.bin"", cRandom) : FilePutByte(c2, 2, 7) : FileClose(c2)
> K:fileopen G:( V:c2 G:, T[imm]:new.bin G:, N:2 G:)
> K:fileputbyte G:( V:c2 G:, N[imm]:2 G:, N[imm]:7 G:)
> K:fileclose G:( V:c2 G:)
> G:""end sub""
";
            using (Program p = new Program())
            {
                // Layout: bytes 0..7 hold the double 1.25, bytes 8..10 hold ASCII xyz and byte 11
                // holds 9. That makes 12 bytes, so offset 12 is one past the end.
                byte[] data = new byte[12];
                BitConverter.GetBytes(1.25).CopyTo(data, 0);
                Encoding.ASCII.GetBytes("xyz").CopyTo(data, 8);
                data[11] = 9;
                File.WriteAllBytes(Path.Combine(p.dir, "data.bin"), data);
                p.Start(listing);

                // Numbers come back as text: 1.25 read, doubled and written gives 2.5.
                Assert.Equal("1.25", p.Global("old"));
                Assert.Equal("xyz", p.Global("olds"));
                Assert.Equal("2.5", p.Global("n"));
                Assert.Equal("abc", p.Global("s"));
                Assert.Equal("200", p.Global("b"));
                // Reading a byte at offset 12, past the last byte, gives -1 instead of raising an
                // error.
                Assert.Equal("-1", p.Global("e"));
                byte[] disk = File.ReadAllBytes(Path.Combine(p.dir, "data.bin"));
                // All writes fell within the existing 12 bytes, so the length is unchanged.
                Assert.Equal(12, disk.Length);
                Assert.Equal(2.5, BitConverter.ToDouble(disk, 0));
                Assert.Equal("abc", Encoding.ASCII.GetString(disk, 8, 3));
                Assert.Equal(200, disk[11]);
                // Writing 7 at offset 2 of a new file fills offsets 0 and 1 with zeros.
                Assert.Equal(new byte[] { 0, 0, 7 }, File.ReadAllBytes(Path.Combine(p.dir, "new.bin")));
                // Both random-access connections were closed by FileClose, so no entries remain.
                Assert.Empty(p.cr.htStreams);
            }
        }

        [Fact]
        public void FileOperationsCopyDeleteAndReportNamesSizesAndThePath()
        {
            string listing = @"
> G:sub V:app_start
# e1 = FileExist(""a.txt"") : e2 = FileExist(""none.txt"")
> V[asg,glob]:e1 G:= K:fileexist G:( T[imm]:a.txt G:)
> V[asg,glob]:e2 G:= K:fileexist G:( T[imm]:none.txt G:)
# FileCopy(""a.txt"", ""b.txt"") (over the old b.txt) : FileCopy(""a.txt"", ""c.txt"", false)
> K:filecopy G:( T[imm]:a.txt G:, T[imm]:b.txt G:)
> K:filecopy G:( T[imm]:a.txt G:, T[imm]:c.txt G:, T[imm]:false G:)
# sz = FileSize(""b.txt"")
> V[asg,glob]:sz G:= K:filesize G:( T[imm]:b.txt G:)
# FileDel(""a.txt"") : FileDel(""a.txt"") (already gone) : e3 = FileExist(""a.txt"")
> K:filedel G:( T[imm]:a.txt G:)
> K:filedel G:( T[imm]:a.txt G:)
> V[asg,glob]:e3 G:= K:fileexist G:( T[imm]:a.txt G:)
# ap = AppPath : fn = FileName(AppPath & ""/c.txt"") : fd = FileDirName(AppPath & ""/c.txt"")
> V[asg,glob]:ap G:= K:apppath
> V[asg,glob]:fn G:= K:filename G:( K:apppath O:& T:/c.txt G:)
> V[asg,glob]:fd G:= K:filedirname G:( K:apppath O:& T:/c.txt G:)
# FileCopy(""b.txt"", ""c.txt"", false)   c.txt exists: an error
> K:filecopy G:( T[imm]:b.txt G:, T[imm]:c.txt G:, T[imm]:false G:)
> V[asg,glob]:after G:= T[imm]:reached
> G:""end sub""
";
            using (Program p = new Program())
            {
                // b.txt starts with other content so that the copy has something to overwrite.
                File.WriteAllText(Path.Combine(p.dir, "a.txt"), "hello");
                File.WriteAllText(Path.Combine(p.dir, "b.txt"), "old content");
                string box = Program.Answer("Yes", () => p.Start(listing));

                Assert.Equal("true", p.Global("e1"));
                Assert.Equal("false", p.Global("e2"));
                // Two-argument FileCopy replaced b.txt's old content.
                Assert.Equal("hello", File.ReadAllText(Path.Combine(p.dir, "b.txt")));
                Assert.Equal("hello", File.ReadAllText(Path.Combine(p.dir, "c.txt")));
                // 5 is the byte length of hello.
                Assert.Equal("5", p.Global("sz"));
                Assert.False(File.Exists(Path.Combine(p.dir, "a.txt")));
                // The second FileDel of the now-missing a.txt raised no error, since app_start
                // went on to set e3, ap, fn and fd.
                Assert.Equal("false", p.Global("e3"));
                // AppPath is p.dir. FileName and FileDirName split a path joined with "/" into
                // c.txt and that folder.
                Assert.Equal(p.dir, p.Global("ap"));
                Assert.Equal("c.txt", p.Global("fn"));
                Assert.Equal(p.dir, p.Global("fd"));
                // FileCopy with false onto the existing c.txt raised the error and ended the sub.
                Assert.StartsWith("Basic4ppc|An error occurred on sub app_start.", box);
                Assert.Null(p.Global("after"));
            }
        }

        [Fact]
        public void FoldersAreCreatedSearchedAndDeleted()
        {
            string listing = @"
> G:sub V:app_start
# d1 = DirExist(""data"") : DirCreate(""data"") : DirCreate(""data"") (exists: nothing) : d2 = DirExist(""data"")
> V[asg,glob]:d1 G:= K:direxist G:( T[imm]:data G:)
> K:dircreate G:( T[imm]:data G:)
> K:dircreate G:( T[imm]:data G:)
> V[asg,glob]:d2 G:= K:direxist G:( T[imm]:data G:)
# DirCreate(""data/sub1"") : DirCreate(""data/sub2"") : DirCreate(""data/other"")
> K:dircreate G:( T[imm]:data/sub1 G:)
> K:dircreate G:( T[imm]:data/sub2 G:)
> K:dircreate G:( T[imm]:data/other G:)
# AddArrayList(""list2"")
> K:addarraylist G:( T[imm]:list2 G:)
# n1 = FileSearch(list1, """") : n2 = FileSearch(list2, """", ""*.txt"")
> V[asg,glob]:n1 G:= K:filesearch G:( C:list1 G:, T[imm]:"""" G:)
> V[asg,glob]:n2 G:= K:filesearch G:( C:list2 G:, T[imm]:"""" G:, T[imm]:*.txt G:)
# n3 = DirSearch(list3, ""data"") : n4 = DirSearch(list3, ""data"", ""sub*"") : c3 = list3.Count
> V[asg,glob]:n3 G:= K:dirsearch G:( C:list3 G:, T[imm]:data G:)
> V[asg,glob]:n4 G:= K:dirsearch G:( C:list3 G:, T[imm]:data G:, T[imm]:sub* G:)
> V[asg,glob]:c3 G:= C:list3 G:. P:count
# DirDel(""data/other"") : d3 = DirExist(""data/other"") : DirDel(""data"", true) : d4 = DirExist(""data"")
> K:dirdel G:( T[imm]:data/other G:)
> V[asg,glob]:d3 G:= K:direxist G:( T[imm]:data/other G:)
> K:dirdel G:( T[imm]:data G:, T[imm]:true G:)
> V[asg,glob]:d4 G:= K:direxist G:( T[imm]:data G:)
# DirDel(""full"")   not empty: an error
> K:dirdel G:( T[imm]:full G:)
> V[asg,glob]:after G:= T[imm]:reached
> G:""end sub""
" + Form + "design arraylist s:form1 s:List1 i:0 i:0 i:0 i:0\ndesign arraylist s:form1 s:list3 i:0 i:0 i:0 i:0\n";
            using (Program p = new Program())
            {
                // Three files sit in the program folder, plus a non-empty folder full that the
                // final DirDel must refuse.
                foreach (string f in new[] { "x1.txt", "x2.txt", "y.dat" })
                    File.WriteAllText(Path.Combine(p.dir, f), f);
                Directory.CreateDirectory(Path.Combine(p.dir, "full"));
                File.WriteAllText(Path.Combine(p.dir, "full", "z.txt"), "z");
                string box = Program.Answer("Yes", () => p.Start(listing));

                Assert.Equal("false", p.Global("d1"));
                Assert.Equal("true", p.Global("d2"));
                // FileSearch with "" searches the program folder and counts files only, not the
                // folders data and full.
                Assert.Equal("3", p.Global("n1"));
                Assert.Equal(new[] { "x1.txt", "x2.txt", "y.dat" }, Sorted(p.Control<System.Collections.ArrayList>("list1"), p.dir));
                Assert.Equal("2", p.Global("n2"));
                Assert.Equal(new[] { "x1.txt", "x2.txt" }, Sorted(p.Control<System.Collections.ArrayList>("list2"), p.dir));
                Assert.Equal("3", p.Global("n3"));
                Assert.Equal("2", p.Global("n4"));
                // DirSearch adds to list3 without clearing it: 3 + 2 = 5 entries, while each call
                // returns only its own count.
                Assert.Equal("5", p.Global("c3"));
                string data = Path.Combine(p.dir, "data");
                // sub1 and sub2 appear twice because both searches found them.
                Assert.Equal(new[] { "other", "sub1", "sub1", "sub2", "sub2" }, Sorted(p.Control<System.Collections.ArrayList>("list3"), data));
                Assert.Equal("false", p.Global("d3"));
                // DirDel with true removed data together with sub1 and sub2 inside it.
                Assert.Equal("false", p.Global("d4"));
                Assert.False(Directory.Exists(data));
                Assert.StartsWith("Basic4ppc|An error occurred on sub app_start.", box);
                // The refused DirDel left full and its file in place.
                Assert.True(File.Exists(Path.Combine(p.dir, "full", "z.txt")));
                Assert.Null(p.Global("after"));
            }
        }

        // The names in a FileSearch/DirSearch list, each checked to be a full path in folder, sorted.
        static string[] Sorted(System.Collections.ArrayList list, string folder)
        {
            // Each entry must be a full path whose folder is exactly folder, and only the bare
            // name is kept.
            string[] names = new string[list.Count];
            for (int i = 0; i < names.Length; i++)
            {
                Assert.Equal(folder, Path.GetDirectoryName((string)list[i]));
                names[i] = Path.GetFileName((string)list[i]);
            }
            // Ordinal sorting makes the comparison independent of the order in which the search
            // returned entries.
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        /// <summary>
        /// Reads a file that another stream may still hold open.
        /// </summary>
        static string ReadShared(string path)
        {
            // FileShare.ReadWrite allows opening left.txt while the program's c5 stream still has
            // it open for writing.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs))
                return sr.ReadToEnd();
        }
    }
}
