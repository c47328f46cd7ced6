/*
 * Sorts values by number: each side's ToString text is parsed as a double using CRunner.cul, so
 * "10" follows "9".
 */
using System;
using System.Collections;

namespace Dbasic.Other
{
	public class CCompareNumbers : IComparer
	{
		public CCompareNumbers()
		{
			
		}
		
		#region IComparer Members

		public int Compare(object x, object y)
		{
			return double.Parse(x.ToString(), CRunner.cul).CompareTo(double.Parse(y.ToString(), CRunner.cul));
		}

		#endregion
	}
}
