/*
 * Puts one of the runner's internal objects into CRunner.returnObject, chosen by a numeric
 * argument, and returns no value.
 */
namespace Dbasic.KeyWords
{
    public class CkwB4PObject : CkeyWords
    {
        public CkwB4PObject(CRunner CRunner)
            : base(CRunner)
        {

        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;

            RunReturn rr = CRunner.RunCode(place, MATH, true, ref locals);

            place = rr.place;
            place.WordI++;

            // The selector is truncated to int. 1 gives the runner, 2 htControls, 3 globals, 4
            // b4pDir and 5 mainForm; any other number leaves returnObject unchanged.
            switch ((int)rr.vDouble)
            {
                case 1:
                    CRunner.returnObject = CRunner;
                    break;
                case 2:
                    CRunner.returnObject = CRunner.htControls;
                    break;
                case 3:
                    CRunner.returnObject = CRunner.globals;
                    break;
                case 4:
                    CRunner.returnObject = CRunner.b4pDir;
                    break;
                case 5:
                    CRunner.returnObject = CRunner.mainForm;
                    break;
            }

            return new MethodReturn(place);

        }
    }
}
