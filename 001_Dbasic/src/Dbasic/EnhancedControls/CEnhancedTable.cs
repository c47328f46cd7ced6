/*
 * A DataGrid bound to its own DataTable. The table and the grid's one table style share the grid's
 * name, so the style applies to the rows shown.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedTable : DataGrid, IEnhancedControl
    {
        public string name;
        public DataTable dataTable;

        public string propName { get { return name; } }

        public Color propColor
        {
            get { return TableStyles[0].BackColor; }
            // propColor relies on the style added by the constructor being TableStyles[0], and it
            // also sets the grid's own BackColor.
            set { TableStyles[0].BackColor = value; BackColor = value; }
        }

        public CEnhancedTable(string name)
        {
            this.name = name;
            dataTable = new DataTable(name);
            DataGridTableStyle style = new DataGridTableStyle();
            style.MappingName = name;
            TableStyles.Add(style);
            DataSource = dataTable.DefaultView;
        }
    }
}
