/*
 * Declares variables and arrays for a Dim statement, working through a comma-separated list of
 * names until the statement ends. A bare name becomes a local in locals.Reg with an empty string
 * value. A name followed by sizes becomes an array of one to three dimensions in
 * CRunner.globals.Arrays. Arrays hold strings by default; an As clause picks a System type
 * instead, and the array is built with Array.CreateInstance.
 */
using System;

namespace Dbasic.KeyWords
{
    public class CkwDim : CkeyWords
    {
        public CkwDim(CRunner CRunner) : base(CRunner){}
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            Word nameWord;
            string varName;
            int arraySize1 = 0;
            RunReturn returnValue;
            // Each pass handles one declared name; the loop ends when CheckNextWord finds nothing
            // more in the statement.
            while (true)
            {
                nameWord = CRunner.nextWord(true, ref place);
                varName = nameWord.Value;
                if (!CRunner.CheckNextWord(place))
                {
                    locals.Reg.Add(varName, "");
                    break;
                }
                // A comma right after the name means a plain variable with more names still to
                // come.
                if (CRunner.nextWord(true, ref place).Value == ",")
                {
                    locals.Reg.Add(varName, "");
                    continue;
                }
                int dimensions = 1, arraySize2 = 0, arraySize3 = 0;
                // Any existing array with this name is removed first, so declaring it again
                // replaces the old array and its contents.
                CRunner.globals.Arrays.Remove(varName);
                returnValue = CRunner.RunCode(place, false, true, ref locals);
                place = returnValue.place;
                // Sizes are element counts truncated to int: a size of 3 gives indexes 0 to 2, and
                // 3.5 also gives 3 elements.
                arraySize1 = (int) returnValue.vDouble;
                // Each further comma adds a dimension, up to three; for example, sizes 2, 5 yield
                // a 2 by 5 array.
                if (CRunner.nextWord(true, ref place).Value == ",")
                {
                    dimensions = dimensions + 1;
                    returnValue = CRunner.RunCode(place, false, true, ref locals);
                    place = returnValue.place;
                    arraySize2 = (int) returnValue.vDouble;
                    if (CRunner.nextWord(true, ref place).Value == ",")
                    {
                        dimensions = dimensions + 1;
                        returnValue = CRunner.RunCode(place, false, true, ref locals);
                        place = returnValue.place;
                        arraySize3 = (int) returnValue.vDouble;
                        place.WordI++;
                    }
                }
                // Nothing follows the sizes, so this was the last name and a string array is
                // created.
                if (!CRunner.CheckNextWord(place))
                {
                    switch (dimensions)
                    {
                        case 1:
                            CRunner.globals.Arrays.Add(varName, new string[arraySize1]);
                            break;
                        case 2:
                            CRunner.globals.Arrays.Add(varName, new string[arraySize1, arraySize2]);
                            break;
                        case 3:
                            CRunner.globals.Arrays.Add(varName, new string[arraySize1, arraySize2, arraySize3]);
                            break;
                    }
                    break;
                }
                if (CRunner.nextWord(true, ref place).Value == "as")
                {
                    string typeName = CRunner.nextWord(true, ref place).Value;
                    // The type name is re-cased so that int32 or INT32 both become Int32, which
                    // forms System.Int32 for Type.GetType.
                    typeName = typeName[0].ToString().ToUpper(CRunner.cul) + typeName.Substring(1).ToLower(CRunner.cul);
                    int[] arrayDims = null;
                    switch (dimensions)
                    {
                        case 1:
                            arrayDims = new[] { arraySize1 };
                            break;
                        case 2:
                            arrayDims = new[] { arraySize1, arraySize2 };
                            break;
                        case 3:
                            arrayDims = new[] { arraySize1, arraySize2, arraySize3 };
                            break;
                    }
                    Type arrayType = Type.GetType("System." + typeName);
                    // Array.CreateInstance builds an array of that element type with the collected
                    // lengths; for example, Double with lengths {4} gives a double array of 4
                    // zeros.
                    Array tmpArray = Array.CreateInstance(arrayType, arrayDims);
                    CRunner.globals.Arrays.Add(varName, tmpArray);
                    if (!CRunner.CheckNextWord(place))
                    {
                        break;
                    }
                    // Steps over the separator before the next name.
                    place.WordI++;
                }
                else
                {
                    // Without As, the word just read was the separator, so a string array is
                    // created and the loop moves on to the next name.
                    switch (dimensions)
                    {
                        case 1:
                            CRunner.globals.Arrays.Add(varName, new string[arraySize1]);
                            break;
                        case 2:
                            CRunner.globals.Arrays.Add(varName, new string[arraySize1, arraySize2]);
                            break;
                        case 3:
                            CRunner.globals.Arrays.Add(varName, new string[arraySize1, arraySize2, arraySize3]);
                            break;
                    }
                }
            }
            return new MethodReturn(place);
        }
    }
}
