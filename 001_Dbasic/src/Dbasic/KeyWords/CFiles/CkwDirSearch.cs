/*
 * Lists the subdirectories of a folder under CRunner.b4pDir into a list-type control and returns
 * how many it found. The first word names the control, whose wrapped object must be an ArrayList,
 * as the cast requires. The second argument is the folder, and an optional third is a search
 * pattern such as a*.
 */
using System;
using System.IO;
using System.Collections;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwDirSearch : CkeyWords
    {
        public CkwDirSearch(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue;
            Word nameWord = CRunner.nextWord(true, ref place);
            string widgetName = nameWord.Value.ToLower(CRunner.cul);
            WrapControl wc = (WrapControl)CRunner.htControls[widgetName];
            var outputArrayList = (ArrayList) wc.control;
            place.WordI++;
            returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            string dir = returnValue.vString;
            nameWord = CRunner.nextWord(true, ref place);
            string[] dirs;
            if (nameWord.Value == ",")
            {
                returnValue = CRunner.RunCode(place, true, true, ref locals);
                place = returnValue.place;
                place.WordI++;
                dirs = Directory.GetDirectories(Path.Combine(CRunner.b4pDir, dir), returnValue.vString);
            }
            else
            {
                dirs = Directory.GetDirectories(Path.Combine(CRunner.b4pDir, dir));
            }
            // Results are appended, so entries already in the list stay. Each entry is the path
            // that GetDirectories returns, not just the folder name.
            foreach (string item in dirs)
            {
                outputArrayList.Add(item);
            }
            // The count covers only this call's results: finding 3 new folders returns 3, even if
            // the list already held 5 items.
            return new MethodReturn(place, dirs.Length.ToString(CRunner.cul), 0);
        }
    }
}
