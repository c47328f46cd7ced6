/*
 * Base of the control handlers. Each handler holds the CRunner it serves, and Run forwards a
 * script's property access on a named control to the subclass's Property.
 */
using System;

namespace Dbasic.Controls
{
    public abstract class CControls
    {
        /// <summary>
        /// Passed to CRunner.RunCode so that an expression is evaluated as a number (MATH) or as a
        /// string (STRING).
        /// </summary>
        protected const bool MATH = false;
        protected const bool STRING = true;
        protected CRunner CRunner;
        abstract protected MethodReturn Property(string name, Place place, bool assign, ref Locals locals);

        public abstract void AddRunTimeEvent(object sender, string eventName);

        public CControls()
        {
        }
        public CControls(CRunner CRunner)
        {
            this.CRunner = CRunner;
        }
        public MethodReturn Run(string name, Place place, bool assign, ref Locals locals)
        {
            return Property(name, place, assign, ref locals);
        }
    }
}
