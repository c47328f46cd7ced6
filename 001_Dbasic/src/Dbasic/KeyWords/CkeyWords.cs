/*
 * Base for every keyword handler: it holds the shared runner, and Run simply calls the subclass's
 * Method. MATH and STRING are passed as RunCode's second argument to request a numeric or a string
 * result.
 */
namespace Dbasic.KeyWords
{
    public abstract class CkeyWords
    {
        protected const bool MATH = false;
        protected const bool STRING = true;

        protected CRunner CRunner;

        public abstract MethodReturn Method(Place place, ref Locals locals);

        public CkeyWords()
        {

        }

        public CkeyWords(CRunner CRunner)
        {
            this.CRunner = CRunner;
        }

        public MethodReturn Run(Place place, ref Locals locals)
        {
            return Method(place, ref locals);
        }
    }
}
