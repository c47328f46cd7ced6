/*
 * Closes an open file connection by its name and removes it from CRunner.htStreams, so the same
 * name can be opened again.
 */
using System;
using Dbasic.Other;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileClose : CkeyWords
    {
        public CkwFileClose(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            string fileName = CRunner.nextWord(true, ref place).Value;
            place.WordI++;
            // An unknown or already closed name is ignored rather than reported.
            if (CRunner.htStreams.Contains(fileName))
            {
                ((IStream)CRunner.htStreams[fileName]).Close();
                CRunner.htStreams.Remove(fileName);
                GC.Collect();
            }
            return new MethodReturn(place);
        }
    }
}
