using System;

namespace Dbasic
{
	public partial class CRunner
	{
		//replays one step of a formula that calcFormula stored in alFmla
		private void calcSolvedBinOpr(int a, int opr, int b, double[] sNum)
		{
			switch (opr)
			{
				case 1://+
					sNum[a] += sNum[b];
					break;

				case 2://-
					sNum[a] -= sNum[b];
					break;

				case 3://*
					sNum[a] *= sNum[b];
					break;

				case 4:// /
					sNum[a] /= sNum[b];
					break;

				case 5://^
					sNum[a] = Math.Pow(sNum[a], sNum[b]);
					break;

				case 15://F
					sNum[a] *= Math.Pow(10, sNum[b]);
					break;

				case 16://f
					sNum[a] *= Math.Pow(10, -sNum[b]);
					break;

				case 17://m
					sNum[a] %= sNum[b];
					break;
			}
		}
	}
}
