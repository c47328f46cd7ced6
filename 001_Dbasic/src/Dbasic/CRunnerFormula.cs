using System;

namespace Dbasic
{
	public partial class CRunner
	{
		//replays one step of a formula that calcFormula stored in alFmla
		private void calcSolvedBinOpr(int a, int opr, int b, double[] sNum)
		{
			// The result overwrites slot a, so later steps that read slot a see the combined
			// value.
			sNum[a] = calcOpr(sNum[a], opr, sNum[b]);
		}

		//one operator of a formula (the numbers of CvrtOprToInt), for calcBinOpr and calcSolvedBinOpr
		private static double calcOpr(double a, int opr, double b)
		{
			switch (opr)
			{
				case 1://+
					return a + b;
				case 2://-
					return a - b;
				case 3://*
					return a * b;
				case 4:// /
					return a / b;
				case 5://^
					return Math.Pow(a, b);
				// F multiplies a by ten to the power b, so 2 F 3 gives 2000; f uses the negative
				// exponent, so 2 f 3 gives about 0.002.
				case 15://F
					return a * Math.Pow(10, b);
				case 16://f
					return a * Math.Pow(10, -b);
				case 17://m
					return a % b;
				// Any other code returns a unchanged instead of failing.
				default:
					return a;
			}
		}
	}
}
