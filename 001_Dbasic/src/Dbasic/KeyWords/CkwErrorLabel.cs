/*
 * Sets the label that error handling jumps to, storing that label's place under the ~error key of
 * the current locals.
 */
namespace Dbasic.KeyWords
{
    public class CkwErrorLabel : CkeyWords
    {
        public CkwErrorLabel(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            string labelName = CRunner.nextWord(true, ref place).Value;
            // Any earlier target is removed first, so the new label replaces it.
            if (locals.Reg.Contains("~error")) locals.Reg.Remove("~error");
            locals.Reg.Add("~error", (Place)CRunner.htLabels[labelName]);
            place.WordI++;
            return new MethodReturn(place);
        }
    }
}
