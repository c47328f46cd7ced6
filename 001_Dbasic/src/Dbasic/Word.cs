/*
 * Describes one token of a parsed program line: its text, its WordType category, a level and a
 * keyword number. The shorter constructors set KeyWord to 0, and the shortest also sets the type
 * to General.
 */
using System;

namespace Dbasic
{
    public struct Word
    {
        /// <summary>
        /// Members start at 1, so the zero value of a default Word matches no named type.
        /// </summary>
        public enum WordType : byte
        {
            KeyWord = 1,
            Operator = 2,
            SubCall = 3,
            String = 4,
            Variable = 5,
            Control = 6,
            Property = 7,
            General = 8,
            Number = 9,
            Label = 10
        }

        public string Value;

        public WordType wordType;

        public int Level;

        /// <summary>
        /// Stays 0 unless the four-argument constructor is used.
        /// </summary>
        public int KeyWord;

        public Word(WordType type, string Value, int level, int keyWord)
        {
            this.Level = level;
            wordType = type;
            this.Value = Value;
            this.KeyWord = keyWord;
        }

        public Word(WordType type, string Value, int level)
        {
            this.Level = level;
            wordType = type;
            this.Value = Value;
            this.KeyWord = 0;
        }

        public Word(string Value, int level)
        {
            this.Level = level;
            wordType = WordType.General;
            this.Value = Value;
            this.KeyWord = 0;
        }
    }
}
