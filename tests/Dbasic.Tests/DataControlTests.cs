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
            for (int i = 1; i < n; i++)
                s += " O:& T:, O:& " + Item(list, i);
            return s;
        }

        [Fact]
        public void ArrayListFromTheDesignerAndAddArrayListAddsEditsSearchesAndSorts()
        {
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
# i1 = al1.IndexOf(""banana"") : i2 = al1.IndexOf(""Pear"", 1, 2) : i3 = al1.IndexOf(""banana"", 1, 2)
> V[asg,glob]:i1 G:= C:al1 G:. P:indexof O:( T[imm]:banana O:)
> V[asg,glob]:i2 G:= C:al1 G:. P:indexof O:( T[imm]:Pear G:, N[imm]:1 G:, N[imm]:2 O:)
> V[asg,glob]:i3 G:= C:al1 G:. P:indexof O:( T[imm]:banana G:, N[imm]:1 G:, N[imm]:2 O:)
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
                string box = Program.Answer("Yes", () => p.Start(listing));
                Assert.Contains("An error occurred on sub app_start.", box);
                Assert.Contains("Missing \"(\".", box);
                Assert.Equal("4:pear,cherry,Apple,banana", p.Global("s1"));
                Assert.Equal("Pear,Apple,banana", p.Global("s2"));
                Assert.Equal("2", p.Global("i1"));
                Assert.Equal("-1", p.Global("i2"));
                Assert.Equal("2", p.Global("i3"));
                Assert.Equal("Apple,banana,Pear", p.Global("s3"));
                Assert.Equal("apple,apple,banana,pear", p.Global("s4").ToLowerInvariant());
                Assert.Equal("-2.5,9,10,100", p.Global("s5"));
                Assert.Equal("100,10,9,-2.5", p.Global("s6"));
                Assert.Equal("0", p.Global("c1"));
                Assert.Empty(p.Control<ArrayList>("al1"));
                Assert.Equal(4, p.Control<ArrayList>("al2").Count);
            }
        }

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
                Picture(Path.Combine(p.dir, "green.png"), 4, 3, Color.Lime, ImageFormat.Png);
                Picture(Path.Combine(p.dir, "red.png"), 5, 6, Color.Red, ImageFormat.Png);
                Picture(Path.Combine(p.dir, "blue.bmp"), 7, 2, Color.Blue, ImageFormat.Bmp);
                string box = Program.Answer("Yes", () => p.Start(listing));
                Assert.Contains("Missing file", box);
                Assert.Contains("missing.png", box);
                Assert.Equal("3:4x3:" + Color.Red.ToArgb(), p.Global("s1"));
                Assert.Equal("2:5", p.Global("s2"));
                Assert.Equal("0", p.Global("c3"));
                Bitmap shown = Program.Ui(() => (Bitmap)p.Control<CEnhancedImage>("image1").Image);
                Assert.Equal(Color.Blue.ToArgb(), Program.Ui(() => shown.GetPixel(6, 1).ToArgb()));
                ArrayList il2 = p.Control<ArrayList>("il2");
                Assert.Single(il2);
                Assert.Equal(Color.Lime.ToArgb(), Program.Ui(() => ((Bitmap)il2[0]).GetPixel(3, 2).ToArgb()));
            }
        }
    }
}
