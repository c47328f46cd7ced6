/*
 * Gives scripts a string list. Each list is an ArrayList stored in CRunner.htControls under a
 * lower-cased name and wrapped with this handler. Lists are created by addArrayList from script
 * code, or by ShortAdd from a designer record. When a script uses a list, Property reads the
 * member word after the list name and evaluates each argument with CRunner.RunCode as a number or
 * a string. It then returns a place moved past the words it used. Every item added, inserted or
 * assigned here is stored as a string.
 */
using System;
using System.Collections;

namespace Dbasic.Controls
{
    public class CArrayList : CControls
    {
        public CArrayList(CRunner CRunner)
            : base(CRunner)
        {
        }
        protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
        {
            // name is used as the htControls key as it stands, so it must already be lower case,
            // as both adders store it.
            WrapControl wrap = (WrapControl)CRunner.htControls[name];
            ArrayList arrayList = (ArrayList)wrap.control;
            // Steps past the list name; the member word that nextWord then yields selects the case
            // below.
            place.WordI++;
            Word word = CRunner.nextWord(true, ref place);
            string key = word.Value;
            // In an assignment, one more word is skipped before any argument is read.
            if (assign) place.WordI++;

            switch (key)
            {
                case "add":
                    word = CRunner.GetWord(place.LineI, place.WordI);
                    // add, insert, removeat and remove each require the current word to be an
                    // opening parenthesis before their argument is evaluated.
                    if (word.Value != "(")
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    RunReturn r = CRunner.RunCode(place, STRING, true, ref locals);
                    place = r.place;
                    // The word after the evaluated argument is skipped, so the returned place lies
                    // past it.
                    place.WordI++;
                    arrayList.Add(r.vString);
                    return new MethodReturn(place);
                case "insert":
                    word = CRunner.GetWord(place.LineI, place.WordI);
                    if (word.Value != "(")
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    r = CRunner.RunCode(place, MATH, true, ref locals);
                    place = r.place;
                    place.WordI++;
                    // The index is evaluated as a number and truncated by the cast, e.g. 2.9 gives
                    // 2; the word between the two arguments is then skipped before the string is
                    // evaluated.
                    int i = (int)r.vDouble;
                    r = CRunner.RunCode(place, STRING, true, ref locals);
                    place = r.place;
                    place.WordI++;
                    arrayList.Insert(i, r.vString);
                    return new MethodReturn(place);
                case "count":
                    // count takes no arguments and returns the item count formatted with
                    // CRunner.cul.
                    return new MethodReturn(place, arrayList.Count.ToString(CRunner.cul), 0);
                case "removeat":
                    word = CRunner.GetWord(place.LineI, place.WordI);
                    if (word.Value != "(")
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    r = CRunner.RunCode(place, MATH, true, ref locals);
                    place = r.place;
                    place.WordI++;
                    // The number is truncated to an index; ArrayList.RemoveAt throws for an index
                    // outside 0 to Count - 1.
                    arrayList.RemoveAt((int)r.vDouble);
                    return new MethodReturn(place);
                case "remove":
                    word = CRunner.GetWord(place.LineI, place.WordI);
                    if (word.Value != "(")
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    r = CRunner.RunCode(place, STRING, true, ref locals);
                    place = r.place;
                    place.WordI++;
                    // Removes the first item equal to the string and does nothing if no item
                    // matches.
                    arrayList.Remove(r.vString);
                    return new MethodReturn(place);
                case "clear":
                    arrayList.Clear();
                    return new MethodReturn(place);
                case "item":
                    // To assign, the index is evaluated, the two words between it and the value
                    // are skipped, and the value is stored as a string. To read, one word is
                    // skipped, the index is evaluated, and the word after it is skipped.
                    if (assign)
                    {
                        r = CRunner.RunCode(place, MATH, true, ref locals);
                        place = r.place;
                        int index = (int)r.vDouble;
                        place.WordI++;
                        place.WordI++;
                        r = CRunner.RunCode(place, STRING, true, ref locals);
                        place = r.place;
                        arrayList[index] = r.vString;
                        return new MethodReturn(place);
                    }
                    else
                    {
                        place.WordI++;
                        r = CRunner.RunCode(place, MATH, true, ref locals);
                        place = r.place;
                        int ii = (int)r.vDouble;
                        place.WordI++;
                        return new MethodReturn(place, arrayList[ii].ToString(), 0);
                    }
                case "indexof":
                    place.WordI++;
                    r = CRunner.RunCode(place, STRING, true, ref locals);
                    place = r.place;
                    string str = r.vString;
                    word = CRunner.nextWord(true, ref place);
                    // With a comma, the two numbers are the first and last index of the range
                    // searched: start 2 and end 5 search 4 items, indexes 2 to 5. IndexOf returns
                    // -1 when nothing matches.
                    if (word.Value == ",")
                    {
                        r = CRunner.RunCode(place, MATH, true, ref locals);
                        place = r.place;
                        int start = (int)r.vDouble;
                        place.WordI++;
                        r = CRunner.RunCode(place, MATH, true, ref locals);
                        place = r.place;
                        place.WordI++;
                        int end = (int)r.vDouble;
                        return new MethodReturn(place, arrayList.IndexOf(str, start, end - start + 1).ToString(CRunner.cul), 0);
                    }
                    else
                    {
                        return new MethodReturn(place, arrayList.IndexOf(str).ToString(CRunner.cul), 0);
                    }
                case "reverse":
                    arrayList.Reverse();
                    return new MethodReturn(place);
                case "sort":
                    r = CRunner.RunCode(place, MATH, true, ref locals);
                    place = r.place;
                    int caseNum = (int)r.vDouble;
                    // The number picks the comparer: 0 is case-sensitive with CRunner.cul, 1 is
                    // case-insensitive, 2 is CCompareNumbers, and any other number leaves the list
                    // unsorted. Each comparer is created on first use and kept on CRunner for
                    // later sorts.
                    switch (caseNum)
                    {
                        case 0:
                            if (CRunner.caseCompare == null)
                                CRunner.caseCompare = new Comparer(CRunner.cul);
                            arrayList.Sort(CRunner.caseCompare);
                            break;
                        case 1:
                            if (CRunner.caseNotCompare == null)
                                CRunner.caseNotCompare = new CaseInsensitiveComparer(CRunner.cul);
                            arrayList.Sort(CRunner.caseNotCompare);
                            break;
                        case 2:
                            if (CRunner.numbersCompare == null)
                                CRunner.numbersCompare = new Other.CCompareNumbers();
                            arrayList.Sort(CRunner.numbersCompare);
                            break;
                    }
                    place.WordI ++;
                    return new MethodReturn(place);
            }
            // An unknown member leaves the list untouched and returns the place as it is.
            return new MethodReturn(place);
        }
        /// <summary>
        /// Lists raise no events, so a request to add one at run time has nothing to hook.
        /// </summary>
        public override void AddRunTimeEvent(object sender, string name)
        {
        }

        /// <summary>
        /// Evaluates the list name as a string, lower-cases it and registers a new empty list under
        /// it; Hashtable.Add throws if the name is already taken.
        /// </summary>
        public MethodReturn addArrayList(Place place, ref Locals locals)
        {
            place.WordI++; 
            string nameArray;
            RunReturn r = CRunner.RunCode(place, STRING, true, ref locals);
            place = r.place;
            nameArray = r.vString.ToLower();
            place.WordI++;
            ArrayList localArrayList = new ArrayList();
            CRunner.htControls.Add(nameArray, new WrapControl(localArrayList,this));
            return new MethodReturn(place);
        }
        /// <summary>
        /// Only the name in the designer record is used, lower-cased, as the key of the new empty
        /// list.
        /// </summary>
        public void ShortAdd(string s)
        {
            ArrayList localArrayList = new ArrayList();
            string formName, name;
            int left, top, width, height;
            CBuildDesigner.ArrayListGetProperties(s, out formName, out name, out left, out top, out width, out height);
            CRunner.htControls.Add(name.ToLower(), new WrapControl(localArrayList, this));
            
        }
    }
}
