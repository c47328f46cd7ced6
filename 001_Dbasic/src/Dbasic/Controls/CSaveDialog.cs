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

        protected override MethodReturn Property(String name, Place place, bool assign, ref Locals locals)
        {
            WrapControl wrapControl = (WrapControl)CRunner.htControls[name];
            SaveFileDialog enhancedSaveDialog = (SaveFileDialog)wrapControl.control;
            place.WordI++;
            Word word = CRunner.nextWord(true, ref place);
            String s = word.Value;
            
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
                        enhancedSaveDialog.FileName = runReturn.vString;
                        return new MethodReturn(place);

                    }
                    else
                    {
                        return new MethodReturn(place, enhancedSaveDialog.FileName, 0);
                    }

                case "filter":
                    if (assign)
                    {
                        RunReturn runReturn = CRunner.RunCode(place, true, true, ref locals);
                        place = runReturn.place;
                        enhancedSaveDialog.Filter = runReturn.vString;
                        return new MethodReturn(place);

                    }
                    else
                    {
                        return new MethodReturn(place, enhancedSaveDialog.Filter, 0);
                    }

                case "show":
                    // no assignment possible
                    DialogResult dialogResult = enhancedSaveDialog.ShowDialog();
                    return new MethodReturn(place, ((int)dialogResult).ToString(CRunner.cul), 0);
            }

            return new MethodReturn(place);
        }


        public override void AddRunTimeEvent(Object sender, String name)
        {
        }

        public void ShortAdd(String s)
        {
            Dbasic.EnhancedControls.CEnhancedSaveDialog enhancedPrintDialog = new Dbasic.EnhancedControls.CEnhancedSaveDialog();

            int x, y;
            String name, visibility, filter;
            CBuildDesigner.SaveDialogGetProperties(s, out visibility, out name, out x, out y, out filter);
            enhancedPrintDialog.name = name.ToLower();
            ((FileDialog)enhancedPrintDialog.control).Filter = filter;
            CRunner.htControls.Add(enhancedPrintDialog.name, new WrapControl(enhancedPrintDialog.control, this));
        }
    }
}
