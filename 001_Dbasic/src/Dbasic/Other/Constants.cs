/*
 * Flag constants, each using one bit of an int, stepping down one bit at a time, so they can be
 * combined with OR and tested with AND.
 */
using System;

namespace Dbasic.Other
{
	public class CConstants
	{
		/// <summary>
		/// -2147483648 is int.MinValue, bit pattern 0x80000000, the sign bit.
		/// </summary>
		public static readonly int Immediate = -2147483648;
		public static readonly int Assign = 0x40000000;
		public static readonly int Global = 0x20000000;//00100000000000000000000000000000
		public static readonly int Array = 0x10000000;//00010000000000000000000000000000
		public static readonly int GlobalParameter = 0x8000000;//00001000000000000000000000000000
		public static readonly int Condition = 0x4000000;//00000100000000000000000000000000
		public static readonly int ConditionOpener = 0x2000000;//00000010000000000000000000000000

		
		public CConstants()
		{

		}	       
	}
}
