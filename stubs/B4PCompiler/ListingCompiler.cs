// B4PCompiler: a plain stand-in for the Basic4ppc IDE's compile step. It writes the compiled program that
// CBuildDesigner.OpenCompiled3 (001_Dbasic/src/Dbasic/CBuildDesigner.cs) reads, from a listing of words.
// It does NOT parse Basic: every word, flag, level and goto record is written out in the listing.
//
// Listing format (UTF-8, one directive per line; blank lines and lines starting with # are ignored; a # inside
// a token is not a comment). Tokens are separated by spaces; "a b" quotes a value, with \" and \\ escapes.
//   version 5.00                       optional, default 5.00
//   screen W H                         optional, default 238 268
//   > WORD WORD ...                    program line; lines are numbered 1,2,3... in order (line number = index)
//   >@tag WORD ...                     same, tagged: a LINE below may be written @tag
//   goto ID place LINE WORD            record 3 (Int32 3, line, word)
//   goto ID branches TEXT LINE WORD [TEXT LINE WORD ...]
//                                      record 1 (Int32 1, Int32 N = 2 x pairs, then per pair: string, line, word)
//   design CODE FIELD ...              designer record: Int32 CODE, then the fields in order. CODE: a number or
//                                      form=1 panel menu button textbox combo listbox radiobtn checkbox image
//                                      label=11 timer opendialog savedialog datetime numupdown imagelist arraylist
//                                      imagebutton table=20. FIELD: s:TEXT (string) i:N (Int32) l:N (Int64)
//                                      f:N (Single) b:0|1|true|false (bool byte) c:N | c:#AARRGGBB | c:#RRGGBB
//                                      (colour as ARGB Int32, #RRGGBB is opaque)
//   object NAME:CLASS                  appended to the objects text as "NAME:CLASS\r\n"
//   library FILE.dll                   library file name
//   icon PATH                          .ico file (relative to the listing's folder); without it, icon byte 0
// Goto records are written in listing order; record indexes in alGotoWords are computed as DecompileAlGotoWords
// builds it (entry 0 null; record 3 adds 1 entry, record 1 adds 1 + N; a record's index is its first entry).
// Subs and labels come from the program lines: a line whose word 0 is G:sub defines sub word1.Value.ToLower()
// at (line, 1); a line of exactly one L word defines label word0.Value (as written) at (line, 0).
//
// WORD = TYPE[MODS]:VALUE. TYPE: K KeyWord(1) O Operator(2) S SubCall(3) T String(4) V Variable(5) C Control(6)
//   P Property(7) G General(8) N Number(9) L Label(10). For K the VALUE is the index in CRunner.keyWords or its
//   class name less "Ckw" in lower case (K:if=1, K:for=5, K:msgbox=108, K:cppc=114, K:let=121); it goes into
//   the KeyWord field and no Value is written. MODS, comma-separated, OR-ed into KeyWord: imm (Immediate),
//   asg (Assign), glob (Global), arr (Array), gp (GlobalParameter), cond (Condition), open (ConditionOpener);
//   kw=N adds N to KeyWord; lvl=N or lvl=@ID (index of goto record ID) sets Level (default 0).
//
// Which words to use (read from RunCode, StartSub and the control classes; mostly only .Value is looked at):
//   sub header: G:sub V[kw=-P]:name V:param ...  (P = number of params; the name's type is never read)
//   sub end: G:"end sub" (StartSub checks Value == "end sub"); block words are lower-case G words.
//   control: C:name in lower case (htControls key), then G:. and P:property in lower case. A control that
//   starts a statement followed by "=" or "(" gets asg (the class skips that word): C[asg]:label1 G:. P:text
//   G:= T[imm]:Clicked; a bare method like C:form1 G:. P:show takes no asg. A lone T/N/V that is a whole
//   expression gets imm. Comparisons are G[cond]:= etc. A sub call is S:name (lower case).
//   Designer: a control's parent (first s: field) must be written in lower case (htControls[parent] is not
//   lower-cased), font sizes must be > 0 (new Font), and colours should be opaque (a Form rejects alpha < 255).
//
// Usage: B4PCompiler.exe LISTING OUTPUT   (exit code 1 and a message naming the listing line on an error)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace B4PCompiler
{
    public static class ListingCompiler
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const string Types = "-KOSTVCPGNL";
        static readonly string[] KeyWordNames = ("- if select while until for do dim - exit sin cos tan addbutton " +
            "addtextbox addform addcombo addlistbox addpanel addradiobtn addcheckbox addimage addlabel addtimer round " +
            "return goto doevents strlength strreplace strindexof strinsert strremove strat strtolower strtoupper " +
            "substring fileopen fileread filereadtoend filewrite fileclose fileexist fileput fileget filedel filecopy " +
            "filename filedirname filesize appclose asin acos atan log ln int max min abs rnd times timem timeh date " +
            "datenow dateformat dateparse dateadd dateyear datemonth dateday datedayofyear datedayofweek timehour " +
            "timeminute timesecond dated datem datey time timeformat timeparse timeadd sound waitcursor chr asc format " +
            "control addevent sender isnumber isdigit isletter ispunctuation not shell settransparentcolor sip " +
            "errorlabel sqrt filegetbyte fileputbyte filesearch dirsearch apppath strcompare msgbox addarraylist " +
            "addimagelist direxist dircreate dirdel cppc addobject rgb arraylen b4pobject arraycopy isnull let sleep " +
            "strsplit").Split(' ');
        static readonly string[] DesignNames = ("- form panel menu button textbox combo listbox radiobtn checkbox image " +
            "label timer opendialog savedialog datetime numupdown imagelist arraylist imagebutton table").Split(' ');
        static readonly string[] FlagNames = { "imm", "asg", "glob", "arr", "gp", "cond", "open" };
        static readonly int[] FlagBits = { int.MinValue, 0x40000000, 0x20000000, 0x10000000, 0x8000000, 0x4000000, 0x2000000 };

        class PWord { public byte Type; public int KeyWord, Level, Src; public string Value, LevelRef; }
        class Place { public string Name, LineTok; public int Word, Src; }

        static FormatException Err(int src, string msg) { return new FormatException("line " + src + ": " + msg); }

        public static byte[] Compile(string listing) { return Compile(listing, null); }

        public static byte[] Compile(string listing, string baseDir)
        {
            string version = "5.00", iconPath = null;
            int screenW = 238, screenH = 268, iconSrc = 0, gotoIndex = 1;
            var lines = new List<List<PWord>>();
            var tags = new Dictionary<string, int>();
            var labels = new List<Place>();
            var subs = new List<Place>();
            var names = new HashSet<string>();
            var gotoIds = new Dictionary<string, int>();
            var gotos = new List<List<Place>>();   // a record 3 is one Place with a null Name
            var libs = new List<string>();
            var objects = new StringBuilder();
            var dms = new MemoryStream();
            var design = new BinaryWriter(dms, new UTF8Encoding(false));

            string[] text = listing.Replace("\r\n", "\n").Split('\n');
            for (int n = 0; n < text.Length; n++)
            {
                int src = n + 1;
                string trimmed = text[n].Trim().TrimStart('\uFEFF');
                if (trimmed.Length == 0 || trimmed[0] == '#') continue;
                List<string> t = Tokens(trimmed, src);
                string d = t[0];
                if (d[0] == '>')
                {
                    var words = new List<PWord>();
                    for (int i = 1; i < t.Count; i++) words.Add(ParseWord(t[i], src));
                    lines.Add(words);
                    int ln = lines.Count;
                    if (d.Length > 1)
                    {
                        if (d[1] != '@' || d.Length < 3) throw Err(src, "bad line tag '" + d + "'");
                        if (tags.ContainsKey(d.Substring(2))) throw Err(src, "duplicate tag " + d.Substring(1));
                        tags[d.Substring(2)] = ln;
                    }
                    if (words.Count >= 2 && words[0].Type == 8 && words[0].Value == "sub")
                    {
                        string name = words[1].Value.ToLowerInvariant();
                        if (!names.Add("s " + name)) throw Err(src, "duplicate sub " + name);
                        subs.Add(new Place { Name = name, LineTok = ln.ToString(Inv), Word = 1, Src = src });
                    }
                    else if (words.Count == 1 && words[0].Type == 10)
                    {
                        if (!names.Add("l " + words[0].Value)) throw Err(src, "duplicate label " + words[0].Value);
                        labels.Add(new Place { Name = words[0].Value, LineTok = ln.ToString(Inv), Word = 0, Src = src });
                    }
                    continue;
                }
                switch (d)
                {
                    case "version": Need(t, 2, src); version = Unquote(t[1], src); break;
                    case "screen": Need(t, 3, src); screenW = Int(t[1], src); screenH = Int(t[2], src); break;
                    case "object":
                        Need(t, 2, src);
                        if (t[1].IndexOf(':') < 1) throw Err(src, "object needs NAME:CLASS");
                        objects.Append(t[1]).Append("\r\n");
                        break;
                    case "library": Need(t, 2, src); libs.Add(Unquote(t[1], src)); break;
                    case "icon": Need(t, 2, src); iconPath = Unquote(t[1], src); iconSrc = src; break;
                    case "goto":
                        if (t.Count < 3 || gotoIds.ContainsKey(t[1])) throw Err(src, "goto needs a new ID and a kind");
                        var rec = new List<Place>();
                        if (t[2] == "place")
                        {
                            Need(t, 5, src);
                            rec.Add(new Place { LineTok = t[3], Word = Int(t[4], src), Src = src });
                        }
                        else if (t[2] == "branches")
                        {
                            if (t.Count < 6 || (t.Count - 3) % 3 != 0) throw Err(src, "branches needs TEXT LINE WORD triples");
                            for (int i = 3; i < t.Count; i += 3)
                                rec.Add(new Place { Name = Unquote(t[i], src), LineTok = t[i + 1], Word = Int(t[i + 2], src), Src = src });
                        }
                        else throw Err(src, "goto kind must be place or branches");
                        gotoIds[t[1]] = gotoIndex;
                        gotoIndex += rec[0].Name == null ? 1 : 1 + 2 * rec.Count;
                        gotos.Add(rec);
                        break;
                    case "design":
                        if (t.Count < 2) throw Err(src, "design needs a CODE");
                        int code = Array.IndexOf(DesignNames, t[1].ToLowerInvariant());
                        design.Write(code > 0 ? code : Int(t[1], src));
                        for (int i = 2; i < t.Count; i++) WriteField(design, t[i], src);
                        break;
                    default: throw Err(src, "unknown directive '" + d + "'");
                }
            }
            design.Write(999);

            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms, new UTF8Encoding(false));
            bw.Write(version); bw.Write(screenW); bw.Write(screenH);
            foreach (var table in new[] { labels, subs })
            {
                bw.Write(table.Count);
                foreach (Place p in table) { bw.Write(p.Name); bw.Write(LineOf(p, tags, lines.Count)); bw.Write(p.Word); }
            }
            bw.Write(lines.Count);
            for (int i = 0; i < lines.Count; i++)
            {
                bw.Write(i + 1); bw.Write(lines[i].Count);
                foreach (PWord w in lines[i])
                {
                    int level = w.Level;
                    if (w.LevelRef != null && !gotoIds.TryGetValue(w.LevelRef, out level))
                        throw Err(w.Src, "unknown goto ID @" + w.LevelRef);
                    bw.Write(w.Type); bw.Write(w.KeyWord); bw.Write(level);
                    if (w.Type != 1) bw.Write(w.Value);
                }
            }
            byte[] designBytes = dms.ToArray();
            bw.Write((long)designBytes.Length + 8);
            bw.Write(designBytes);
            foreach (List<Place> rec in gotos)
            {
                if (rec[0].Name == null) { bw.Write(3); bw.Write(LineOf(rec[0], tags, lines.Count)); bw.Write(rec[0].Word); continue; }
                bw.Write(1); bw.Write(2 * rec.Count);
                foreach (Place p in rec) { bw.Write(p.Name); bw.Write(LineOf(p, tags, lines.Count)); bw.Write(p.Word); }
            }
            bw.Write(888);
            bw.Write(objects.ToString());
            bw.Write(libs.Count);
            foreach (string lib in libs) bw.Write(lib);
            if (iconPath == null) bw.Write((byte)0);
            else
            {
                byte[] ico;
                try { ico = File.ReadAllBytes(baseDir == null ? iconPath : Path.Combine(baseDir, iconPath)); }
                catch (Exception e) { throw Err(iconSrc, "cannot read icon: " + e.Message); }
                bw.Write((byte)1); bw.Write((long)ico.Length); bw.Write(ico);
            }
            bw.Flush();
            return ms.ToArray();
        }

        static List<string> Tokens(string s, int src)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quoted)
                {
                    sb.Append(c);
                    if (c == '\\' && i + 1 < s.Length) sb.Append(s[++i]);
                    else if (c == '"') quoted = false;
                }
                else if (char.IsWhiteSpace(c)) { if (sb.Length > 0) { list.Add(sb.ToString()); sb.Clear(); } }
                else { sb.Append(c); quoted = c == '"'; }
            }
            if (quoted) throw Err(src, "unterminated quote");
            if (sb.Length > 0) list.Add(sb.ToString());
            return list;
        }

        static string Unquote(string v, int src)
        {
            if (v.Length == 0 || v[0] != '"')
            {
                if (v.IndexOf('"') >= 0) throw Err(src, "a value with a quote must be quoted as a whole: " + v);
                return v;
            }
            var sb = new StringBuilder();
            for (int i = 1; i < v.Length; i++)
            {
                if (v[i] == '\\' && i + 1 < v.Length) sb.Append(v[++i]);
                else if (v[i] == '"') { if (i != v.Length - 1) throw Err(src, "text after closing quote: " + v); return sb.ToString(); }
                else sb.Append(v[i]);
            }
            throw Err(src, "unterminated quote: " + v);
        }

        static PWord ParseWord(string tok, int src)
        {
            int type = tok.Length > 1 ? Types.IndexOf(tok[0]) : -1;
            if (type < 1) throw Err(src, "bad word type in '" + tok + "'");
            var w = new PWord { Type = (byte)type, Src = src };
            int p = 1, flags = 0, add = 0;
            if (tok[1] == '[')
            {
                p = tok.IndexOf(']');
                if (p < 0) throw Err(src, "missing ']' in '" + tok + "'");
                foreach (string raw in tok.Substring(2, p - 2).Split(','))
                {
                    string m = raw.Trim();
                    int f = Array.IndexOf(FlagNames, m);
                    if (f >= 0) flags |= FlagBits[f];
                    else if (m.StartsWith("kw=")) add += Int(m.Substring(3), src);
                    else if (m.StartsWith("lvl=@")) w.LevelRef = m.Substring(5);
                    else if (m.StartsWith("lvl=")) w.Level = Int(m.Substring(4), src);
                    else if (m.Length > 0) throw Err(src, "unknown modifier '" + m + "' in '" + tok + "'");
                }
                p++;
            }
            if (p >= tok.Length || tok[p] != ':') throw Err(src, "missing ':' in '" + tok + "'");
            w.Value = Unquote(tok.Substring(p + 1), src);
            if (type == 1)
            {
                int k;
                if (!int.TryParse(w.Value, NumberStyles.Integer, Inv, out k))
                {
                    k = Array.IndexOf(KeyWordNames, w.Value.ToLowerInvariant());
                    if (k < 1 || k == 8) throw Err(src, "unknown keyword '" + w.Value + "'");
                }
                add += k;
                w.Value = "";
            }
            w.KeyWord = add | flags;
            return w;
        }

        static void WriteField(BinaryWriter bw, string tok, int src)
        {
            if (tok.Length < 2 || tok[1] != ':') throw Err(src, "bad field '" + tok + "'");
            string v = Unquote(tok.Substring(2), src);
            try
            {
                switch (tok[0])
                {
                    case 's': bw.Write(v); break;
                    case 'i': bw.Write(int.Parse(v, NumberStyles.Integer, Inv)); break;
                    case 'l': bw.Write(long.Parse(v, NumberStyles.Integer, Inv)); break;
                    case 'f': bw.Write(float.Parse(v, NumberStyles.Float, Inv)); break;
                    case 'b':
                        if (v == "1" || v.ToLowerInvariant() == "true") bw.Write(true);
                        else if (v == "0" || v.ToLowerInvariant() == "false") bw.Write(false);
                        else throw new FormatException("not a bool");
                        break;
                    case 'c':
                        if (v.StartsWith("#") && (v.Length == 7 || v.Length == 9))
                            bw.Write(unchecked((int)(uint.Parse(v.Substring(1), NumberStyles.HexNumber, Inv) | (v.Length == 7 ? 0xFF000000u : 0u))));
                        else bw.Write(unchecked((int)long.Parse(v, NumberStyles.Integer, Inv)));
                        break;
                    default: throw Err(src, "unknown field type in '" + tok + "'");
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                if (e.Message.StartsWith("line ")) throw;
                throw Err(src, "bad field '" + tok + "'");
            }
        }

        static int LineOf(Place p, Dictionary<string, int> tags, int count)
        {
            int line;
            if (p.LineTok.StartsWith("@"))
            {
                if (!tags.TryGetValue(p.LineTok.Substring(1), out line)) throw Err(p.Src, "unknown tag " + p.LineTok);
            }
            else if (!int.TryParse(p.LineTok, NumberStyles.Integer, Inv, out line)) throw Err(p.Src, "bad LINE '" + p.LineTok + "'");
            if (line < 1 || line > count) throw Err(p.Src, "LINE " + p.LineTok + " is not a program line (1.." + count + ")");
            return line;
        }

        static int Int(string s, int src)
        {
            int v;
            if (!int.TryParse(s, NumberStyles.Integer, Inv, out v)) throw Err(src, "not a number: '" + s + "'");
            return v;
        }

        static void Need(List<string> t, int count, int src)
        {
            if (t.Count != count) throw Err(src, "'" + t[0] + "' takes " + (count - 1) + " argument(s)");
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: B4PCompiler.exe LISTING OUTPUT");
                Environment.ExitCode = 2;
                return;
            }
            try
            {
                string listing = File.ReadAllText(args[0], Encoding.UTF8);
                string dir = Path.GetDirectoryName(Path.GetFullPath(args[0]));
                File.WriteAllBytes(args[1], Compile(listing, dir));
            }
            catch (Exception e) when (e is FormatException || e is IOException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine(args[0] + ": " + e.Message);
                Environment.ExitCode = 1;
            }
        }
    }
}
