/*
 * Tests that run Dbasic programs written as lines of words through Program, then check the globals
 * they set, the error text the runtime shows, and the controls themselves. Each listing has three
 * kinds of line: "> " lines hold the words, "# " lines show the BASIC source those words stand
 * for, and "design" lines place controls, which the words then name in lower case. The helpers
 * Item, Join, Cell and Column build the repeated reads of list items and table cells. The last
 * step of each listing fails. The globals set before that step hold each earlier result, and the
 * returned box text holds the error. Control properties and bitmaps are read inside Program.Ui.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
    // ArrayList, ImageList and Table (issue #7): each used by a compiled program as its code reads the words.
    public class DataControlTests
    {
        /// <summary>
        /// The form design line that the Table and ImageList listings append after their subs,
        /// ahead of the control design lines that name form1.
        /// </summary>
        const string Form = "design form s:form1 s:Data s:\"\" c:#FFFFFF\n";

        // item(i) of a list as words: C:list G:. P:item O:( N[imm]:i O:)
        static string Item(string list, int i)
        {
            return "C:" + list + " G:. P:item O:( N[imm]:" + i + " O:)";
        }

        // the items 0..n-1 joined by commas
        static string Join(string list, int n)
        {
            string s = Item(list, 0);
            // Join("al1", 3) yields item 0, " O:& T:, O:& ", item 1, the same joiner, then item 2,
            // which the program reads as al1.Item(0) & "," & al1.Item(1) & "," & al1.Item(2). With
            // n of 1 it yields item 0 alone.
            for (int i = 1; i < n; i++)
                s += " O:& T:, O:& " + Item(list, i);
            return s;
        }

        [Fact]
        public void ArrayListFromTheDesignerAndAddArrayListAddsEditsSearchesAndSorts()
        {
            // AL1 comes from the design line at the end and AL2 from AddArrayList at run time.
            // Sort takes 0, 1 or 2 for the case-sensitive, case-insensitive and numeric orders
            // named in the # lines.
            string listing = @"
> G:sub V:app_start
# AddArrayList(""AL2"")
> K:addarraylist O:( T[imm]:AL2 O:)
# al1.Add(""pear"") : al1.Add(""Apple"") : al1.Add(""banana"") : al1.Insert(1, ""cherry"")
> C[asg]:al1 G:. P:add O:( T[imm]:pear O:)
> C[asg]:al1 G:. P:add O:( T[imm]:Apple O:)
> C[asg]:al1 G:. P:add O:( T[imm]:banana O:)
> C[asg]:al1 G:. P:insert O:( N[imm]:1 G:, T[imm]:cherry O:)
# s1 = al1.Count & "":"" & al1.Item(0) & ... & al1.Item(3)
> V[asg,glob]:s1 G:= C:al1 G:. P:count O:& T:: O:& " + Join("al1", 4) + @"
# al1.Item(0) = ""Pe"" & ""ar"" : al1.Remove(""cherry"")
> C[asg]:al1 G:. P:item O:( N[imm]:0 O:) G:= T:Pe O:& T:ar
> C[asg]:al1 G:. P:remove O:( T[imm]:cherry O:)
> V[asg,glob]:s2 G:= " + Join("al1", 3) + @"
# i1 = al1.IndexOf(""banana"") : i2 = al1.IndexOf(""Pear"", 1, 2) : i3 = al1.IndexOf(""banana"", 1, 2) : i4 = al1.IndexOf(""banana"", 2, 2)
> V[asg,glob]:i1 G:= C:al1 G:. P:indexof O:( T[imm]:banana O:)
> V[asg,glob]:i2 G:= C:al1 G:. P:indexof O:( T[imm]:Pear G:, N[imm]:1 G:, N[imm]:2 O:)
> V[asg,glob]:i3 G:= C:al1 G:. P:indexof O:( T[imm]:banana G:, N[imm]:1 G:, N[imm]:2 O:)
> V[asg,glob]:i4 G:= C:al1 G:. P:indexof O:( T[imm]:banana G:, N[imm]:2 G:, N[imm]:2 O:)
# al1.Sort(cCaseSensitive) : s3 = ...
> C[asg]:al1 G:. P:sort O:( N[imm]:0 O:)
> V[asg,glob]:s3 G:= " + Join("al1", 3) + @"
# al1.Add(""apple"") : al1.Sort(cCaseUnsensitive) : s4 = ...
> C[asg]:al1 G:. P:add O:( T[imm]:apple O:)
> C[asg]:al1 G:. P:sort O:( N[imm]:1 O:)
> V[asg,glob]:s4 G:= " + Join("al1", 4) + @"
# al2.Add(""10"") : al2.Add(""9"") : al2.Add(""100"") : al2.Add(-2.5) : al2.Sort(cNumbers) : s5 = ...
> C[asg]:al2 G:. P:add O:( T[imm]:10 O:)
> C[asg]:al2 G:. P:add O:( T[imm]:9 O:)
> C[asg]:al2 G:. P:add O:( T[imm]:100 O:)
> C[asg]:al2 G:. P:add O:( N[imm]:-2.5 O:)
> C[asg]:al2 G:. P:sort O:( N[imm]:2 O:)
> V[asg,glob]:s5 G:= " + Join("al2", 4) + @"
# al2.Reverse : s6 = ... : al1.Clear : c1 = al1.Count
> C:al2 G:. P:reverse
> V[asg,glob]:s6 G:= " + Join("al2", 4) + @"
> C:al1 G:. P:clear
> V[asg,glob]:c1 G:= C:al1 G:. P:count
# al1.Add ""x"" (no brackets: the runtime stops the sub)
> C[asg]:al1 G:. P:add T[imm]:x
> V[asg,glob]:c1 G:= T[imm]:late
> G:""end sub""
design arraylist s:form1 s:AL1 i:0 i:0 i:0 i:0
";
            using (Program p = new Program())
            {
                // box holds the text that Program.Answer returns, which each test searches for the
                // error that ends the sub.
                string box = Program.Answer("Yes", () => p.Start(listing));
                Assert.Contains("An error occurred on sub app_start.", box);
                Assert.Contains("Missing \"(\".", box);
                // Insert(1, "cherry") puts cherry between pear and Apple, giving four items.
                Assert.Equal("4:pear,cherry,Apple,banana", p.Global("s1"));
                // Assigning "Pe" & "ar" to Item(0) replaces pear with Pear, and Remove takes
                // cherry out by its value.
                Assert.Equal("Pear,Apple,banana", p.Global("s2"));
                Assert.Equal("2", p.Global("i1"));
                // The search starts at index 1 while Pear sits at 0, so nothing is found.
                Assert.Equal("-1", p.Global("i2"));
                Assert.Equal("2", p.Global("i3"));
                Assert.Equal("2", p.Global("i4")); // from 2 to 2: the end is an index, not a count
                Assert.Equal("Apple,banana,Pear", p.Global("s3"));
                // Case-insensitive sorting puts apple and Apple next to each other in an order the
                // test leaves open, so the result is lower-cased before comparing.
                Assert.Equal("apple,apple,banana,pear", p.Global("s4").ToLowerInvariant());
                // Sort(2) compares text and number items alike as numbers: 9 comes before 10 and
                // 100, where text order would put 10 first.
                Assert.Equal("-2.5,9,10,100", p.Global("s5"));
                Assert.Equal("100,10,9,-2.5", p.Global("s6"));
                // The Add without brackets stops the sub, so c1 keeps the 0 read after Clear and
                // never becomes "late".
                Assert.Equal("0", p.Global("c1"));
                // The lists are also read from outside: al1 is empty and al2 still holds its four
                // items.
                Assert.Empty(p.Control<ArrayList>("al1"));
                Assert.Equal(4, p.Control<ArrayList>("al2").Count);
            }
        }

        // table.Cell(col, row) as words
        static string Cell(string col, int row, string table = "table1")
        {
            // The column name goes inside quotes in the T[imm] word, so a name holding a comma or
            // a space, such as "Say, it", stays one argument. Cell("Age", 2) reads table1 unless
            // another table is named.
            return "C:" + table + " G:. P:cell O:( T[imm]:\"" + col + "\" G:, N[imm]:" + row + " O:)";
        }

        // the cells of a column in rows 0..n-1 joined by commas
        static string Column(string col, int n, string table = "table1")
        {
            string s = Cell(col, 0, table);
            // Rows are read in the order the table shows them, so the same Column call gives
            // different text after TableSort or Filter.
            for (int i = 1; i < n; i++)
                s += " O:& T:, O:& " + Cell(col, i, table);
            return s;
        }

        /// <summary>
        /// The first c: colour is what Color reads back and the second is what FontColor reads
        /// back, as the selection test checks.
        /// </summary>
        const string Table = "design table s:form1 s:Table1 i:5 i:5 i:220 i:150 s:\"\" c:#FFFFE0 c:#000080 b:1 b:1 f:9\n";

        // Name (string, width 60) and Age (number, width 40, unique) with four rows
        const string Columns = @"
# Table1.AddCol(cString, ""Name"", 60) : Table1.AddCol(cNumber, ""Age"", 40, true)
> C[asg]:table1 G:. P:addcol O:( N[imm]:1 G:, T[imm]:Name G:, N[imm]:60 O:)
> C[asg]:table1 G:. P:addcol O:( N[imm]:2 G:, T[imm]:Age G:, N[imm]:40 G:, T[imm]:true O:)
# Table1.AddRow(""Ann"", 30) : Table1.AddRow(""bob"", 25) : Table1.AddRow(""Cid"", 20 + 21) : Table1.AddRow()
> C[asg]:table1 G:. P:addrow O:( T[imm]:Ann G:, N[imm]:30 O:)
> C[asg]:table1 G:. P:addrow O:( T[imm]:bob G:, N[imm]:25 O:)
> C[asg]:table1 G:. P:addrow O:( T[imm]:Cid G:, N:20 O:+ N:21 O:)
> C[asg]:table1 G:. P:addrow O:( O:)
";

        [Fact]
        public void TableAddsColumnsAndRowsSetsCellsSortsFiltersAndRemoves()
        {
            // Sort and filter settings keep acting on every later read. Filter("") clears the
            // filter, but the Age DESC order stays in force to the end.
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
" + Columns + @"
# s1 = RowCount & "":"" & ColCount & "":"" & ColName(1) & "":"" & ColNumber(""Age"") & "":"" & ColWidth(""Name"") & "":"" & Cell(""Name"", 1) & "":"" & Cell(""Age"", 2)
> V[asg,glob]:s1 G:= C:table1 G:. P:rowcount O:& T:: O:& C:table1 G:. P:colcount O:& T:: O:& C:table1 G:. P:colname O:( N[imm]:1 O:) O:& T:: O:& C:table1 G:. P:colnumber O:( T[imm]:Age O:) O:& T:: O:& C:table1 G:. P:colwidth O:( T[imm]:Name O:) O:& T:: O:& " + Cell("Name", 1) + " O:& T:: O:& " + Cell("Age", 2) + @"
# Table1.Cell(""Name"", 3) = ""Eve"" : Table1.Cell(""Age"", 3) = 50 + 2 : Table1.ColWidth(""Age"") = 55
> C[asg]:table1 G:. P:cell O:( T[imm]:Name G:, N[imm]:3 O:) G:= T[imm]:Eve
> C[asg]:table1 G:. P:cell O:( T[imm]:Age G:, N[imm]:3 O:) G:= N:50 O:+ N:2
> C[asg]:table1 G:. P:colwidth O:( T[imm]:Age O:) G:= N[imm]:55
> V[asg,glob]:s2 G:= " + Column("Name", 4) + " O:& T:: O:& " + Column("Age", 4) + @" O:& T:: O:& C:table1 G:. P:colwidth O:( T[imm]:Age O:)
# Table1.TableSort(""Age DESC"") : s3 = ... : Table1.Filter(""Age > 28"") : s4 = RowCount & "":"" & ...
> C[asg]:table1 G:. P:tablesort O:( T[imm]:""Age DESC"" O:)
> V[asg,glob]:s3 G:= " + Column("Name", 4) + @"
> C[asg]:table1 G:. P:filter O:( T[imm]:""Age > 28"" O:)
> V[asg,glob]:s4 G:= C:table1 G:. P:rowcount O:& T:: O:& " + Column("Name", 3) + @"
# Table1.CaseSensitive = true : Table1.Filter(""Name = 'ann'"") : s5 = CaseSensitive & RowCount, then again with false
> C[asg]:table1 G:. P:casesensitive G:= T[imm]:true
> C[asg]:table1 G:. P:filter O:( T[imm]:""Name = 'ann'"" O:)
> V[asg,glob]:s5 G:= C:table1 G:. P:casesensitive O:& T:: O:& C:table1 G:. P:rowcount
> C[asg]:table1 G:. P:casesensitive G:= N[imm]:0
> V[asg,glob]:s5 G:= V[glob]:s5 O:& T:, O:& C:table1 G:. P:casesensitive O:& T:: O:& C:table1 G:. P:rowcount
# Table1.Filter("""") : Table1.RemoveRow(0) (the first row shown: Eve)
> C[asg]:table1 G:. P:filter O:( T[imm]:"""" O:)
> C[asg]:table1 G:. P:removerow O:( N[imm]:0 O:)
> V[asg,glob]:s6 G:= C:table1 G:. P:rowcount O:& T:: O:& " + Column("Name", 3) + @"
# Table1.AddCol(cNumber, ""Score"", 30) : Table1.AddCol(cString, ""Note"", 30, false) (the rows get 0 and """")
> C[asg]:table1 G:. P:addcol O:( N[imm]:2 G:, T[imm]:Score G:, N[imm]:30 O:)
> C[asg]:table1 G:. P:addcol O:( N[imm]:1 G:, T[imm]:Note G:, N[imm]:30 G:, T[imm]:false O:)
> C[asg]:table1 G:. P:cell O:( T[imm]:Note G:, N[imm]:0 O:) G:= T[imm]:same
> C[asg]:table1 G:. P:cell O:( T[imm]:Note G:, N[imm]:1 O:) G:= T[imm]:same
> V[asg,glob]:s7 G:= C:table1 G:. P:colcount O:& T:: O:& " + Column("Score", 3) + " O:& T:: O:& " + Column("Note", 3) + @"
# Table1.RemoveCol(""Name"")
> C[asg]:table1 G:. P:removecol O:( T[imm]:Name O:)
> V[asg,glob]:s8 G:= C:table1 G:. P:colcount O:& T:: O:& C:table1 G:. P:colname O:( N[imm]:0 O:) O:& T:: O:& " + Cell("Age", 2) + @"
# Table1.Clear : s9 = RowCount & "":"" & ColCount : Table1.AddRow(7) : Table1.AddRow(7) (Age is unique)
> C:table1 G:. P:clear
> V[asg,glob]:s9 G:= C:table1 G:. P:rowcount O:& T:: O:& C:table1 G:. P:colcount
> C[asg]:table1 G:. P:addrow O:( N[imm]:7 O:)
> C[asg]:table1 G:. P:addrow O:( N[imm]:7 O:)
> G:""end sub""
" + Form + Table;
            using (Program p = new Program())
            {
                string box = Program.Answer("Yes", () => p.Start(listing));
                // AddRow(7) twice breaks the unique Age column, so the second call fails with a
                // message naming unique and ends the sub.
                Assert.Contains("unique", box);
                // Four rows, since the empty AddRow counts, and two columns. ColName(1) is Age
                // because columns count from 0, and ColNumber("Age") is 1. Name is 60 wide, row 1
                // is bob, and row 2's Age is 20 + 21 = 41.
                Assert.Equal("4:2:Age:1:60:bob:41", p.Global("s1"));
                // Row 3, added empty, now holds Eve and 50 + 2 = 52, and Age reads back the width
                // 55 set on it.
                Assert.Equal("Ann,bob,Cid,Eve:30,25,41,52:55", p.Global("s2"));
                // Age DESC orders the rows 52, 41, 30, 25.
                Assert.Equal("Eve,Cid,Ann,bob", p.Global("s3"));
                // Age > 28 drops bob at 25; RowCount counts only the rows that pass, still in the
                // sorted order.
                Assert.Equal("3:Eve,Cid,Ann", p.Global("s4"));
                // With CaseSensitive true no Name equals 'ann'. After it is set to 0, the same
                // filter, still in place, matches Ann, and 0 reads back as false.
                Assert.Equal("true:0,false:1", p.Global("s5"));
                // Filter("") shows all four rows again in Age DESC order, so row 0 is Eve and
                // RemoveRow(0) removes her.
                Assert.Equal("3:Cid,Ann,bob", p.Global("s6"));
                // Score fills the three existing rows with 0 and Note with empty text. Note is not
                // unique, so two rows may both hold "same", and the empty third value leaves the
                // trailing comma.
                Assert.Equal("4:0,0,0:same,same,", p.Global("s7"));
                // With Name removed, Age is column 0, and row 2 in Age DESC order is bob's 25.
                Assert.Equal("3:Age:25", p.Global("s8"));
                // Clear empties the rows but keeps all three columns.
                Assert.Equal("0:3", p.Global("s9"));
                // Only the first AddRow(7) reached dataTable.
                Assert.Equal(1, p.Control<CEnhancedTable>("table1").dataTable.Rows.Count);
            }
        }

        [Fact]
        public void TableSelectsCellsRunsItsSelectionChangedSubAndTakesColours()
        {
            // A format string for the words of RGB(r, g, b); string.Format fills in the three
            // numbers.
            string rgb = "K:rgb O:( N[imm]:{0} G:, N[imm]:{1} G:, N[imm]:{2} O:)";
            // sel is emptied just before SelectCell, so it gathers only the selection-changed
            // calls from there on. The sub after "end sub" receives the column name and the row.
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
" + Columns + @"
# s1 = Table1.Color & "":"" & Table1.FontColor & "":"" & Table1.HeaderVisible
> V[asg,glob]:s1 G:= C:table1 G:. P:color O:& T:: O:& C:table1 G:. P:fontcolor O:& T:: O:& C:table1 G:. P:headervisible
# Table1.Color = RGB(255, 0, 0) : FontColor = RGB(0, 0, 255) : HeaderColor = ... : LinesColor = ... : HeaderFontColor = ...
> C[asg]:table1 G:. P:color G:= " + string.Format(rgb, 255, 0, 0) + @"
> C[asg]:table1 G:. P:fontcolor G:= " + string.Format(rgb, 0, 0, 255) + @"
> C[asg]:table1 G:. P:headercolor G:= " + string.Format(rgb, 0, 128, 0) + @"
> C[asg]:table1 G:. P:linescolor G:= " + string.Format(rgb, 1, 2, 3) + @"
> C[asg]:table1 G:. P:headerfontcolor G:= " + string.Format(rgb, 4, 5, 6) + @"
# Table1.HeaderVisible = false : s2 = Color & "":"" & ... & HeaderVisible
> C[asg]:table1 G:. P:headervisible G:= T[imm]:false
> V[asg,glob]:s2 G:= C:table1 G:. P:color O:& T:: O:& C:table1 G:. P:fontcolor O:& T:: O:& C:table1 G:. P:headercolor O:& T:: O:& C:table1 G:. P:linescolor O:& T:: O:& C:table1 G:. P:headerfontcolor O:& T:: O:& C:table1 G:. P:headervisible
# sel = """" : Table1.SelectCell(""Age"", 2) : s3 = Table1.SelectedRow & "":"" & Table1.SelectedCol
> V[asg,glob]:sel G:= T[imm]:""""
> C[asg]:table1 G:. P:selectcell O:( T[imm]:Age G:, N[imm]:2 O:)
> V[asg,glob]:s3 G:= C:table1 G:. P:selectedrow O:& T:: O:& C:table1 G:. P:selectedcol
# Table1.HeaderVisible = ""maybe""
> C[asg]:table1 G:. P:headervisible G:= T[imm]:maybe
> G:""end sub""
# Sub Table1_SelectionChanged (ColName, Row) : sel = sel & ColName & Row & "";"" : End Sub
> G:sub V[kw=-2]:table1_selectionchanged V:colname V:row
> V[asg,glob]:sel G:= V[glob]:sel O:& V:colname O:& V:row O:& T:;
> G:""end sub""
" + Form + Table;
            using (Program p = new Program())
            {
                string box = Program.Answer("Yes", () => p.Start(listing));
                // Assigning "maybe" to HeaderVisible ends the sub with this error.
                Assert.Contains("Syntax error", box);
                // Colours read back as ARGB integers from the design line: Color is #FFFFE0 and
                // FontColor is #000080, which is Navy.
                Assert.Equal(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xE0).ToArgb() + ":" + Color.Navy.ToArgb() + ":true", p.Global("s1"));
                // Each colour set through RGB reads back as the same ARGB integer; RGB(0, 128, 0)
                // equals Color.Green.
                Assert.Equal(Color.Red.ToArgb() + ":" + Color.Blue.ToArgb() + ":" + Color.Green.ToArgb() + ":" +
                    Color.FromArgb(1, 2, 3).ToArgb() + ":" + Color.FromArgb(4, 5, 6).ToArgb() + ":false", p.Global("s2"));
                Assert.Equal("2:Age", p.Global("s3"));
                // Exactly one Table1_SelectionChanged call came after sel was emptied, with Age
                // and 2.
                Assert.Equal("Age2;", p.Global("sel"));
                CEnhancedTable table = p.Control<CEnhancedTable>("table1");
                // HeaderVisible false hides the column headers of the first table style.
                Assert.False(Program.Ui(() => table.TableStyles[0].ColumnHeadersVisible));
                // the row headers are drawn in the header colour
                using (Bitmap shot = Program.Ui(() => { Bitmap b = new Bitmap(table.Width, table.Height); table.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height)); return b; }))
                {
                    // Counts the pixels in column x = 10 of the drawn table that equal
                    // Color.Green; more than 40 of them show that the header colour fills the
                    // row-header strip.
                    int green = 0;
                    for (int y = 0; y < shot.Height; y++)
                        if (shot.GetPixel(10, y).ToArgb() == Color.Green.ToArgb())
                            green++;
                    Assert.True(green > 40, "green " + green);
                }
            }
        }

        [Fact]
        public void TableSavesXmlAndCsvAndLoadsThemBack()
        {
            // The Name DESC sort and the Age > 26 filter are set before saving, so the table shows
            // two rows while saving.
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
" + Columns + @"
# Table1.Cell(""Name"", 3) = ""Dee, """"Q"""""" : Table1.Filter(""Age > 26"") : Table1.TableSort(""Name"")
> C[asg]:table1 G:. P:cell O:( T[imm]:Name G:, N[imm]:3 O:) G:= T[imm]:""Dee, \""Q\""""
> C[asg]:table1 G:. P:filter O:( T[imm]:""Age > 26"" O:)
> C[asg]:table1 G:. P:tablesort O:( T[imm]:""Name DESC"" O:)
# Table1.SaveXML(""t.xml"") : s0 = RowCount & "":"" & Cell(""Name"", 0) : SaveCSV(""h.csv"", "","", true) : SaveCSV(""n.csv"", "";"", false)
> C[asg]:table1 G:. P:savexml O:( T[imm]:t.xml O:)
> V[asg,glob]:s0 G:= C:table1 G:. P:rowcount O:& T:: O:& " + Cell("Name", 0) + @"
> C[asg]:table1 G:. P:savecsv O:( T[imm]:h.csv G:, T[imm]:, G:, T[imm]:true O:)
> C[asg]:table1 G:. P:savecsv O:( T[imm]:n.csv G:, T[imm]:; G:, N[imm]:0 O:)
# Table1.Clear : Table1.LoadXML(""t.xml"") : Table1.AddRow(""Eve"", 52) : s1 = ...
> C:table1 G:. P:clear
> C[asg]:table1 G:. P:loadxml O:( T[imm]:t.xml O:)
> C[asg]:table1 G:. P:addrow O:( T[imm]:Eve G:, N[imm]:52 O:)
> V[asg,glob]:s1 G:= C:table1 G:. P:rowcount O:& T:: O:& C:table1 G:. P:colname O:( N[imm]:1 O:) O:& T:: O:& " + Column("Name", 5) + " O:& T:: O:& " + Column("Age", 5) + @"
# Table2.LoadCSV(""h.csv"", "","", true, true) : s2 = ... : Table2.LoadCSV(""n.csv"", "";"", false, true) : s3 = ...
> C[asg]:table2 G:. P:loadcsv O:( T[imm]:h.csv G:, T[imm]:, G:, T[imm]:true G:, T[imm]:true O:)
> V[asg,glob]:s2 G:= C:table2 G:. P:rowcount O:& T:: O:& C:table2 G:. P:colname O:( N[imm]:0 O:) O:& T:: O:& " + Column("Name", 4, "table2") + " O:& T:: O:& " + Column("Age", 4, "table2") + @"
> C[asg]:table2 G:. P:loadcsv O:( T[imm]:n.csv G:, T[imm]:; G:, T[imm]:false G:, T[imm]:true O:)
> V[asg,glob]:s3 G:= C:table2 G:. P:rowcount O:& T:: O:& " + Column("Column1", 4, "table2") + " O:& T:: O:& " + Column("Column2", 4, "table2") + @"
# Table1.Clear : Table1.LoadCSV(""n.csv"", "";"", false, false) : s4 = ... (into the existing Name and Age columns)
> C:table1 G:. P:clear
> C[asg]:table1 G:. P:loadcsv O:( T[imm]:n.csv G:, T[imm]:; G:, N[imm]:0 G:, N[imm]:0 O:)
> V[asg,glob]:s4 G:= C:table1 G:. P:rowcount O:& T:: O:& " + Cell("Name", 3) + " O:& T:: O:& " + Cell("Age", 0) + " O:+ " + Cell("Age", 2) + @"
# Table1.Clear : Table1.LoadCSV(""h.csv"", "","", true, false) : s5 = ...
> C:table1 G:. P:clear
> C[asg]:table1 G:. P:loadcsv O:( T[imm]:h.csv G:, T[imm]:, G:, T[imm]:true G:, T[imm]:false O:)
> V[asg,glob]:s5 G:= C:table1 G:. P:rowcount O:& T:: O:& " + Column("Age", 4) + @"
# Table2.LoadCSV(""q.csv"", "","", true, true) : s6 = ...
> C[asg]:table2 G:. P:loadcsv O:( T[imm]:q.csv G:, T[imm]:, G:, T[imm]:true G:, T[imm]:true O:)
> V[asg,glob]:s6 G:= C:table2 G:. P:rowcount O:& T:| O:& C:table2 G:. P:colname O:( N[imm]:1 O:) O:& T:| O:& " + Column("Who", 2, "table2") + " O:& T:| O:& " + Column("Say, it", 2, "table2") + @"
# Table1.LoadCSV(""three.csv"", "","", false, false) (three fields, two columns)
> C[asg]:table1 G:. P:loadcsv O:( T[imm]:three.csv G:, T[imm]:, G:, N[imm]:0 G:, N[imm]:0 O:)
> G:""end sub""
" + Form + Table + "design table s:form1 s:Table2 i:5 i:160 i:220 i:100 s:\"\" c:#FFFFFF c:#000000 b:1 b:1 f:9\n";
            using (Program p = new Program())
            {
                // Files written into p.dir are found by the listing under bare names such as
                // h.csv. q.csv has a quoted comma in a header and in a field, doubled quotes, and
                // no line end after its last row.
                File.WriteAllText(Path.Combine(p.dir, "q.csv"), "Who,\"Say, it\"\r\n\"Smith, J\",\"He said \"\"hi\"\"\"\r\nplain,x");
                // One line of three fields, for loading into the two columns of table1.
                File.WriteAllText(Path.Combine(p.dir, "three.csv"), "a,b,c\r\n");
                string box = Program.Answer("Yes", () => p.Start(listing));
                // The last LoadCSV, three fields into Name and Age, fails with this message and
                // ends the sub.
                Assert.Contains("Columns number and type do not match data file.", box);
                // With the header flag true the first line holds the column names. The field with
                // a comma and quotes is quoted and its quotes doubled, and the empty row's Age is
                // saved as 0. All four rows appear in the order added, not the filtered Name DESC
                // view.
                Assert.Equal("Name,Age\r\nAnn,30\r\nbob,25\r\nCid,41\r\n\"Dee, \"\"Q\"\"\",0\r\n", File.ReadAllText(Path.Combine(p.dir, "h.csv")));
                // Age > 26 keeps Ann and Cid, and Name DESC puts Cid first.
                Assert.Equal("2:Cid", p.Global("s0"));
                // After Clear and LoadXML the four saved rows come back with no filter or sort,
                // Age is still column 1, and Eve, added afterwards, is row 4.
                Assert.Equal("5:Age:Ann,bob,Cid,Dee, \"Q\",Eve:30,25,41,0,52", p.Global("s1"));
                // With the fourth argument true the columns are made from the file, so the header
                // gives Name and Age.
                Assert.Equal("4:Name:Ann,bob,Cid,Dee, \"Q\":30,25,41,0", p.Global("s2"));
                // Without a header the columns made from the file are named Column1 and Column2.
                Assert.Equal("4:Ann,bob,Cid,Dee, \"Q\":30,25,41,0", p.Global("s3"));
                // With the fourth argument false the rows of n.csv go into table1's existing
                // columns. Age stays a number, so row 0 plus row 2 is 30 + 41 = 71, not joined
                // text.
                Assert.Equal("4:Dee, \"Q\":71", p.Global("s4"));
                // Loading h.csv into existing columns skips its header line.
                Assert.Equal("4:30,25,41,0", p.Global("s5"));
                // s6 joins its parts with | because the values hold commas. The quoted header
                // gives the column "Say, it", and each doubled quote loads as one quote.
                Assert.Equal("2|Say, it|Smith, J,plain|He said \"hi\",x", p.Global("s6"));
                CEnhancedTable table = p.Control<CEnhancedTable>("table1");
                // After the loads, the table's DataSource is the DefaultView of its own dataTable,
                // and Age is stored as double.
                Assert.Same(table.dataTable.DefaultView, Program.Ui(() => table.DataSource));
                Assert.Equal(typeof(double), table.dataTable.Columns["Age"].DataType);
            }
        }

        /// <summary>
        /// Writes a picture of the given width and height in a single colour and format; the
        /// Graphics is disposed before Save.
        /// </summary>
        static void Picture(string path, int width, int height, Color color, ImageFormat format)
        {
            using (Bitmap b = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(color);
                b.Save(path, format);
            }
        }

        [Fact]
        public void ImageListFromTheDesignerAndAddImageListHoldsPicturesFromFilesAndGivesThemToAnImage()
        {
            // IL1 comes from a design line and IL2 from AddImageList. After Insert(0, ...), il1
            // holds green, red and blue, at indexes 0, 1 and 2.
            string listing = @"
> G:sub V:app_start
# AddImageList(""IL2"") : il1.Add(""red.png"") : il1.Add(""blue.bmp"") : il1.Insert(0, ""green.png"")
> K:addimagelist O:( T[imm]:IL2 O:)
> C[asg]:il1 G:. P:add O:( T[imm]:red.png O:)
> C[asg]:il1 G:. P:add O:( T[imm]:blue.bmp O:)
> C[asg]:il1 G:. P:insert O:( N[imm]:0 G:, T[imm]:green.png O:)
# image1.Image = il1.Item(2) : il2.Add(il1.Item(0))
> C[asg]:image1 G:. P:image G:= C:il1 G:. P:item O:( N[imm]:2 O:)
> C[asg]:il2 G:. P:add O:( C:il1 G:. P:item O:( N[imm]:0 O:) O:)
# s1 = il1.Count & "":"" & il1.Width(0) & ""x"" & il1.Height(0) & "":"" & il1.Pixel(1, 2, 3)
> V[asg,glob]:s1 G:= C:il1 G:. P:count O:& T:: O:& C:il1 G:. P:width O:( N[imm]:0 O:) O:& T:x O:& C:il1 G:. P:height O:( N[imm]:0 O:) O:& T:: O:& C:il1 G:. P:pixel O:( N[imm]:1 G:, N[imm]:2 G:, N[imm]:3 O:)
# il1.RemoveAt(0) : s2 = il1.Count & "":"" & il1.Width(0) : il1.Clear : c3 = il1.Count
> C[asg]:il1 G:. P:removeat O:( N[imm]:0 O:)
> V[asg,glob]:s2 G:= C:il1 G:. P:count O:& T:: O:& C:il1 G:. P:width O:( N[imm]:0 O:)
> C:il1 G:. P:clear
> V[asg,glob]:c3 G:= C:il1 G:. P:count
# il1.Add(""missing.png"")
> C[asg]:il1 G:. P:add O:( T[imm]:missing.png O:)
> V[asg,glob]:c3 G:= T[imm]:late
> G:""end sub""
" + Form + @"
design imagelist s:form1 s:IL1 i:0 i:0 i:0 i:0
design image s:form1 s:image1 i:10 i:10 i:20 i:20 s:cNormalImage s:"""" c:#FFFFFF b:1 b:1
";
            using (Program p = new Program())
            {
                // The sizes differ (4x3, 5x6, 7x2), so Width and Height tell which picture sits at
                // an index.
                Picture(Path.Combine(p.dir, "green.png"), 4, 3, Color.Lime, ImageFormat.Png);
                Picture(Path.Combine(p.dir, "red.png"), 5, 6, Color.Red, ImageFormat.Png);
                Picture(Path.Combine(p.dir, "blue.bmp"), 7, 2, Color.Blue, ImageFormat.Bmp);
                string box = Program.Answer("Yes", () => p.Start(listing));
                Assert.Contains("Missing file", box);
                Assert.Contains("missing.png", box);
                // Index 0 is green, 4 by 3, and Pixel reads a point of the red picture at index 1,
                // giving Color.Red as an ARGB integer.
                Assert.Equal("3:4x3:" + Color.Red.ToArgb(), p.Global("s1"));
                // RemoveAt(0) drops green, leaving red, 5 wide, first.
                Assert.Equal("2:5", p.Global("s2"));
                // Clear leaves a count of 0, and the failing Add of missing.png ends the sub
                // before c3 becomes "late".
                Assert.Equal("0", p.Global("c3"));
                Bitmap shown = Program.Ui(() => (Bitmap)p.Control<CEnhancedImage>("image1").Image);
                // Point (6, 1) exists only in the 7 by 2 blue picture, so image1 shows
                // il1.Item(2).
                Assert.Equal(Color.Blue.ToArgb(), Program.Ui(() => shown.GetPixel(6, 1).ToArgb()));
                // IL2 is read as an ArrayList; its one item is the green bitmap, whose last pixel
                // (3, 2) is Lime.
                ArrayList il2 = p.Control<ArrayList>("il2");
                Assert.Single(il2);
                Assert.Equal(Color.Lime.ToArgb(), Program.Ui(() => ((Bitmap)il2[0]).GetPixel(3, 2).ToArgb()));
            }
        }
    }
}
