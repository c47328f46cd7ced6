/*
 * Implements a file-listing keyword. The first argument names a list control whose wrapped object
 * is an ArrayList. The second is a folder relative to the program directory, and an optional third
 * is a search pattern. Every matching file path is appended to that list, and the number of paths
 * found is returned as a string.
 */
using System;
using System.Collections;
using System.IO;

using Dbasic;
using Dbasic.Controls;
using System.Windows.Forms;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileSearch : CkeyWords
    {
        public CkwFileSearch(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            //FileSearch list","*.png
            place.WordI++;
            Word word = this.CRunner.nextWord(true,ref place);
            // Control names are looked up lower-cased with the runner's culture, so the name's
            // case in the script does not matter.
            string lname = word.Value.ToLower(CRunner.cul);
            WrapControl wc = (WrapControl)this.CRunner.htControls[lname];
            ArrayList al = (ArrayList)wc.control;
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place,true,true,ref locals);
            place = rr.place;
            string path = rr.vString;
            word = this.CRunner.nextWord(true,ref place);
            string[] names;
            // A comma after the folder means a pattern follows; without one, every file in the
            // folder is listed.
            if (word.Value == ",")
            {
                rr = this.CRunner.RunCode(place, true, true, ref locals);
                place = rr.place;
                place.WordI++;
                names = Directory.GetFiles(Path.Combine(CRunner.b4pDir, path), rr.vString);
            }
            else
            {
                names = Directory.GetFiles(Path.Combine(CRunner.b4pDir, path));
            }
            foreach (string name in names)
            {
                // Paths are added after whatever the list already holds; earlier entries are not
                // cleared.
                al.Add(name);
            }
            return new MethodReturn(place, names.Length.ToString(CRunner.cul), 0);
        }
    }
}
