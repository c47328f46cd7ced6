/*
 * Runs script commands against a grid control whose rows live in a DataTable. Property reads the
 * property name after the control name and finds its case number in a shared lookup. It then
 * evaluates each argument with CRunner.RunCode, moving `place` over the separators between them,
 * and changes the table or the grid's first table style. Most cases treat the DataTable's column
 * order and the GridColumnStyles order of TableStyles[0] as the same, so any code that adds,
 * removes or reloads columns must keep both in step. CSV and XML files are resolved against
 * CRunner.b4pDir. ShortAdd builds a table from a designer string, registers it in htControls and
 * wires its selection event.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using Dbasic.EnhancedControls;
using Dbasic.Other;
namespace Dbasic.Controls
{
	public class CTable : CControls
	{
		/// <summary>
		/// Maps each lowercase property name to the case number that Property switches on. It is
		/// static, so it is filled once on the first Property call and shared by every CTable after
		/// that.
		/// </summary>
		private static Hashtable propertiesList;

		public CTable(CRunner CRunner) : base(CRunner)
		{
		}
		#region Property
		/// <summary>
		/// `place` points at the control's name on entry. Getters return the value as a string in
		/// MethodReturn, and setters return only the advanced place. `assign` selects the setter
		/// form for the properties that have one.
		/// </summary>
		protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
		{
			if (propertiesList == null) {
                propertiesList = new Hashtable(54);
				propertiesList.Add("addcol", 0);
                propertiesList.Add("filter", 1);
                propertiesList.Add("tablesort", 2);
                propertiesList.Add("addrow", 3);
                propertiesList.Add("removerow", 4);
                propertiesList.Add("removecol", 5);
                propertiesList.Add("clear", 6);
                propertiesList.Add("cell", 7);
                propertiesList.Add("selectedrow", 8);
                propertiesList.Add("selectedcol", 9);
                propertiesList.Add("colname", 10);
                propertiesList.Add("colnumber", 11);
                propertiesList.Add("colwidth", 12);
                propertiesList.Add("savexml", 13);
                propertiesList.Add("loadxml", 14);
                propertiesList.Add("savecsv", 15);
                propertiesList.Add("loadcsv", 16);
                propertiesList.Add("colcount", 17);
                propertiesList.Add("rowcount", 18);
                propertiesList.Add("selectcell", 19);
                propertiesList.Add("casesensitive", 20);
                propertiesList.Add("color", 21);
                propertiesList.Add("fontcolor", 22);
                propertiesList.Add("headercolor", 23);
                propertiesList.Add("linescolor", 24);
                propertiesList.Add("headerfontcolor", 25);
                propertiesList.Add("headervisible", 26);
            }
			
			// The name must be a key in htControls, and its wrapped control must be a
			// CEnhancedTable, or the cast fails.
			WrapControl wc=(WrapControl) CRunner.htControls[name];
            CEnhancedTable gridTable = (CEnhancedTable) wc.control;
            DataTable dt = gridTable.dataTable;

			place.WordI++;	
			Word word = CRunner.nextWord(true, ref place);
			string pn = word.Value;	
			// For an assignment, one more word after the property name is skipped before the value
			// is evaluated.
			if (assign) place.WordI++;
			
			// A name that is not in the table gives null and falls through to the shared
			// properties at the end.
			object pobject = propertiesList[pn];
			if (pobject != null) {
				switch ((int)pobject) {
					case 0: // addCol
						// A false second argument makes RunCode produce a number, read from
						// vDouble. A true one produces a string, read from vString.
						RunReturn rr=CRunner.RunCode(place, false,true, ref locals);
						place=rr.place;
						
						place.WordI++;
						string colType=null;
						// Type code 1 makes a string column and 2 a double column. Any other code
						// leaves colType null.
						switch ((int)rr.vDouble) {
							case 1:
								colType="System.String"; break;
							case 2:
								colType="System.Double"; break;
						}
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						string colName=rr.vString;
						DataGridTextBoxColumn dgc=NewColumnStyle(colName);
						rr=CRunner.RunCode(place, false,true, ref locals);
						place=rr.place;
						bool uniq=false;
						dgc.Width=(int)rr.vDouble;
						word=CRunner.nextWord(true, ref place);
						// The uniqueness flag is optional and is present only when a comma follows
						// the width. "false" or "0" means not unique, and any other text means
						// unique.
						if (word.Value==",") {
							rr=CRunner.RunCode(place, true,true, ref locals);
							place=rr.place;
							if (rr.vString=="false" || rr.vString=="0") {
								uniq=false;
							} else {
								uniq=true;
							}
							place.WordI++;
						}
						// The style is added at the end of the list, matching the new column's
						// ordinal at the end of dt.Columns.
						gridTable.TableStyles[0].GridColumnStyles.Add(dgc);
						dt.Columns.Add(colName, Type.GetType(colType));
						
						// Existing rows are filled with 0 or "" first, so AllowDBNull can be
						// turned off without those rows holding nulls.
						for(int row=0;row<dt.Rows.Count;row++) {
							if (colType=="System.Double") dt.Rows[row][colName]=0;
							else dt.Rows[row][colName]="";
						}
						
						
						dt.Columns[colName].AllowDBNull=false;
						dt.Columns[colName].Unique=uniq;
						return new MethodReturn(place);
					case 1: // filter
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						// The filter uses DataView expression syntax. cell, removeRow, selectCell
						// and rowCount all index DefaultView, so they see only the rows that pass
						// this filter, in the current sort order.
						dt.DefaultView.RowFilter=rr.vString;
						return new MethodReturn(place);
					case 2: // tableSort
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						dt.DefaultView.Sort=rr.vString;
						return new MethodReturn(place);
					case 3: // addRow
						object[] vals = new object[dt.Columns.Count];
						int i=0;
						// Looks at the next word without moving. A ")" there means an empty call,
						// and every column then gets its default value.
						word=CRunner.GetWord(place.LineI, place.WordI+1);
						if (word.Value!=")") {
							place.WordI--;
							word=CRunner.nextWord(true, ref place);
							// Arguments fill the columns in order, each evaluated as a number or a
							// string to match its column type. Any arguments beyond the column
							// count end the loop.
							while (word.Value!=")" && i<dt.Columns.Count) {
								if (dt.Columns[i].DataType==Type.GetType("System.Double")) {
									rr=CRunner.RunCode(place, false,true, ref locals);
									place=rr.place;
									vals[i]=rr.vDouble;
								} else {
									rr=CRunner.RunCode(place, true,true, ref locals);
									place=rr.place;
									vals[i]=rr.vString;
								}
								i++;
								word=CRunner.nextWord(true, ref place);
							}
						} else {
							place.WordI++;
						}
						// Missing trailing values are padded. For columns (Name string, Age
						// double), addRow("Bob") stores {"Bob", 0.0}.
						while (i<dt.Columns.Count) {
							if (dt.Columns[i].DataType==Type.GetType("System.Double")) {
								vals[i]=0.0;
							} else {
								vals[i]="";
							}
							i++;
						}
						dt.Rows.Add(vals);
						return new MethodReturn(place);
					case 4: // removeRow
						rr=CRunner.RunCode(place, false,true, ref locals);
						place=rr.place;
						place.WordI++;
						// The index counts rows in the filtered and sorted view, not in dt.Rows.
						// Delete only marks the row, and AcceptChanges then removes it from the
						// table.
						dt.DefaultView.Delete((int)rr.vDouble);
						dt.AcceptChanges();
						return new MethodReturn(place);
					case 5: // removeCol
						// Clears any row filter so the view shows every row once the column is
						// gone.
						dt.DefaultView.RowFilter="";
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						// The ordinal is read before Remove, because the removed column no longer
						// has one. The style at the same index is then dropped.
						int ord=dt.Columns[rr.vString].Ordinal;

						dt.Columns.Remove(rr.vString);
						gridTable.TableStyles[0].GridColumnStyles.RemoveAt(ord);
						dt.AcceptChanges();
						return new MethodReturn(place);
					case 6: // clear
						dt.Clear();
						dt.AcceptChanges();
						return new MethodReturn(place);
					case 7: // cell
						if (assign) {
							// Setter order is the column name, a separator, the row index, two
							// more skipped words, and then the value. The value is evaluated as a
							// number or a string to match the column's type.
							rr=CRunner.RunCode(place, true,true, ref locals);
							place=rr.place;
							string colName3=rr.vString;
							place.WordI++;
							rr=CRunner.RunCode(place, false,true, ref locals);
							place=rr.place;	
							place.WordI++;
							place.WordI++;
							int rowIndex=(int)rr.vDouble;
							if (dt.Columns[colName3].DataType==Type.GetType("System.Double")) {
								rr=CRunner.RunCode(place, false,true, ref locals);
								dt.DefaultView[rowIndex][colName3]=rr.vDouble;
							} else {
								rr=CRunner.RunCode(place, true,true, ref locals);
								dt.DefaultView[rowIndex][colName3]=rr.vString;
							}
							place=rr.place;
							dt.AcceptChanges();
							return new MethodReturn(place);
						} else {
							// The getter skips the opening word, then reads the column name and
							// the view row index. Double cells are formatted with CRunner.cul.
							place.WordI++;
							rr=CRunner.RunCode(place, true,true, ref locals);
							place=rr.place;
							string colName2=rr.vString;	
							place.WordI++;
							rr=CRunner.RunCode(place, false,true, ref locals);
							place=rr.place;
							place.WordI++;
							if (dt.Columns[colName2].DataType==Type.GetType("System.Double")) {
								return new MethodReturn(place, ((double)dt.DefaultView[(int)rr.vDouble][colName2]).ToString(CRunner.cul), 0);
							} else {
								return new MethodReturn(place, dt.DefaultView[(int)rr.vDouble][colName2].ToString(), 0);
							}
						}
					case 8: // selectedRow
						return new MethodReturn(place, gridTable.CurrentCell.RowNumber.ToString(CRunner.cul), 0);
					case 9: // selectedCol
						// The grid's current column number is mapped to a column name through the
						// style list, which assumes styles and columns are in the same order.
						return new MethodReturn(place, gridTable.TableStyles[0].GridColumnStyles[gridTable.CurrentCell.ColumnNumber].MappingName, 0);
					case 10: // colName
						place.WordI++;
						rr=CRunner.RunCode(place, false,true, ref locals);
						place=rr.place;
						place.WordI++;
						// The index is a position in the style list, and the result is that
						// style's MappingName.
						return new MethodReturn(place, gridTable.TableStyles[0].GridColumnStyles[(int)rr.vDouble].MappingName, 0);
					case 11: // colNumber
						place.WordI++;
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						return new MethodReturn(place, dt.Columns[rr.vString].Ordinal.ToString(CRunner.cul), 0);
					case 12:
						if (assign) {
							rr=CRunner.RunCode(place, true,true, ref locals);
							place=rr.place;
							place.WordI++;
							place.WordI++;
							string colName4=rr.vString;
							rr=CRunner.RunCode(place, false,true, ref locals);
							place=rr.place;
							// Width is looked up by the style's MappingName, which NewColumnStyle
							// sets to the column name.
							gridTable.TableStyles[0].GridColumnStyles[colName4].Width=(int)rr.vDouble;
							return new MethodReturn(place);
						} else {
							place.WordI++;
							rr=CRunner.RunCode(place, true,true, ref locals);
							place=rr.place;
							place.WordI++;
							return new MethodReturn(place, gridTable.TableStyles[0].GridColumnStyles[rr.vString].Width.ToString(CRunner.cul), 0);
						}
                    case 13: // saveXml	
						// The view's sort and filter are saved here and set again in the finally
						// block, so the view ends up as it was before the save.
						string sort=dt.DefaultView.Sort;
						string filter = dt.DefaultView.RowFilter;
						DataSet ds = new DataSet("temp");
						// The table is placed in a temporary DataSet only for WriteXml. It is
						// taken out again in finally, so it still belongs to no DataSet
						// afterwards.
						ds.Tables.Add(dt);
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;	
						place.WordI++;
						XmlWriter writer = new XmlTextWriter(Path.Combine(CRunner.b4pDir, rr.vString), Encoding.UTF8);
						try {
							// WriteSchema stores the column types, so loadXml can bring back
							// double columns rather than plain strings.
							ds.WriteXml(writer, XmlWriteMode.WriteSchema);
						} finally {
							ds.Tables.Clear();
							dt.DefaultView.Sort=sort;
							dt.DefaultView.RowFilter=filter;
							writer.Close();
						}
						gridTable.DataSource=dt.DefaultView;
						dt.AcceptChanges();
						return new MethodReturn(place);
					case 14: // loadXml
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						XmlTextReader reader = new XmlTextReader(Path.Combine(CRunner.b4pDir, rr.vString));
						// With no resolver, the reader does not resolve external resources named
						// in the file.
						reader.XmlResolver=null;
						DataSet tempDataSet = new DataSet("temp");
						try {
							tempDataSet.ReadXml(reader, XmlReadMode.ReadSchema);
						} finally {
							reader.Close();
						}
						// The style list is rebuilt from the loaded columns so that styles and
						// columns line up again.
						gridTable.TableStyles[0].GridColumnStyles.Clear();
						foreach(DataColumn dc in tempDataSet.Tables[0].Columns) {
							gridTable.TableStyles[0].GridColumnStyles.Add(NewColumnStyle(dc.ColumnName));
						}
						gridTable.DataSource=tempDataSet.Tables[0].DefaultView;
						dt=tempDataSet.Tables[0];
						// The grid's dataTable is replaced, so every later property call works on
						// the loaded table.
						gridTable.dataTable=dt;
						dt.Locale=CRunner.cul;
						// Detaches the table from the temporary DataSet. The grid and
						// gridTable.dataTable keep their references to it.
						tempDataSet.Tables.Clear();
						tempDataSet=null;
						return new MethodReturn(place);
					case 15: // saveCSV
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						string fileName=rr.vString;
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						// Only the first character of the separator argument is used.
						char sep=rr.vString[0];
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						bool includeHeader;
						if (rr.vString=="false" || rr.vString=="0") {
							includeHeader=false;
						} else {
							includeHeader=true;
						}
						// Its arguments, in order, are the file name, the separator and the header
						// flag. "false" or "0" turns the header flag off.
						SaveCSV(fileName, sep, includeHeader, dt);
						return new MethodReturn(place);
					case 16: // loadCSV
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						string fileName2=rr.vString;
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						char sep2=rr.vString[0];
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						bool headerExist;
						if (rr.vString=="false" || rr.vString=="0") {
							headerExist=false;
						} else {
							headerExist=true;
						}
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						bool createColumns;
						if (rr.vString=="false" || rr.vString=="0") {
							createColumns=false;
						} else {
							createColumns=true;
						}
						// Its arguments, in order, are the file, the separator, whether the first
						// line is a header, and whether to rebuild the columns.
						LoadCSV(fileName2, sep2, headerExist, createColumns, dt, gridTable, place);
						return new MethodReturn(place);
					case 17: // colCount
						return new MethodReturn(place, dt.Columns.Count.ToString(), 0);
					case 18: // rowCount
						// Counts rows in the view, so rows hidden by the filter are not counted.
						return new MethodReturn(place, dt.DefaultView.Count.ToString(), 0);
					case 19: // selectCell
						rr=CRunner.RunCode(place, true,true, ref locals);
						place=rr.place;
						place.WordI++;
						string colName5=rr.vString;
						rr=CRunner.RunCode(place, false,true, ref locals);
						place=rr.place;
						place.WordI++;
						// The row is a view row number, and the column name is turned into its
						// ordinal.
						gridTable.CurrentCell=new DataGridCell((int)rr.vDouble, dt.Columns[colName5].Ordinal);
						return new MethodReturn(place);
					case 20: // caseSensitive
						if (assign) {
							// Only "true"/"1" and "false"/"0" are accepted. Any other value calls
							// ThrowError.
							rr=CRunner.RunCode(place, true,true, ref locals);
							place=rr.place;
							if (rr.vString=="false" || rr.vString=="0") {
								dt.CaseSensitive=false;
								return new MethodReturn(place);
							} else if (rr.vString=="true" || rr.vString=="1") {
								dt.CaseSensitive=true;
								return new MethodReturn(place);
							} else {
								CRunner.ThrowError("Syntax error.", place.LineI);
							}
						} else {
							// Returns "true" or "false" in lowercase.
							return new MethodReturn(place, dt.CaseSensitive.ToString(CRunner.cul).ToLower(), 0);
						}
						break;
					case 21: // color
						if (assign) {
							gridTable.propColor=CRunner.GetColor(ref place, ref locals);
							return new MethodReturn(place);
						} else {
							// Colors are returned as signed ARGB integers, so opaque red
							// (0xFFFF0000) comes back as "-65536".
							return new MethodReturn(place, gridTable.propColor.ToArgb().ToString(CRunner.cul), 0);
						}
					case 22: // fontColor
						if (assign) {
							gridTable.TableStyles[0].ForeColor=CRunner.GetColor(ref place, ref locals);
							return new MethodReturn(place);
						} else {
							return new MethodReturn(place, gridTable.TableStyles[0].ForeColor.ToArgb().ToString(CRunner.cul), 0);
						}
					case 23: // headerColor
						if (assign) {
							gridTable.TableStyles[0].HeaderBackColor=CRunner.GetColor(ref place, ref locals);
							return new MethodReturn(place);
						} else {
							return new MethodReturn(place, gridTable.TableStyles[0].HeaderBackColor.ToArgb().ToString(CRunner.cul), 0);
						}
					case 24: // linesColor
						if (assign) {
							gridTable.TableStyles[0].GridLineColor=CRunner.GetColor(ref place, ref locals);
							return new MethodReturn(place);
						} else {
							return new MethodReturn(place, gridTable.TableStyles[0].GridLineColor.ToArgb().ToString(CRunner.cul), 0);
						}
					case 25: // headerFontColor
						if (assign) {
							gridTable.TableStyles[0].HeaderForeColor=CRunner.GetColor(ref place, ref locals);
							return new MethodReturn(place);
						} else {
							return new MethodReturn(place, gridTable.TableStyles[0].HeaderForeColor.ToArgb().ToString(CRunner.cul), 0);
						}
					case 26: // headerVisible
						if (assign) {
							rr=CRunner.RunCode(place, true,true, ref locals);
							place=rr.place;
							if (rr.vString=="false" || rr.vString=="0") {
								gridTable.TableStyles[0].ColumnHeadersVisible=false;
								return new MethodReturn(place);
							} else if (rr.vString=="true" || rr.vString=="1") {
								gridTable.TableStyles[0].ColumnHeadersVisible=true;
								return new MethodReturn(place);
							} else {
								CRunner.ThrowError("Syntax error",place.LineI);
							}
						} else {
							return new MethodReturn(place, gridTable.TableStyles[0].ColumnHeadersVisible.ToString(CRunner.cul).ToLower(), 0);
						}
						break;
				}
			}
			// Falls back to the shared properties. If the name is not there either, the place is
			// returned with no value.
			if (CRunner.htSharedProperties.Contains(pn)) 
				return CRunner.SharedProperties(gridTable, pn, ref place, assign, ref locals);
			
			return new MethodReturn(place);
		}
		
		/// <summary>
		/// Writes dt.Rows, not DefaultView, so every row is saved in table order, whatever the
		/// filter or sort.
		/// </summary>
		private void SaveCSV(string fileName, char sep, bool includeHeader, DataTable dt) {
			int rows=dt.Rows.Count;
			int cols=dt.Columns.Count;
			bool[] isNumber=new bool[cols];
			StringBuilder sb=new StringBuilder();
			// A field is quoted if it contains a double quote, CR, LF or the separator.
			char[] pChar=("\"\r\n"+sep).ToCharArray();
			using (StreamWriter csv = new StreamWriter(Path.Combine(CRunner.b4pDir, fileName), false, Encoding.UTF8)) {
				int i;
				// write header
				for(i=0;i<cols;i++) {
					if (includeHeader) sb.Append(Word(dt.Columns[i].ColumnName, pChar, sep));
					// Column types are recorded even when no header is written, because the row
					// loop needs them.
					if (dt.Columns[i].DataType==System.Type.GetType("System.Double")) isNumber[i]=true;
					else isNumber[i]=false;
				}
				if (includeHeader) {
					// Word ends every field with the separator. The last separator is overwritten
					// with '\r' and then '\n' is appended, so each line ends in CRLF.
					sb[sb.Length-1]='\r';
					sb.Append('\n');
				}
				foreach(DataRow dr in dt.Rows) {
					for(i=0;i<cols;i++) {
						// Doubles are formatted with CRunner.cul. If that culture writes commas in
						// numbers and ',' is the separator, the value is quoted.
						if (isNumber[i]) sb.Append(Word(((double)dr[i]).ToString(CRunner.cul), pChar, sep));
						else sb.Append(Word((string)dr[i], pChar, sep));
					}
					sb[sb.Length-1]='\r';
					sb.Append('\n');
				}
				csv.Write(sb);
			}
		}
		
		/// <summary>
		/// Quotes the field and doubles each inner quote, then appends the separator. With ',' as
		/// separator, he said "hi" becomes "he said ""hi""", and a comma is added at the end.
		/// </summary>
		private string Word(string word, char[] problemChars, char sep) {
			if (word.IndexOfAny(problemChars)>-1) {
				word="\""+word+"\"";
				// The scan starts after the opening quote and stops before the closing one. Moving
				// by i+2 steps over each newly doubled pair.
				for(int i=word.IndexOf('"', 1);i>-1 && i<word.Length-1;) {
					word=word.Insert(i, "\"");
					i=word.IndexOf("\"", i+2);
				}
			}
			return word+sep;
		}
		
		private void LoadCSV(string fileName, char sep, bool headerExist, bool createColumns, DataTable dt, CEnhancedTable gridTable, Place place) {
			try {
				using (StreamReader sr = new StreamReader(Path.Combine(CRunner.b4pDir, fileName), Encoding.UTF8)) {
					// The grid is unbound while the table is rebuilt. The finally block binds it
					// again even if reading or parsing fails.
					gridTable.DataSource=null;
					StringBuilder sbAll=new StringBuilder();
					char[] chars=new char[4096];
					int cnt=0;
					while((cnt=sr.Read(chars, 0, 4096))>0) {
						sbAll.Append(chars,0,cnt);
					}
					string data;
					// Appends CRLF when the file does not end in a newline, so the last line ends
					// like the others. Parsing assumes CRLF line ends throughout.
					if (sbAll[sbAll.Length-1]!='\n') {
						data=sbAll.ToString()+"\r\n";
					} else {
						data=sbAll.ToString();
					}
					ArrayList aList=new ArrayList();

					int pos=0;
					// This first loop parses only the first line into aList. The number of fields
					// found there sets colCount.
					while (pos<data.Length) {
						if (data[pos]=='"') {
							// Finds the closing quote by stepping over doubled quotes. The field
							// is then unescaped by turning "" into ".
							int x=data.IndexOf("\"", pos+1);
							while(x<data.Length && x!=-1) {
								if (x==data.Length-1) break;
								if (data[x+1]!='"') break;// break in quote found (x+1)
								x=data.IndexOf("\"", x+2);
							}
							aList.Add(data.Substring(pos+1, x-pos-1).Replace("\"\"", "\""));
							// pos=x+2 steps over the closing quote and the character after it. If
							// that character was '\r', pos++ also skips '\n' and the line is done.
							pos=x+2;
							if (data[x+1]=='\r') {
								pos++;
								break;
							}
						} else {
							int x=data.IndexOf(sep, pos);
							int y=data.IndexOf('\r', pos);
							// The field ends at whichever comes first, the next separator or the
							// next '\r'. Reaching '\r' ends the line, and pos skips the CR and LF.
							if (y<x || x==-1) {
								aList.Add(data.Substring(pos, y-pos));
								pos=y+2;
								break;
							} else {
								aList.Add(data.Substring(pos,x-pos));
								pos=x+1;
							}
						}
					}
					bool[] isNumber=new bool[aList.Count];
					int colCount=aList.Count;
					object[] array=new object[colCount];
					// Rebuilding the columns resets the view, columns, rows and styles. It creates
					// only string columns, named from the header or Column1, Column2 and so on.
					// isNumber then stays all false.
					if (createColumns) {
						dt.DefaultView.RowFilter="";
						dt.DefaultView.Sort="";
						dt.Columns.Clear();
						dt.Rows.Clear();
						gridTable.TableStyles[0].GridColumnStyles.Clear();
						for(int i=0;i<colCount;i++) {
							// Without a header, the first line is data and is added as the first
							// row.
							if (headerExist==false) {
								gridTable.TableStyles[0].GridColumnStyles.Add(NewColumnStyle("Column"+(i+1)));
								dt.Columns.Add("Column"+(i+1), System.Type.GetType("System.String"));
							} else {
								gridTable.TableStyles[0].GridColumnStyles.Add(NewColumnStyle((string)aList[i]));
								dt.Columns.Add((string)aList[i], System.Type.GetType("System.String"));
							}
						}
						if (headerExist==false) {
							for(int i=0;i<colCount;i++) {
								array[i] =((string) aList[i]);
							}
							dt.Rows.Add(array);
						}
					} else {
						// Keeping the existing columns needs the same field count. Double columns
						// are parsed with CRunner.cul.
						if (dt.Columns.Count!=aList.Count) {
							CRunner.ThrowError("Columns number and type do not match data file.", place.LineI);
						}
						for(int i=0;i<colCount;i++) {
							if (dt.Columns[i].DataType==System.Type.GetType("System.Double")) {
								isNumber[i]=true;
								if (headerExist==false) {
									array[i] = double.Parse((string) aList[i], CRunner.cul);
								}
							} else {
								isNumber[i]=false;
								if (headerExist==false) {
									array[i] = (string) aList[i];
								}
							}
						}
						if (headerExist==false) 
							dt.Rows.Add(array);
					}
					int z;
					// The first colCount-1 fields of each line end at the separator and the last
					// at '\r'. pos++ then skips the '\n'. The array is reused for every row.
					while (pos < data.Length - 1) {
						for(z=0;z<colCount-1;z++) {
							if (isNumber[z]) array[z] = double.Parse(ReadWord(ref data, ref pos, sep), CRunner.cul);
							else array[z] = ReadWord(ref data, ref pos, sep);
						}
						if (isNumber[z]) array[z] = double.Parse(ReadWord(ref data, ref pos, '\r'), CRunner.cul);
						else array[z] =  ReadWord(ref data, ref pos, '\r');
						
						pos++;
						dt.Rows.Add(array);
					}
				}
			} finally {
				gridTable.DataSource=dt.DefaultView;
			}
		}
		
		/// <summary>
		/// Takes data by ref because unescaping a quoted field removes characters from the string
		/// itself. All later positions refer to the shortened text.
		/// </summary>
		private string ReadWord(ref string data, ref int i, char sep) {
			int x; string res;
			// Trace for "a""b",c at i=0: the quote at 3 is removed, the closing quote is found at
			// 4, res is a"b, and i becomes 6, the start of c.
			if (data[i]=='"') {
				
				x=data.IndexOf('"', i+1);
				while (x < data.Length && x != -1) {
					if (x == data.Length - 1) break;
					if (data[x + 1] != '"') break;// break in quote found (x+1)
					data = data.Remove(x + 1, 1);
					x=data.IndexOf("\"", x+1);
				}
				res = data.Substring(i + 1, x - i - 1);
				// Steps over the closing quote and the delimiter after it.
				i = x + 2;
			} else {
				x=data.IndexOf(sep, i);
				res=data.Substring(i,x-i);
				i=x+1;
			}
			return res;
		}
		#endregion
		
		#region Table functions
		/// <summary>
		/// MappingName binds the style to the DataTable column of the same name. The header shows
		/// that same name.
		/// </summary>
		private DataGridTextBoxColumn NewColumnStyle(string name) 
		{
			DataGridTextBoxColumn dgct=new DataGridTextBoxColumn();
			dgct.MappingName=name;
			dgct.HeaderText=name;
			return dgct;
		}
		
		private void AddEvents(CEnhancedTable cmb) {
			// The handler is attached only when the script defines a sub named
			// <control>_selectionchanged.
			if (CRunner.htSubs.Contains(cmb.name+"_selectionchanged")) cmb.CurrentCellChanged+=new EventHandler(SelectionChanged);
		}
		
		private void SelectionChanged(object sender, EventArgs e) {
			CEnhancedTable gridTable=(CEnhancedTable)sender;
			Place p=(Place)CRunner.htSubs[gridTable.name+"_selectionchanged"];
			Hashtable ht=new Hashtable();
			ht.Add("sender", gridTable.name);
			// The third and fourth words of the sub's declaration line are used as the names of
			// its two parameters. They receive the current column's name and row number, and
			// "sender" receives the control's name.
			ht.Add(((Word) ((Line)CRunner.lines[p.LineI]).words[2]).Value,gridTable.TableStyles[0].GridColumnStyles[gridTable.CurrentCell.ColumnNumber].MappingName);
			ht.Add(((Word) ((Line)CRunner.lines[p.LineI]).words[3]).Value,gridTable.CurrentCell.RowNumber.ToString(CRunner.cul));
			CRunner.StartSub(p, ht);
		}
		
		/// <summary>
		/// Only "selectionchanged" is handled here, and unlike AddEvents it does not check that a
		/// sub exists.
		/// </summary>
		public override void AddRunTimeEvent(object sender, string name) {
			CEnhancedTable gridTable=(CEnhancedTable)sender;
           	switch (name) {
               case "selectionchanged":
           			gridTable.CurrentCellChanged+=new EventHandler(SelectionChanged);
           			break;
			}
		}


		#endregion
		
		public void ShortAdd(string s)
		{
			int left, top, width, height;
			string parent, name, text;
			Color foreColor, cellForeColor;
			bool enabled, visible;
			float textSize;
			CBuildDesigner.TableGetProperties(s, out parent, out name, out left, out top, out width, out height, out text, out foreColor, out cellForeColor, out enabled, out visible, out textSize);
			// The name is lowercased because controls are stored and looked up by lowercase name.
			name=name.ToLower();
			CEnhancedTable newControl=new CEnhancedTable(name);
            newControl.name=name;
            newControl.Left=left;
            newControl.Top=top;
            newControl.Width=width;
            newControl.Height=height;
            newControl.Text=text;
            // The designer's fore color becomes propColor, which the "color" property reads. The
            // cell fore color goes to the table style.
            newControl.propColor=foreColor;
            newControl.TableStyles[0].ForeColor=cellForeColor;
            newControl.Enabled=enabled;
            newControl.Visible=visible;
            // Keeps the font family and style and changes only the size.
            newControl.Font=new Font(newControl.Font.Name, textSize, newControl.Font.Style);
            
            CRunner.htControls.Add(newControl.name,new WrapControl(newControl, this));
            // The parent must already be registered under its lowercase name.
            Control parentControl=(Control) ((WrapControl) CRunner.htControls[parent.ToLower()]).control;
            parentControl.Controls.Add(newControl);
            AddEvents(newControl);
        }
	}
}
