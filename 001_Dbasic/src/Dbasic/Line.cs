/*
 * Shared data types: a program Line with its number, text and word list; the interpreter's
 * CException; and NUMtype, which holds a value with two integer fields.
 */
using System;
using System.Collections;

namespace Dbasic
{
    public class Line
    {
        public int number;
        public string text;
        public ArrayList words;
    }

    public class CException : Exception
    {
        public CException(string message) : base(message)
        {
        }
    }

    public struct NUMtype
    {
        public double val;
        public int pri;
        public int owned;
    }
}
