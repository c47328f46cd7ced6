/*
 * Deletes a directory named relative to CRunner.b4pDir; an optional second argument, parsed as a
 * Boolean, decides whether its contents are deleted too.
 */
using System;
using System.IO;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwDirDel : CkeyWords
    {
        public CkwDirDel(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            string strValue = returnValue.vString;
            // The default is a non-recursive delete, which fails on a directory that still holds
            // files or subdirectories.
            bool blnValue = false;
            if (CRunner.nextWord(true, ref place).Value == ",")
            {
                returnValue = CRunner.RunCode(place, true, true, ref locals);
                place = returnValue.place;
                // Boolean.Parse accepts only true or false, in any letter case; a value such as 1
                // raises FormatException.
                blnValue = Boolean.Parse(returnValue.vString);
                place.WordI++;
            }
            Directory.Delete(Path.Combine(CRunner.b4pDir, strValue), blnValue);
            return new MethodReturn(place);
        }
    }
}
