using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
    public class LibraryTests
    {
        // The program's own library for what SpeechLibDesktop lacks: constructor arguments, fields,
        // control and ArrayList arguments. Compiled into the program's folder as Tally.dll.
        const string TallySource = @"
using System; using System.Collections; using System.Windows.Forms;
public class Tally : IDisposable
{
    public int Total;
    public string Owner = """";
    Control shown;
    public Tally() { }
    public Tally(int start, string owner) { Total = start; Owner = owner; }
    public int Add(int n) { Total += n; return Total; }
    public double Scale { get; set; }
    public bool Big { get { return Total > 12; } }
    public string Put(Control c, string text) { shown = c; c.Text = text; return c.GetType().Name; }
    public string Join(ArrayList items, string sep) { return string.Join(sep, (string[])items.ToArray(typeof(string))); }
    public void Dispose() { if (shown != null) shown.Text += "" (disposed)""; }
}";

        static Program WithTally()
        {
            Program p = new Program();
            CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll" },
                Path.Combine(p.dir, "Tally.dll"));
            CompilerResults cr = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(cp, TallySource);
            Assert.False(cr.Errors.HasErrors, string.Join("\n", cr.Errors.Cast<CompilerError>()));
            return p;
        }

        const string Form = @"
design form s:form1 s:Lib s:"""" c:#FFFFFF
design label s:form1 s:label1 i:20 i:30 i:190 i:24 s:"""" c:#FFFFFF c:#000000 b:1 b:1 f:9
";

        [Fact]
        public void ProgramCreatesLibraryObjectsCallsThemAndDisposesThem()
        {
            string listing = Form + @"
library Tally.dll
object t1:Tally
# Sub App_Start
> G:sub V:app_start
#   Form1.Show
> C:form1 G:. P:show
#   t1.New2(10, ""Ann"")
> C[asg]:t1 G:. P:new2 G:( N[imm]:10 G:, T[imm]:Ann G:)
#   AddObject(""t2"", ""Tally"") : t2.New1
> K:addobject G:( T[imm]:t2 G:, T[imm]:Tally G:)
> C:t2 G:. P:new1
#   t2.Total = t1.Add(5)
> C[asg]:t2 G:. P:total G:= C:t1 G:. P:add G:( N[imm]:5 G:)
#   sum = t2.Total + t1.Total
> V[asg,glob]:sum G:= C:t2 G:. P:total O:+ C:t1 G:. P:total
#   owner = t1.Owner
> V[asg,glob]:owner G:= C:t1 G:. P:owner
#   t1.Scale = 2.5 : scaled = t1.Scale * 2 : big = t1.Big
> C[asg]:t1 G:. P:scale G:= N[imm]:2.5
> V[asg,glob]:scaled G:= C:t1 G:. P:scale O:* N:2
> V[asg,glob]:big G:= C:t1 G:. P:big
#   kind = t2.Put(""Label1"", ""from the lib"")
> V[asg,glob]:kind G:= C:t2 G:. P:put G:( T[imm]:Label1 G:, T[imm]:""from the lib"" G:)
#   AddArrayList(""names"") : names.Add(""Ann"") : names.Add(""Bob"")
> K:addarraylist G:( T[imm]:names G:)
> C[asg]:names G:. P:add G:( T[imm]:Ann G:)
> C[asg]:names G:. P:add G:( T[imm]:Bob G:)
#   joined = t1.Join(""names"", "" + "")
> V[asg,glob]:joined G:= C:t1 G:. P:join G:( T[imm]:names G:, T[imm]:"" + "" G:)
#   t2.Dispose
> C:t2 G:. P:dispose
> G:""end sub""
";
            using (Program p = WithTally())
            {
                p.Start(listing);
                Assert.Equal("30", p.Global("sum"));
                Assert.Equal("Ann", p.Global("owner"));
                Assert.Equal("5", p.Global("scaled"));
                Assert.Equal("true", p.Global("big"));
                Assert.Equal("CEnhancedLabel", p.Global("kind"));
                Assert.Equal("Ann + Bob", p.Global("joined"));
                Assert.Equal("from the lib (disposed)", p.Control<CEnhancedLabel>("label1").Text);
                Assert.False(p.cr.htControls.Contains("t2"));
            }
        }
    }
}
