/*
 * Small value types that the interpreter passes between its steps: a position in the program, the
 * results of evaluating code and of control property calls, a control together with its handler,
 * local tables and typed constants. Because they are structs, assigning one copies its fields, so
 * a changed Place must be handed back explicitly, as RunReturn and MethodReturn do.
 */
using System;

namespace Dbasic
{
    /// <summary>
    /// A position in the program, given as a line index and a word index within that line.
    /// </summary>
    public struct Place
    {
        public int LineI, WordI;

        public Place(int lineI, int wordI)
        {
            LineI = lineI;
            WordI = wordI;
        }
    }

    /// <summary>
    /// Result of running code: the place to continue from, the value as a string and as a double,
    /// and a Word.
    /// </summary>
    public struct RunReturn
    {
        public Place place;
        public string vString;
        public double vDouble;
        public Word word;

        public RunReturn(Place place, string vString, double vDouble, Word word)
        {
            this.place = place;
            this.vString = vString;
            this.vDouble = vDouble;
            this.word = word;
        }
    }

    /// <summary>
    /// Result of a control property call: the place to continue from and an optional string value.
    /// </summary>
    public struct MethodReturn
    {
        public Place place;
        public string vString;

        public MethodReturn(Place place, string vString, double vDouble)
        {
            this.place = place;
            this.vString = vString;
        }

        public MethodReturn(Place place, string vString)
        {
            this.place = place;
            this.vString = vString;
        }

        /// <summary>
        /// Used when there is no value to return, for example after an assignment.
        /// </summary>
        public MethodReturn(Place place)
        {
            this.place = place;
            vString = null;
        }
    }

    /// <summary>
    /// Pairs the control object with the CControls instance that handles its properties, so a
    /// lookup by name yields both.
    /// </summary>
    public struct WrapControl
    {
        public Object control;
        public Controls.CControls cControl;

        public WrapControl(Object control, Controls.CControls cControl)
        {
            this.control = control;
            this.cControl = cControl;
        }
    }

    /// <summary>
    /// The two hashtables that hold the locals of the current scope.
    /// </summary>
    public struct Locals
    {
        public System.Collections.Hashtable Arrays;
        public System.Collections.Hashtable Reg;

        public Locals(System.Collections.Hashtable Arrays, System.Collections.Hashtable Reg)
        {
            this.Arrays = Arrays;
            this.Reg = Reg;
        }
    }

    public struct Constant
    {
        public string Value;
        public Word.WordType wordType;

        public Constant(string Value, Word.WordType wordType)
        {
            this.Value = Value;
            this.wordType = wordType;
        }
    }
}
