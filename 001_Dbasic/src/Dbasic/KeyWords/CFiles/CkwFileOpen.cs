/*
 * Opens a named file connection under CRunner.b4pDir and registers its stream in
 * CRunner.htStreams, where FileRead, FileGet, FilePut and FileClose find it by that name. The
 * first word is the connection name, then the file path expression, then a mode code. Code 0 opens
 * for reading, 1 for writing and 2 for random access. The reader and writer modes accept trailing
 * options that switch the text encoding from UTF-8 to ASCII, and the writer can also append.
 */
using System;
using System.IO;
using System.Text;
using Dbasic.Other;
namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileOpen : CkeyWords
    {
        public CkwFileOpen(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue;
            Word nameWord = CRunner.nextWord(true, ref place);
            // The connection name must be a plain variable word, since it is used verbatim as the
            // htStreams key.
            if (nameWord.wordType != Word.WordType.Variable) CRunner.ThrowError("Invalid Connection Name.", place.LineI);
            string fileIO = nameWord.Value;
            place.WordI++;
            returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            string fileAddress = returnValue.vString;
            place.WordI++;
            Word codeWord = CRunner.nextWord(true, ref place);
            string ioCode = codeWord.Value;
            // Relative paths need a base folder, so a program that has not been saved has an empty
            // b4pDir and cannot open files.
            if (CRunner.b4pDir == "") CRunner.ThrowError("Source Code must be saved before using FileOpen.", place.LineI);
            // A name stays taken until FileClose removes it.
            if (CRunner.htStreams.Contains(fileIO)) CRunner.ThrowError("Connection name is already open.", place.LineI);
            Encoding ae = Encoding.UTF8;
            // A code other than 0, 1 or 2 registers nothing, and the statement still returns
            // normally.
            switch (ioCode)
            {
                case "0": // Reader

                    codeWord = CRunner.nextWord(true, ref place);
                    if (codeWord.Value == ",")
                    {
                        place.WordI++;
                        codeWord = CRunner.nextWord(true, ref place);
                        // The encoding option is matched without regard to case, and any word
                        // other than cascii keeps UTF-8.
                        if (codeWord.Value.ToLower(CRunner.cul) == "cascii") ae = Encoding.ASCII;
                        place.WordI++;
                    }

                    CRunner.htStreams.Add(fileIO, new CStreamReader(Path.Combine(CRunner.b4pDir, fileAddress), ae));
                    break;
                case "1": // writer
                    {
                        bool blnAppend = false;
                        codeWord = CRunner.nextWord(true, ref place);
                        if (codeWord.Value == ",")
                        {
                            codeWord = CRunner.nextWord(true, ref place);
                            // This is compared with the exact lowercase cappend; after it, another
                            // comma followed by cascii selects ASCII.
                            switch (codeWord.Value)
                            {
                                case "cappend":
                                    blnAppend = true;
                                    codeWord = CRunner.nextWord(true, ref place);
                                    if (codeWord.Value == ",")
                                    {
                                        codeWord = CRunner.nextWord(true, ref place);
                                        if (codeWord.Value.ToLower(CRunner.cul) == "cascii")
                                        {
                                            ae = Encoding.ASCII;
                                            place.WordI++;
                                        }
                                    }
                                    break;
                                // A second comma here means the append slot was left empty, so the
                                // next word is taken as the encoding option.
                                case ",":
                                    codeWord = CRunner.nextWord(true, ref place);
                                    if (codeWord.Value.ToLower(CRunner.cul) == "cascii") ae = Encoding.ASCII;
                                    place.WordI++;
                                    break;
                            }
                        }
                        CRunner.htStreams.Add(fileIO, new CStreamWriter(Path.Combine(CRunner.b4pDir, fileAddress), blnAppend, ae));
                        break;
                    }
                case "2": // random
                    // Random mode opens or creates the file for reading and writing and takes no
                    // options. FileGet and FilePut encode text with CRunner.ae instead.
                    CRunner.htStreams.Add(fileIO, new CStreamRandom(Path.Combine(CRunner.b4pDir, fileAddress), FileMode.OpenOrCreate, FileAccess.ReadWrite));
                    place.WordI++;
                    break;
            }
            return new MethodReturn(place);
        }
    }
}
