/*
 * Exposes a save-file dialog to the interpreter: ShortAdd builds one from a definition string and
 * registers it in CRunner.htControls under its lowercased name, and Property later looks it up
 * there to read or set its properties or show it. Property reads the property name from the word
 * after the control and returns a MethodReturn that carries the updated place, plus a string value
 * on reads and on show.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Dbasic.Controls
{
    public class CSaveDialog : CControls
    {
        public CSaveDialog(CRunner CRunner): base(CRunner)
        {
        }

        /// <summary>
        /// Handles "file", "filter" and "show". Assignments evaluate the right-hand side with
        /// CRunner.RunCode and continue from the place it returns; any other property name returns
        /// the place with a null value.
        /// </summary>
        protected override MethodReturn Property(String name, Place place, bool assign, ref Locals locals)
        {
            WrapControl wrapControl = (WrapControl)CRunner.htControls[name];
            SaveFileDialog saveDialog = (SaveFileDialog)wrapControl.control;
            // Step past the control word so nextWord reads the property name.
            place.WordI++;
            Word word = CRunner.nextWord(true, ref place);
            String s = word.Value;
            
            // Skip one more word before the right-hand side, so RunCode starts evaluating at the
            // value itself.
            if (assign)
            {
                place.WordI++;
            }

            switch (s)
            {
                case "file":
                    if (assign)
                    {
                        RunReturn runReturn = CRunner.RunCode(place, true, true, ref locals);
                        place = runReturn.place;
                        saveDialog.FileName = runReturn.vString;
                        return new MethodReturn(place);

                    }
                    else
                    {
                        return new MethodReturn(place, saveDialog.FileName, 0);
                    }

                case "filter":
                    if (assign)
                    {
                        RunReturn runReturn = CRunner.RunCode(place, true, true, ref locals);
                        place = runReturn.place;
                        saveDialog.Filter = runReturn.vString;
                        return new MethodReturn(place);

                    }
                    else
                    {
                        return new MethodReturn(place, saveDialog.Filter, 0);
                    }

                case "show":
                    // no assignment possible
                    DialogResult dialogResult = saveDialog.ShowDialog();
                    // The result is returned as its integer code formatted with CRunner.cul, for
                    // example DialogResult.OK gives "1" and DialogResult.Cancel gives "2".
                    return new MethodReturn(place, ((int)dialogResult).ToString(CRunner.cul), 0);
            }

            // Reached only for unknown property names; a null vString means no value.
            return new MethodReturn(place);
        }


        /// <summary>
        /// Empty: no runtime events are attached for this control.
        /// </summary>
        public override void AddRunTimeEvent(Object sender, String name)
        {
        }

        /// <summary>
        /// Registration uses Hashtable.Add, so a second dialog with the same lowercased name throws
        /// instead of replacing the first.
        /// </summary>
        public void ShortAdd(String s)
        {
            Dbasic.EnhancedControls.CEnhancedSaveDialog enhancedSaveDialog = new Dbasic.EnhancedControls.CEnhancedSaveDialog();

            int x, y;
            String name, parentName, filter;
            CBuildDesigner.SaveDialogGetProperties(s, out parentName, out name, out x, out y, out filter);
            enhancedSaveDialog.name = name.ToLower();
            enhancedSaveDialog.control.Filter = filter;
            CRunner.htControls.Add(enhancedSaveDialog.name, new WrapControl(enhancedSaveDialog.control, this));
        }
    }
}
