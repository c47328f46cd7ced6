/*
 * Interprets a BASIC program held as lines of typed words, together with the forms, controls and
 * reflected library types that the program creates. StartProgram resets the run state, loads the
 * listed assemblies, builds the designer and objects, runs the "globals" sub and then runs
 * "app_start" through StartSub. StartSub runs a sub body with fresh locals by calling RunCode,
 * which walks words from a Place and hands keywords, controls, sub calls and assignments to their
 * handlers while it builds a string or numeric result. Numeric expressions are parsed into the Num
 * and Opr arrays and evaluated by priority. The steps of each solved formula are recorded in
 * alFmla, and later runs replay them from the level stored on the formula's first word. Errors
 * become a CException that carries the line text, and ShowError lets the user continue or quit.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Threading;
using System.Reflection;
using Dbasic.Controls;
using Dbasic.KeyWords;
using Dbasic.KeyWords.AddObjects;
using Dbasic.KeyWords.Time;
using Dbasic.KeyWords.CString;
using Dbasic.KeyWords.CFiles;
using Dbasic.KeyWords.CMath;
using Dbasic.Other;
using Dbasic.EnhancedControls;

namespace Dbasic
{
	public partial class CRunner
	{

		/// <summary>
		/// Program lines, indexed by Place.LineI; each Line holds the words that RunCode, nextWord
		/// and GetWord index by Place.WordI.
		/// </summary>
		public ArrayList lines;
		/// <summary>
		/// Variables of the "globals" sub; StartProgram runs that sub with this object as its
		/// locals, so its assignments land here, and global arrays are kept in globals.Arrays.
		/// </summary>
		public Locals globals;
		/// <summary>
		/// Maps a control name to its WrapControl; RunCode dispatches Control words through it, and
		/// CloseProgram and ShowError scan it for forms, timers and objects.
		/// </summary>
		public Hashtable htControls;
		/// <summary>
		/// Maps a lower-case sub name to the Place of its header; StartSub starts on the line after
		/// that Place, and word 1 of the header line encodes the parameter count.
		/// </summary>
		public Hashtable htSubs;
		public Hashtable htLabels;

		#region Runtime Objects
		public Cbutton				Cbutton;
		public CtextBox			CtextBox;
		public Cform				Cform;
		public CCombo				CCombo;
		public CListBox			CListBox;
		public CPanel				CPanel;
		public CRadioBtn			CRadioBtn;
		public CCheckBox			CCheckBox;
		public CImage				CImage;
		public CLabel				CLabel;
		public CTimer				CTimer;
		public CMenu				CMenu;
		public COpenDialog		COpenDialog;
		public CSaveDialog		CSaveDialog;
		public CDateTime			CDateTime;
		public CNumUpDown		CNumUpDown;
		public CImageList			CImageList;
		public CArrayList			CArrayList;
		public CImageButton		CImageButton;
		public CTable			CTable;
		public CObject			CObject;
		#endregion

		#region Constants static and public
		//MATH and STRING are for CRunner.cs only
		private const bool MATH = false;
		private const bool STRING = true;
		/// <summary>
		/// Where the expression after a return statement begins; StartSub evaluates it, in the
		/// sub's locals, as the sub's result.
		/// </summary>
		public Place ReturnPlace;
		public readonly string VERSION = "5.00";
		public string[] nullVars = new string[0];
		/// <summary>
		/// Main form, closed by ShowError when the user declines to continue and skipped by
		/// CloseProgram, which closes every other form.
		/// </summary>
		public EnhancedControls.CEnhancedForm mainForm;
		/// <summary>
		/// Base folder that BitmapFromString and LoadAssemblies combine with relative file names.
		/// </summary>
		public static string b4pDir = "";
		public Hashtable htStreams;
		/// <summary>
		/// Names of the properties that SharedProperties handles for every control; the keys match
		/// its switch cases, and all values are null.
		/// </summary>
		public Hashtable htSharedProperties = new Hashtable();
		public string designText;
		/// <summary>
		/// Used for every number parse and format so that "." is always the decimal separator;
		/// passing false ignores user overrides of the culture.
		/// </summary>
		public static CultureInfo cul = new System.Globalization.CultureInfo("en-US", false);
		public static string dateFormat;
		public static string timeFormat;
		public ArrayList alFormsDisplayOrder;
		public System.Collections.CaseInsensitiveComparer caseNotCompare;
		public System.Collections.Comparer caseCompare;
		public CCompareNumbers numbersCompare;
		public ASCIIEncoding ae = new ASCIIEncoding();
		/// <summary>
		/// Default form width and height in pixels.
		/// </summary>
		public static int screenX = 238;//form size
		public static int screenY = 268;//form size
		public static Icon icon = null;
		public ArrayList alDebugLine = new ArrayList();
		public bool debugEvaluate = false;

		#endregion

		#region Variables
		/// <summary>
		/// Reflected type information keyed by lower-case type name, filled by LoadAssemblies and
		/// cleared at each program start.
		/// </summary>
		public Hashtable htClassInfo;
		/// <summary>
		/// Operand slots for the formula parser, used from index 1; each slot holds a value, a
		/// priority and the index of the slot that absorbed it.
		/// </summary>
		private NUMtype[] Num = new NUMtype[40];
		/// <summary>
		/// Operator code that follows Num[i]; the codes come from CvrtOprToInt.
		/// </summary>
		private int[] Opr = new int[40];
		/// <summary>
		/// Index of the last operand that cvrtStringToFormula filled.
		/// </summary>
		private int numI;
		private int oprI;
		/// <summary>
		/// Highest operand priority in the current formula; calcFormula counts down from it and
		/// resets it to 0.
		/// </summary>
		private int pMAX;
		/// <summary>
		/// Set when a sub must unwind; RunCode returns at once after a keyword or at a sub call
		/// while it is set, and StartSub then handles a return or a goto.
		/// </summary>
		public bool blnReturnFlag = false;
		public bool blnExitFlag = false;
		public bool blnQuitFlag = false;
		public bool blnGotoFlag = false;
		/// <summary>
		/// Target that StartSub jumps to when blnGotoFlag is set along with blnReturnFlag.
		/// </summary>
		public Place gotoPlace = new Place();
		private Color transColor = Color.Violet;
		/// <summary>
		/// Brush kept in the transparent colour; the TransColor setter updates both together.
		/// </summary>
		public SolidBrush foreBrush = new SolidBrush(Color.Violet);
		/// <summary>
		/// Flat list of solved formulas; each entry is the operand count, the number of entries
		/// that follow, then triples of operand slot, operator code and operand slot.
		/// </summary>
		private ArrayList alFmla;
		public ArrayList alGotoWords;
		/// <summary>
		/// Handlers indexed by a word's KeyWord value; slots 0, 8 and 124 stay null, and RunCode
		/// uses slot 121 for variable assignment.
		/// </summary>
		public CkeyWords[] keyWords = new CkeyWords[125];
		/// <summary>
		/// File names, relative to b4pDir, of assemblies that LoadAssemblies reflects over at
		/// program start.
		/// </summary>
		public ArrayList alAssembly = new ArrayList();
		public String objectsText;
		/// <summary>
		/// Non-string result passed between handlers, such as a whole array from GetArray or an
		/// array argument given to a sub.
		/// </summary>
		public object returnObject = null;

		public CBuildDesigner CBuildDesigner;

		public EnhancedControls.CEnhancedForm shownForm = null;

		/// <summary>
		/// Message of the last error shown by ShowError.
		/// </summary>
		public String errorMessage;
		/// <summary>
		/// Thread that was running app_start, recorded by StartProgram.
		/// </summary>
		public Thread tdRunning = null;
		#endregion

		public CRunner()
		{
			newCRunner();
		}

		/// <summary>
		/// Creates one handler object per control type and one per keyword, each bound to this
		/// runner; the keyword slot numbers must match the KeyWord values stored in words.
		/// </summary>
		private void newCRunner()
		{
			
			CBuildDesigner = new CBuildDesigner(this);
			this.Cbutton = new Dbasic.Controls.Cbutton(this);
			this.CtextBox = new Dbasic.Controls.CtextBox(this);
			this.Cform = new Dbasic.Controls.Cform(this);
			this.CCombo = new Dbasic.Controls.CCombo(this);
			this.CListBox = new Dbasic.Controls.CListBox(this);
			this.CPanel = new Dbasic.Controls.CPanel(this);
			this.CRadioBtn = new Dbasic.Controls.CRadioBtn(this);
			this.CCheckBox = new Dbasic.Controls.CCheckBox(this);
			this.CLabel = new Dbasic.Controls.CLabel(this);
			this.CImage = new Dbasic.Controls.CImage(this);
			this.CTimer = new Dbasic.Controls.CTimer(this);
			this.CMenu = new Dbasic.Controls.CMenu(this);
			this.COpenDialog = new Dbasic.Controls.COpenDialog(this);
			this.CSaveDialog = new Dbasic.Controls.CSaveDialog(this);
			this.CDateTime = new Dbasic.Controls.CDateTime(this);
			this.CNumUpDown = new Dbasic.Controls.CNumUpDown(this);
			this.CImageList = new Dbasic.Controls.CImageList(this);
			this.CArrayList = new Dbasic.Controls.CArrayList(this);
			this.CImageButton = new Dbasic.Controls.CImageButton(this);
			this.CTable = new Dbasic.Controls.CTable(this);
			this.CObject = new Dbasic.Controls.CObject(this);

			keyWords[1] = new Dbasic.KeyWords.CkwIf(this);
			keyWords[2] = new Dbasic.KeyWords.CkwSelect(this);
			keyWords[3] = new Dbasic.KeyWords.CkwWhile(this);
			keyWords[4] = new Dbasic.KeyWords.CkwUntil(this);
			keyWords[5] = new Dbasic.KeyWords.CkwFor(this);
			keyWords[6] = new Dbasic.KeyWords.CkwDo(this);
			keyWords[7] = new Dbasic.KeyWords.CkwDim(this);
			keyWords[8] = null;
			keyWords[9] = new Dbasic.KeyWords.CkwExit(this);
			keyWords[10] = new Dbasic.KeyWords.CMath.CkwSin(this);
			keyWords[11] = new Dbasic.KeyWords.CMath.CkwCos(this);
			keyWords[12] = new Dbasic.KeyWords.CMath.CkwTan(this);
			keyWords[13] = new Dbasic.KeyWords.AddObjects.CkwAddButton(this);
			keyWords[14] = new Dbasic.KeyWords.AddObjects.CkwAddTextBox(this);
			keyWords[15] = new Dbasic.KeyWords.AddObjects.CkwAddForm(this);
			keyWords[16] = new Dbasic.KeyWords.AddObjects.CkwAddCombo(this);
			keyWords[17] = new Dbasic.KeyWords.AddObjects.CkwAddListBox(this);
			keyWords[18] = new Dbasic.KeyWords.AddObjects.CkwAddPanel(this);
			keyWords[19] = new Dbasic.KeyWords.AddObjects.CkwAddRadioBtn(this);
			keyWords[20] = new Dbasic.KeyWords.AddObjects.CkwAddCheckBox(this);
			keyWords[21] = new Dbasic.KeyWords.AddObjects.CkwAddImage(this);
			keyWords[22] = new Dbasic.KeyWords.AddObjects.CkwAddLabel(this);
			keyWords[23] = new Dbasic.KeyWords.AddObjects.CkwAddTimer(this);
			keyWords[24] = new Dbasic.KeyWords.CMath.CkwRound(this);
			keyWords[25] = new Dbasic.KeyWords.CkwReturn(this);
			keyWords[26] = new Dbasic.KeyWords.CkwGoto(this);
			keyWords[27] = new Dbasic.KeyWords.CkwDoEvents(this);
			keyWords[28] = new Dbasic.KeyWords.CString.CkwStrLength(this);
			keyWords[29] = new Dbasic.KeyWords.CString.CkwStrReplace(this);
			keyWords[30] = new Dbasic.KeyWords.CString.CkwStrIndexOf(this);
			keyWords[31] = new Dbasic.KeyWords.CString.CkwStrInsert(this);
			keyWords[32] = new Dbasic.KeyWords.CString.CkwStrRemove(this);
			keyWords[33] = new Dbasic.KeyWords.CString.CkwStrAt(this);
			keyWords[34] = new Dbasic.KeyWords.CString.CkwStrToLower(this);
			keyWords[35] = new Dbasic.KeyWords.CString.CkwStrToUpper(this);
			keyWords[36] = new Dbasic.KeyWords.CString.CkwSubString(this);
			keyWords[37] = new Dbasic.KeyWords.CFiles.CkwFileOpen(this);
			keyWords[38] = new Dbasic.KeyWords.CFiles.CkwFileRead(this);
			keyWords[39] = new Dbasic.KeyWords.CFiles.CkwFileReadToEnd(this);
			keyWords[40] = new Dbasic.KeyWords.CFiles.CkwFileWrite(this);
			keyWords[41] = new Dbasic.KeyWords.CFiles.CkwFileClose(this);
			keyWords[42] = new Dbasic.KeyWords.CFiles.CkwFileExist(this);
			keyWords[43] = new Dbasic.KeyWords.CFiles.CkwFilePut(this);
			keyWords[44] = new Dbasic.KeyWords.CFiles.CkwFileGet(this);
			keyWords[45] = new Dbasic.KeyWords.CFiles.CkwFileDel(this);
			keyWords[46] = new Dbasic.KeyWords.CFiles.CkwFileCopy(this);
			keyWords[47] = new Dbasic.KeyWords.CFiles.CkwFileName(this);
			keyWords[48] = new Dbasic.KeyWords.CFiles.CkwFileDirName(this);
			keyWords[49] = new Dbasic.KeyWords.CFiles.CkwFileSize(this);
			keyWords[50] = new Dbasic.KeyWords.CkwAppClose(this);
			keyWords[51] = new Dbasic.KeyWords.CMath.CkwASin(this);
			keyWords[52] = new Dbasic.KeyWords.CMath.CkwACos(this);
			keyWords[53] = new Dbasic.KeyWords.CMath.CkwATan(this);
			keyWords[54] = new Dbasic.KeyWords.CMath.CkwLog(this);
			keyWords[55] = new Dbasic.KeyWords.CMath.CkwLN(this);
			keyWords[56] = new Dbasic.KeyWords.CMath.CkwInt(this);
			keyWords[57] = new Dbasic.KeyWords.CMath.CkwMax(this);
			keyWords[58] = new Dbasic.KeyWords.CMath.CkwMin(this);
			keyWords[59] = new Dbasic.KeyWords.CMath.CkwAbs(this);
			keyWords[60] = new Dbasic.KeyWords.CkwRnd(this);
			keyWords[61] = new Dbasic.KeyWords.Time.CkwTimeS(this);
			keyWords[62] = new Dbasic.KeyWords.Time.CkwTimeM(this);
			keyWords[63] = new Dbasic.KeyWords.Time.CkwTimeH(this);
			keyWords[64] = new Dbasic.KeyWords.Time.CkwDate(this);
			keyWords[65] = new Dbasic.KeyWords.Time.CkwDateNow(this);
			keyWords[66] = new Dbasic.KeyWords.Time.CkwDateFormat(this);
			keyWords[67] = new Dbasic.KeyWords.Time.CkwDateParse(this);
			keyWords[68] = new Dbasic.KeyWords.Time.CkwDateAdd(this);
			keyWords[69] = new Dbasic.KeyWords.Time.CkwDateYear(this);
			keyWords[70] = new Dbasic.KeyWords.Time.CkwDateMonth(this);
			keyWords[71] = new Dbasic.KeyWords.Time.CkwDateDay(this);
			keyWords[72] = new Dbasic.KeyWords.Time.CkwDateDayOfYear(this);
			keyWords[73] = new Dbasic.KeyWords.Time.CkwDateDayOfWeek(this);
			keyWords[74] = new Dbasic.KeyWords.Time.CkwTimeHour(this);
			keyWords[75] = new Dbasic.KeyWords.Time.CkwTimeMinute(this);
			keyWords[76] = new Dbasic.KeyWords.Time.CkwTimeSecond(this);
			keyWords[77] = new Dbasic.KeyWords.Time.CkwDateD(this);
			keyWords[78] = new Dbasic.KeyWords.Time.CkwDateM(this);
			keyWords[79] = new Dbasic.KeyWords.Time.CkwDateY(this);
			keyWords[80] = new Dbasic.KeyWords.Time.CkwTime(this);
			keyWords[81] = new Dbasic.KeyWords.Time.CkwTimeFormat(this);
			keyWords[82] = new Dbasic.KeyWords.Time.CkwTimeParse(this);
			keyWords[83] = new Dbasic.KeyWords.Time.CkwTimeAdd(this);
			keyWords[84] = new Dbasic.KeyWords.CkwSound(this);
			keyWords[85] = new Dbasic.KeyWords.CkwWaitCursor(this);
			keyWords[86] = new Dbasic.KeyWords.CString.CkwChr(this);
			keyWords[87] = new Dbasic.KeyWords.CString.CkwAsc(this);
			keyWords[88] = new Dbasic.KeyWords.CString.CkwFormat(this);
			keyWords[89] = new Dbasic.KeyWords.CkwControl(this);
			keyWords[90] = new Dbasic.KeyWords.CkwAddEvent(this);
			keyWords[91] = new Dbasic.KeyWords.CkwSender(this);
			keyWords[92] = new Dbasic.KeyWords.CString.CkwIsNumber(this);
			keyWords[93] = new Dbasic.KeyWords.CString.CkwIsDigit(this);
			keyWords[94] = new Dbasic.KeyWords.CString.CkwIsLetter(this);
			keyWords[95] = new Dbasic.KeyWords.CString.CkwIsPunctuation(this);
			keyWords[96] = new Dbasic.KeyWords.CkwNot(this);
			keyWords[97] = new Dbasic.KeyWords.CkwShell(this);
			keyWords[98] = new Dbasic.KeyWords.CkwSetTransparentColor(this);
			keyWords[99] = new Dbasic.KeyWords.CkwSIP(this);
			keyWords[100] = new Dbasic.KeyWords.CkwErrorLabel(this);
			keyWords[101] = new Dbasic.KeyWords.CMath.CkwSqrt(this);
			keyWords[102] = new Dbasic.KeyWords.CFiles.CkwFileGetByte(this);
			keyWords[103] = new Dbasic.KeyWords.CFiles.CkwFilePutByte(this);
			keyWords[104] = new Dbasic.KeyWords.CFiles.CkwFileSearch(this);
			keyWords[105] = new Dbasic.KeyWords.CFiles.CkwDirSearch(this);
			keyWords[106] = new Dbasic.KeyWords.CFiles.CkwAppPath(this);
			keyWords[107] = new Dbasic.KeyWords.CString.CkwStrCompare(this);
			keyWords[108] = new Dbasic.KeyWords.CkwMsgbox(this);
			keyWords[109] = new Dbasic.KeyWords.AddObjects.CkwAddArrayList(this);
			keyWords[110] = new Dbasic.KeyWords.AddObjects.CkwAddImageList(this);
			keyWords[111] = new Dbasic.KeyWords.CFiles.CkwDirExist(this);
			keyWords[112] = new Dbasic.KeyWords.CFiles.CkwDirCreate(this);
			keyWords[113] = new Dbasic.KeyWords.CFiles.CkwDirDel(this);
			keyWords[114] = new Dbasic.KeyWords.CkwCPPC(this);
			keyWords[115] = new Dbasic.KeyWords.AddObjects.CkwAddObject(this);
			keyWords[116] = new Dbasic.KeyWords.CkwRGB(this);
			keyWords[117] = new Dbasic.KeyWords.CkwArrayLen(this);
			keyWords[118] = new Dbasic.KeyWords.CkwB4PObject(this);
			keyWords[119] = new Dbasic.KeyWords.CkwArrayCopy(this);
			keyWords[120] = new Dbasic.KeyWords.CkwIsNull(this);
			// Slot 121 is also used directly by RunCode for assignments to variables.
			keyWords[121] = new Dbasic.KeyWords.CkwLet(this);
			keyWords[122] = new Dbasic.KeyWords.CkwSleep(this);
			keyWords[123] = new Dbasic.KeyWords.CString.CkwStrSplit(this);
			// These keys list the properties whose cases appear in SharedProperties.
			htSharedProperties.Add("text", null);
			htSharedProperties.Add("left", null);
			htSharedProperties.Add("top", null);
			htSharedProperties.Add("width", null);
			htSharedProperties.Add("height", null);
			htSharedProperties.Add("visible", null);
			htSharedProperties.Add("enabled", null);
			htSharedProperties.Add("focus", null);
			htSharedProperties.Add("bringtofront", null);
			htSharedProperties.Add("color", null);
			htSharedProperties.Add("fontcolor", null);
			htSharedProperties.Add("fontsize", null);
			htSharedProperties.Add("refresh", null);
			htSharedProperties.Add("dispose", null);
			htSharedProperties.Add("name", null);
		}

		/// <summary>
		/// Evaluates from the word after place.WordI; with returnType true the result is a string,
		/// otherwise a number in vDouble with its text in vString.
		/// </summary>
		public RunReturn RunCode(Place place, bool returnType, bool stopAtEndOfLine, ref Locals locals)
		{
			Line line = (Line)lines[place.LineI];
			// Fast path: when the next word is flagged Immediate and is a plain variable, string
			// or number, its value is returned without running the full evaluator or reading
			// further words.
			if (place.WordI > -1 && place.WordI < line.words.Count - 1)
			{
				Word word = (Word)line.words[place.WordI + 1];
				if ((word.KeyWord & CConstants.Immediate) == CConstants.Immediate)
				{
					if(word.wordType == Word.WordType.Variable || word.wordType == Word.WordType.String || word.wordType == Word.WordType.Number)
					{
						place.WordI++;
						string value = "";
						if (word.wordType == Word.WordType.Variable)
						{
							if ((word.KeyWord & CConstants.Global) == CConstants.Global)
								value = (string)globals.Reg[word.Value];
							else
								value = (string)locals.Reg[word.Value];
						}
						else
							value = word.Value;
						// In numeric mode an empty or missing value counts as 0, so an unset
						// variable evaluates to 0 instead of failing to parse.
						if(!returnType)
						{
							if(value == "" || value == null)
								value = "0";
							return new RunReturn(place, value, double.Parse(value, cul), word);
						}
						else
						{
							// In string mode a missing value becomes an empty string.
							if(value == null)
								value = "";
							return new RunReturn(place, value, 0, word);
						}
					}
				}
			}
			// Both branches pass a fresh buffer and -1, which means no start position for the
			// numeric part is inherited from a string-mode caller.
			if(returnType)
				return RunCode(place, returnType, stopAtEndOfLine, new StringBuilder(), -1, ref locals);
			else
				return RunCode(place, returnType, stopAtEndOfLine, new StringBuilder(), -1, ref locals);
		}

		/// <summary>
		/// Main evaluator; it appends each word's value to s and either returns that text or parses
		/// it as a formula, and s and firstWordPlaceFromSTRING let a string-mode caller hand over
		/// the left operand already read.
		/// </summary>
		public RunReturn RunCode(Place place, bool returnType, bool stopAtEndOfLine, StringBuilder s, int firstWordPlaceFromSTRING, ref Locals locals)
		{
			try
			{
				Line line = new Line();
				string value = null;
				double vDouble = 0;
				int conditionDepth = 0;
				// Position of the first word of the current numeric part; its Level caches how the
				// formula was solved last time, where -2 means a plain number and a positive value
				// is an index into alFmla.
				int firstWordPlaceFromMATH = place.WordI + 1;
				Word word = new Word();
				bool srchFmla = false;
				double[] sNum = null;
				bool IIFflag = false;
				// Next free sNum slot; slot 1 holds the 0 of the "0+" prefix that
				// cvrtStringToFormula adds, so operands start at 2.
				int firstNumI = 2;
				// Slot of an operand that follows a unary minus; it is negated once that operand
				// has been stored.
				int negNumI = 0;
				// A numeric sub-evaluation started from string mode begins at the operand that
				// string mode had already read.
				if(!returnType && firstWordPlaceFromSTRING > 0)
					firstWordPlaceFromMATH = firstWordPlaceFromSTRING;
				while(place.LineI < lines.Count)
				{
					line = (Line)lines[place.LineI];
					while(place.WordI < line.words.Count - 1)
					{
						place.WordI++;
						word = (Word)line.words[place.WordI];
						// The operand recorded after a unary minus has now been stored, so its
						// sign is flipped here.
						if(negNumI > 0 && firstNumI > negNumI)
						{
							sNum[negNumI] = -sNum[negNumI];
							negNumI = 0;
						}
						// Only the first word is checked: a positive Level on it means this
						// formula was solved before, so operands are collected into sNum and the
						// recorded steps are replayed instead of parsing the text again.
						if(!srchFmla)
						{
							srchFmla = true;
							if(word.Level > 0)
							{
								// Words whose KeyWord is 0 or above 6 are the only ones whose
								// cached level is used; sNum is sized from the operand count
								// stored at alFmla[Level-1].
								if(word.KeyWord == 0 || word.KeyWord > 6)
								{
									sNum = new double[(int)alFmla[word.Level-1] + 1];
									sNum[1] = 0;
									returnType = false;
									IIFflag = true;
								}
							}
						}
						switch (word.wordType)
						{
							// A General word ends the expression; the position steps back so that
							// the caller reads it, and StartSub uses this to find "end sub".
							case Word.WordType.General:
								place.WordI--;
								goto endCondition;

							case Word.WordType.String:
								value = word.Value;
								s.Append(value);
								if(IIFflag)
									sNum[firstNumI++] = double.Parse(value, cul);
								break;

							case Word.WordType.Number:
								if(IIFflag)
									sNum[firstNumI++] = double.Parse(word.Value, cul);
								value = word.Value;
								s.Append(value);
								break;

							case Word.WordType.Operator:
								// "&" joins strings; in numeric mode it ends the numeric part,
								// which returns to the string-mode caller that then handles the
								// join, and the first word gets Level -3.
								if(word.Value == "&")
								{
									if(!returnType)
									{
										Word wordX = GetWord(place.LineI, firstWordPlaceFromMATH);
										wordX.Level = -3;
										((Line)lines[place.LineI]).words[firstWordPlaceFromMATH] = wordX;
										place.WordI--;
										goto endCondition;
									}
									// After a join, a later arithmetic operator starts its numeric
									// part at the word after the "&".
									firstWordPlaceFromMATH = place.WordI + 1;
									break;
								}
								// Parentheses are counted only in numeric mode; a ")" that would
								// take the depth below zero belongs to the caller, so evaluation
								// stops before it.
								if (word.Value == "(" && !returnType)
									conditionDepth++;
								else if (word.Value == ")")
									conditionDepth--;
								if(conditionDepth < 0)
								{
									place.WordI--;
									goto endCondition;
								}
								if(!returnType)
								{
									value = word.Value;
									// A minus at the start or after "(" is unary and becomes "0-",
									// with 0 stored as its operand; after another operator, such
									// as in 3*-2, the next operand is marked for negation.
									if(word.Value == "-")
									{
										if(s.Length == 0 || s[s.Length - 1] == '(')
										{
											value = "0-";
											if(IIFflag)
												sNum[firstNumI++] = 0;
										}
										else if(IIFflag && "+-*/^d".IndexOf(s[s.Length - 1]) > -1)
											negNumI = firstNumI;
									}
									// "-(" is rewritten as "-1*(" by cvrtStringToFormula, so the
									// cached path stores the matching 1.
									if(IIFflag && word.Value == "(" && s.Length > 0 && s[s.Length - 1] == '-')
										sNum[firstNumI++] = 1;
								}
								else
								{
									// In string mode an arithmetic operator switches to numeric
									// evaluation; for "(" the position steps back so that the
									// bracket is read again, while for other operators the last
									// value is taken back out of s and becomes the left operand.
									if (word.Value == "(")
									{
										value = null;
										place.WordI--;
										word.Value = null;
									}
									else
									{
										if(value == null || value == "")
											value = "0";
										else
											s.Remove(s.Length - value.Length, value.Length);
									}
									// Example: in string mode for a + 2 with a = 5, "5" is removed
									// from s and the numeric call starts from "5+" and returns 7,
									// and "7" is appended.
									RunReturn subRunReturn = RunCode(place , false, true, new StringBuilder(value + word.Value), firstWordPlaceFromMATH,  ref locals);
									value = subRunReturn.vDouble.ToString(cul);
									place = subRunReturn.place;
									line = (Line)lines[place.LineI];
								}
								s.Append(value);
								break;

							case Word.WordType.KeyWord:
								// The keyword handler consumes its own arguments and returns the
								// position where it stopped, which the loop continues from.
								CkeyWords keyWord = keyWords[word.KeyWord];
								MethodReturn methodReturn = keyWord.Run(place, ref locals);
								// A return, exit or goto inside the keyword unwinds the whole
								// evaluation with an empty result.
								if (blnExitFlag || blnReturnFlag)
									return new RunReturn(place, "", 0, new Word());
								place = methodReturn.place;
								value = methodReturn.vString;
								s.Append(value);
								line = (Line)lines[place.LineI];
								if(IIFflag)
									sNum[firstNumI++] = double.Parse(value, cul);
								break;

							case Word.WordType.Control:
								// The control's handler reads or assigns the property that
								// follows, depending on the Assign flag on the word.
								CControls cControls = ((WrapControl)htControls[word.Value]).cControl;
								bool blnAssign = (word.KeyWord & CConstants.Assign) == CConstants.Assign;
								MethodReturn controlReturn = cControls.Run(word.Value, place, blnAssign, ref locals);
								place = controlReturn.place;
								value = controlReturn.vString;
								s.Append(value);
								line = (Line)lines[place.LineI];
								if(IIFflag)
									sNum[firstNumI++] = double.Parse(value, cul);
								break;

							case Word.WordType.SubCall:
								if (blnReturnFlag)
									return new RunReturn(place, "", 0, new Word());
								
								Hashtable localsReg = new Hashtable();
								// Word 1 of the sub header holds the negated parameter count, and
								// the parameter names follow it from word 2.
								Place subsPlace = (Place)htSubs[word.Value];
								Word subsWord = (Word)((Line)lines[subsPlace.LineI]).words[1];
								int i = 1;
								// Each argument is evaluated as a string in the caller's locals
								// and bound to the matching parameter name in the new locals.
								if(subsWord.KeyWord < 0)
								{
									for(int j = 0, n = -subsWord.KeyWord; j < n; j++)
									{
										place.WordI++;
										RunReturn subRunReturn = RunCode(place, true, true, ref locals);
										place = subRunReturn.place;
										subsWord = (Word)((Line)lines[subsPlace.LineI]).words[++i];
										// A global parameter receives the object left in
										// returnObject, such as a whole array, and replaces any
										// global array of that name.
										if (subsWord.KeyWord == CConstants.GlobalParameter)
										{
											globals.Arrays.Remove(subsWord.Value);
											globals.Arrays.Add(subsWord.Value,returnObject);
										}
										else
										{
											localsReg.Add(subsWord.Value, subRunReturn.vString);
										}
									}
									place.WordI++;
								}
								// The parameter loop must not run past the end of the line;
								// reaching the end means an argument is missing.
								if (place.WordI >= line.words.Count)
									throw new Exception("Missing parameters.");
								value = StartSub(subsPlace, localsReg);
								s.Append(value);
								if(IIFflag)
									sNum[firstNumI++] = double.Parse(value, cul);
								break;

							case Word.WordType.Variable:
								// Assignment is given to the Let handler with the position stepped
								// back so that the handler sees the variable name.
								if ((word.KeyWord & CConstants.Assign) == CConstants.Assign)
								{
									place.WordI--;
									CkeyWords keyWord1 = keyWords[121];
									MethodReturn subRunReturn2 = keyWord1.Run(place, ref locals);
									place = subRunReturn2.place;
									value = subRunReturn2.vString;
									s.Append(value);
									line = (Line)lines[place.LineI];
								}
								else 
								{
									if ((word.KeyWord & CConstants.Global) == CConstants.Global)
									{
										// Array reads go through GetArray, which consumes the
										// index expressions and leaves the position after the
										// closing bracket.
										if ((word.KeyWord & CConstants.Array) == CConstants.Array)
											value = GetArray(ref place, ref locals, word.Value);
										else
											value = (string)globals.Reg[word.Value];
									}
									else
										value = (string)locals.Reg[word.Value];
										
									// An unset variable reads as "" in string mode and as "0" in
									// numeric mode.
									if(value == "" || value == null)
									{
										if(!returnType)
											value = "0";
									}
									s.Append(value);
								}
								if(IIFflag)
									sNum[firstNumI++] = double.Parse(value, cul);
								break;

							case Word.WordType.Label:
								break;

						}
					}
					// Without stopAtEndOfLine, evaluation continues with the first word of the
					// next line, which is how StartSub runs a whole sub body.
					if (stopAtEndOfLine)
						break;
					else
					{
						place.WordI = -1;
						place.LineI++;
					}
				}
				endCondition:;
				// Numeric result: a cached plain number is parsed, a cached formula is replayed,
				// and otherwise the text is parsed and solved, with the way it was solved stored
				// on the first word.
				if(!returnType)
				{
					string s2 = s.ToString();
					Word wordX = GetWord(place.LineI, firstWordPlaceFromMATH);
					if(wordX.Level == -2)
						vDouble = double.Parse(s2, cul);
					else 
					{
						// Replays the recorded steps on the operands collected in sNum, with a
						// pending unary minus applied first.
						if(IIFflag)
						{
							if(negNumI > 0)
								sNum[negNumI] = -sNum[negNumI];
							vDouble = calcSolvedFormula(wordX.Level, sNum);
							return new RunReturn(place, vDouble.ToString(cul), vDouble,word);
						}
						if (cvrtStringToFormula(s2))
						{
							// Formulas in exponent notation are solved without being recorded,
							// because the exponent marker is parsed as an operator.
							if (wordX.Level == 0 && s2.ToLower().IndexOf("e") == -1)
							{
								// Level points just past the two header entries that
								// calcFormula(true) is about to add, so alFmla[Level-1] is the
								// operand count and alFmla[Level] is the step length.
								wordX.Level = alFmla.Count + 1;
								((Line)lines[place.LineI]).words[firstWordPlaceFromMATH] = wordX;
								vDouble = calcFormula(true);
							}
							else
								vDouble = calcFormula(false);
						}
						else
						{
							// Text with no operator is marked -2, so later runs parse it directly.
							wordX.Level = -2;
							((Line)lines[place.LineI]).words[firstWordPlaceFromMATH] = wordX;
							vDouble = double.Parse(s2, cul);
						}
					}
				}
				return new RunReturn(place, s.ToString(), vDouble, word);
			}
			catch (CException ex)
			{
				// Errors that already carry line information pass through unchanged.
				throw ex;
			}
			catch (Exception ex)
			{
				// Errors raised inside reflected library calls arrive wrapped, so the inner
				// message is the one reported.
				if(ex is TargetInvocationException && ex.InnerException != null)
					ThrowError(ex.InnerException.Message, place.LineI);
				else
					ThrowError(ex.Message, place.LineI);
			}
			// Never reached, because ThrowError always throws; C# still needs a return on every
			// path.
			return new RunReturn();
		}

		/// <summary>
		/// Runs a sub body with the given parameters as its locals and returns the value of its
		/// return expression, or "" if it ends without one.
		/// </summary>
		public string StartSub(Place subsPlace, Hashtable localsReg)
		{
			try
			{
				// Execution begins at the first word of the line after the header.
				subsPlace = new Place(subsPlace.LineI + 1, -1);
				blnReturnFlag = false;
				Locals locals = new Locals();
				locals.Reg = localsReg;
				while (true)
				{
					try
					{
						// The body runs across lines until a keyword raises blnReturnFlag or a
						// General word stops it; otherwise the stopping word has to be "end sub".
						RunReturn runReturn = RunCode(subsPlace, true, false, ref locals);
						string value = "";
						// While quitting, the flag is left set so that every caller unwinds too.
						if (blnReturnFlag)
						{
							if (!blnQuitFlag)
							{
								blnReturnFlag = false;
								// A goto is raised as a return so that nested evaluation unwinds,
								// then the body restarts at the target.
								if (blnGotoFlag)
								{
									blnGotoFlag = false;
									subsPlace = gotoPlace;
									continue;
								}
								Place place2 = ReturnPlace;
								{
									RunReturn runReturn2 = RunCode(place2, true, true,ref locals);
									value = runReturn2.vString;
								}
							}
						}
						else
							if (runReturn.word.Value != "end sub")
								ThrowError("Syntax error.", runReturn.place.LineI);
						return value;
					}
					catch 
					{ 
						// A "~error" entry in the locals gives the place to resume from after an
						// error, unless the sub is already unwinding.
						if(locals.Reg.Contains("~error") && !blnReturnFlag)
						{
							subsPlace = (Place)locals.Reg["~error"];
							continue;
						}
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				// The sub name is recovered for the message by finding the htSubs entry that
				// points at the line before the start; "?????" remains if none matches.
				string subName = "?????";
				try
				{
					Place headerPlace = new Place(subsPlace.LineI - 1, 1);
					foreach (DictionaryEntry de in htSubs)
					{
						if (((Place)de.Value).Equals(headerPlace))
						{
							subName = (string)de.Key;
							break;
						}
					}
				}
				catch
				{
				}
				// Errors are reported here and not passed on, so the calling code continues with
				// an empty result.
				ShowError(ex, subName);
				return "";
			}
		}

		/// <summary>
		/// Order matters: state is reset, assemblies are loaded before the designer and objects are
		/// built, and the "globals" sub runs before "app_start".
		/// </summary>
		public void StartProgram()
		{
			if (htClassInfo != null)
				htClassInfo.Clear();
			if (CObject.htObjectsNames != null)
				CObject.htObjectsNames.Clear();
			htControls = new Hashtable();
			alFmla = new ArrayList();
			returnObject = null;
			// Streams from a previous run are closed before the table is replaced.
			if (htStreams != null && htStreams.Count > 0)
				foreach (DictionaryEntry de in htStreams)
					((IStream)de.Value).Close();
			htStreams = new Hashtable(0);
			blnExitFlag = false;
			blnGotoFlag = false;
			blnReturnFlag = false;
			blnQuitFlag = false;
			dateFormat = "MM/dd/yyyy";
			timeFormat = "HH:mm";
			transColor = Color.Violet;
			try
			{
				if (alAssembly.Count > 0)
					LoadAssemblies();
				CBuildDesigner.BuildDesigner();
				BuildObjects();
				Cursor.Current = Cursors.Default;
				// The "globals" sub runs with the globals object as its locals, so its variables
				// become global.
				if(htSubs.Contains("globals"))
				{
					Place globalsPlace = (Place)htSubs["globals"];
					RunCode(globalsPlace,true,false,ref globals);
				}
			}
			catch(Exception ex)
			{
				Cursor.Current = Cursors.Default;
				// A failure while loading stops the program before "app_start" runs.
				MessageBox.Show("Error loading program.\r\n"+ex.Message, "Basic4ppc",
					MessageBoxButtons.OK, MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);
				return;
			}
			try
			{
				tdRunning = Thread.CurrentThread;
				Place place = (Place)htSubs["app_start"];
				StartSub(place, new Hashtable());
			}
			catch
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Always throws; the message holds the line number, the line text without tabs and the
		/// description.
		/// </summary>
		public void ThrowError(string message, int line)
		{
			throw new CException("Line number: "+line+"\r\n\r\n"+((Line)lines[line]).text.Replace("\t","")+"\r\nError description: \r\n"+message);
		}

		/// <summary>
		/// Adds one object for each CRLF-terminated line of objectsText; text after the last CRLF
		/// is not added.
		/// </summary>
		private void BuildObjects()
		{
			int lastI = 0;
			int i = objectsText.IndexOf("\r\n");
			while(i > -1)
			{
				CObject.ShortAdd(objectsText.Substring(lastI,i-lastI));
				lastI = i + 2;
				i = objectsText.IndexOf("\r\n",lastI);
			}
		}

		/// <summary>
		/// Asks whether to continue after an error, pausing running timers during the dialog so
		/// that their events do not run meanwhile.
		/// </summary>
		public void ShowError(Exception ex, string subName)
		{
			errorMessage = ex.Message;
			Cursor.Current = Cursors.Default;
			if (blnQuitFlag)
				return;
			ArrayList alTimersChanged = new ArrayList();
			foreach (DictionaryEntry de in htControls)
			{
				WrapControl cc = (WrapControl)de.Value;
				if (cc.cControl is CTimer && ((System.Windows.Forms.Timer)cc.control).Enabled)
				{
					((CEnhancedTimer)cc.control).Enabled = false;
					alTimersChanged.Add(cc.control);
				}
			}
			// "No" sets the quit and return flags, which makes every running sub unwind, and
			// closes the main form; "Yes" restarts the timers that were paused.
			if (MessageBox.Show("An error occurred on sub " + subName + ".\r\n\r\n" + ex.Message +
				"\r\nContinue?", "Basic4ppc",
				MessageBoxButtons.YesNo, MessageBoxIcon.Error,
				MessageBoxDefaultButton.Button1) == DialogResult.No)
			{
				blnQuitFlag = true;
				blnReturnFlag = true;
				if(mainForm != null)
					mainForm.Close();
			}
			else
				foreach (CEnhancedTimer itTimer in alTimersChanged)
					itTimer.Enabled = true;
		}

		/// <summary>
		/// Stops the program: flags make running subs unwind, streams are closed, forms other than
		/// the main one are closed, timers stop and disposable objects are disposed before the
		/// message loop of the thread exits.
		/// </summary>
		public void CloseProgram()
		{
			if (CObject.htObjectsNames != null)
				CObject.htObjectsNames.Clear();
			blnQuitFlag = true;
			blnReturnFlag = true;
			foreach (DictionaryEntry de in htStreams)
				((IStream)de.Value).Close();
			htStreams.Clear();

			foreach (DictionaryEntry de in htControls)
			{
				WrapControl cc = (WrapControl)de.Value;
				if (cc.cControl is Cform && cc.control != mainForm)
					((CEnhancedForm)cc.control).Close();
				else if (cc.cControl is CTimer)
					((CEnhancedTimer)cc.control).Enabled = false;
				else if (cc.cControl is CObject)
				{
					try
					{
						Other.SWrapObject wObj = (Other.SWrapObject)cc.control;
						object vObj = wObj.Object;
						if (vObj != null && vObj is System.IDisposable)
							((System.IDisposable)vObj).Dispose();
					}
					catch{}
				}
			}
			htControls.Clear();
			mainForm = null;
			shownForm = null;
			returnObject = null;
			Cursor.Current = Cursors.Default;
			Application.ExitThread();
		}

		/// <summary>
		/// Reads a global array element; the position starts before the "(" and ends after the ")".
		/// </summary>
		private string GetArray(ref Place place, ref Locals locals, string varName)
		{
			place.WordI++;
			RunReturn subRunReturn;
			string str = nextWord(false, ref place).Value;
			// "name()" yields the whole array through returnObject with an empty string result.
			if (str == ")")
			{
				place.WordI++;
				returnObject = globals.Arrays[varName];
				return "";
			}
			else
			{
				subRunReturn = RunCode(place, false, true, ref locals);
				place = subRunReturn.place;
				int i = (int)subRunReturn.vDouble;
				// Each following "," adds a dimension, up to three; in the one- and two-index
				// cases the call that found no comma has already consumed the ")".
				if (nextWord(true, ref place).Value == ",")
				{
					subRunReturn = RunCode(place, false, true, ref locals);
					place = subRunReturn.place;
					int j = (int)subRunReturn.vDouble;
					if (nextWord(true, ref place).Value == ",")
					{
						subRunReturn = RunCode(place, false, true, ref locals);
						place = subRunReturn.place;
						int k = (int)subRunReturn.vDouble;
						// In the three-index case no comma test follows, so the ")" is skipped
						// here.
						place.WordI++;
						Array ar3 = (Array)globals.Arrays[varName];
						object obj3 = ar3.GetValue(new int[3] { i, j, k });
						// An element that is null reads as ""; other values are converted to text
						// with the fixed culture.
						if (obj3 == null)
							return "";
						else
							return (string)Convert.ChangeType(obj3, typeof(string), cul);
					}
					else
					{
						Array ar2 = (Array)globals.Arrays[varName];
						object obj2 = ar2.GetValue(new int[2] { i, j });
						if (obj2 == null)
							return "";
						else
							return (string)Convert.ChangeType(obj2, typeof(string), cul);
					}
				}
				else
				{
					Array ar1 = (Array)globals.Arrays[varName];
					object obj1 = ar1.GetValue(i);
					if (obj1 == null)
						return "";
					else
						return (string)Convert.ChangeType(obj1, typeof(string), cul);
				}
			}
		}

		/// <summary>
		/// Evaluates a chain of comparisons left to right with no precedence between "and" and
		/// other connectors, stopping at ")", "then" or the end of the line.
		/// </summary>
		public bool Condition(ref Place place, ref Locals locals)
		{
			bool compareAnswer;
			Word word;
			string rString, lString, opr;
			Place lFirstPlace, rFirstPlace;
			RunReturn runReturn;
			bool orFlag;
			do
			{
				// A nested group is evaluated recursively; the opener's Level holds the negated
				// index to resume from after the group.
				word = GetWord(place.LineI, place.WordI + 1);
				if(word.KeyWord == CConstants.ConditionOpener)
				{
					place.WordI++;
					compareAnswer = Condition(ref place, ref locals);
					place.WordI = -word.Level;
				}
				else
				{
					lFirstPlace = new Place(place.LineI, place.WordI + 1);
					runReturn = RunCode(place, true, true, ref locals);
					place = runReturn.place;
					lString = runReturn.vString;
					// A bare value without a comparison operator must read as true or false.
					if(CheckNextWord(place))
					{
						if((word = nextWord(true, ref place)).KeyWord == CConstants.Condition)
						{
							opr = word.Value;
							rFirstPlace = new Place(place.LineI, place.WordI + 1);
							runReturn = RunCode(place, true, true, ref locals);
							place = runReturn.place;
							rString = runReturn.vString;
							compareAnswer = Compare(lString, opr, rString, lFirstPlace, rFirstPlace);
							goto cond;
						}
					}

					place = runReturn.place;
					compareAnswer = bool.Parse(runReturn.vString);				
				}
				cond:
				if (!CheckNextWord(place))
					goto end;
				// "and" after a false result returns false at once; with any other connector, a
				// true result ends the loop with true, and a false result evaluates the next part.
				if ((word = nextWord(true, ref place)).Value == ")" || word.Value == "then")
					return compareAnswer;
				else
				if (orFlag = (word.Value == "and"))
				{
					if (!compareAnswer)
						return false;
				}
			} while (!compareAnswer || orFlag);
			return true;
			end: return compareAnswer;
		}

		/// <summary>
		/// Ordering comparisons parse both sides as numbers with "" read as 0; "=" and "&lt;&gt;"
		/// compare text.
		/// </summary>
		private bool Compare(string lSide, string opr, string rSide, Place lFirstPlace, Place rFirstPlace)
		{			
			switch (opr)
			{
				case ">":
					if (lSide == "")
						lSide = "0";
					if (rSide == "")
						rSide = "0";
					return (double.Parse(lSide,cul) > double.Parse(rSide,cul));

				case "<":
					if (lSide == "")
						lSide = "0";
					if (rSide == "")
						rSide = "0";
					return (double.Parse(lSide,cul) < double.Parse(rSide,cul));

				// An unset variable reads as "" in string mode, so it counts as equal to "0" when
				// the "" side starts with a variable.
				case "=":
					if((lSide == "0" && rSide == "") && GetWord(rFirstPlace.LineI, rFirstPlace.WordI).wordType == Word.WordType.Variable)
						return true;
					else
						if((rSide == "0" && lSide == "") && GetWord(lFirstPlace.LineI, lFirstPlace.WordI).wordType == Word.WordType.Variable)
							return true;
					return (lSide == rSide);
				
				case "<>":
					if((lSide == "0" && rSide == "") && GetWord(rFirstPlace.LineI, rFirstPlace.WordI).wordType == Word.WordType.Variable)
						return false;
					else
						if((rSide == "0" && lSide == "") && GetWord(lFirstPlace.LineI, lFirstPlace.WordI).wordType == Word.WordType.Variable)
							return false;
					return (lSide != rSide);

				case "<=":
				case "=<":
					if (lSide == "")
						lSide = "0";
					if (rSide == "")
						rSide = "0";
					return (double.Parse(lSide,cul) <= double.Parse(rSide,cul));

				case ">=":
				case "=>":
					if (lSide == "")
						lSide = "0";
					if (rSide == "")
						rSide = "0";
					return (double.Parse(lSide,cul) >= double.Parse(rSide,cul));

				default:
					ThrowError("Not a comparison character.", lFirstPlace.LineI);
					return false;
			}
		}

		/// <summary>
		/// Returns the next word; with proceed true the position also moves onto it.
		/// </summary>
		public Word nextWord(bool proceed, ref Place place)
		{
			Line line = (Line)lines[place.LineI];
			Word word;
			if (proceed)
			{
				place.WordI++;
				word = (Word)line.words[place.WordI];
			}
			else
				word = (Word)line.words[place.WordI + 1];
			return word;
		}

		public Word GetWord(int lineI, int wordI)
		{
			return (Word)((Line)lines[lineI]).words[wordI];
		}

		/// <summary>
		/// True while the position is before the last word of its line.
		/// </summary>
		public bool CheckNextWord(Place place)
		{
			return (place.WordI < ((Line)lines[place.LineI]).words.Count - 1);
		}

		/// <summary>
		/// Reads either one ARGB integer or three comma-separated R, G and B values.
		/// </summary>
		public Color GetColor(ref Place place, ref Locals locals)
		{
			int r = 0, g = 0, b = 0;
			RunReturn runReturn = RunCode(place, false, true, ref locals);
			place = runReturn.place;
			r = (int)runReturn.vDouble;
			if (CheckNextWord(place))
			{
				if (nextWord(false, ref place).Value == ",")
				{
					place.WordI++;
					Word aWord = nextWord(false, ref place);
					// After a single value, a following b, bf or f option belongs to the caller,
					// so the position steps back before the comma.
					if (aWord.Value == "b" || aWord.Value == "bf" || aWord.Value == "f")
					{
						place.WordI--;
						return Color.FromArgb(r);
					}
					else
					{
						runReturn = RunCode(place, false, true, ref locals);
						place = runReturn.place;
						g = (int)runReturn.vDouble;
						if (nextWord(true, ref place).Value != ",")
							ThrowError("Missing \",\"", place.LineI);
						runReturn = RunCode(place, false, true, ref locals);
						place = runReturn.place;
						b = (int)runReturn.vDouble;
						return Color.FromArgb(r, g, b);
					}
				}
			}
			return Color.FromArgb(r);
		}

		/// <summary>
		/// Parses "r,g,b" text; for "255,0,128" the commas at 3 and 5 give 255, 0 and 128.
		/// </summary>
		public static Color getColorFromString(string s)
		{
			int i, r, g, b;
			i = s.IndexOf(",", 0);
			r = int.Parse(s.Substring(0, i),cul);
			int j = s.IndexOf(",", i + 1);
			g = int.Parse(s.Substring(i + 1, j - i - 1),cul);
			b = int.Parse(s.Substring(j + 1, s.Length - j - 1),cul);
			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// A "~" prefix refers to an in-memory image: "~" alone returns returnObject, "~name.3"
		/// returns item 3 of an image list control, and "~name." with another control copies its
		/// image; any other text is a file path under b4pDir.
		/// </summary>
		public Bitmap BitmapFromString(string s)
		{
			if (s.Length > 0 && s[0] == '~')
			{
				int i = s.IndexOf(".");
				if (i == -1)
					return (Bitmap)returnObject;
				string cName = s.Substring(1, i - 1);
				if (htControls.Contains(cName))
				{
					object controlOrALcontrol = ((WrapControl)htControls[cName]).control;
					if(controlOrALcontrol is ArrayList)
					{
						int j = int.Parse(s.Substring(i + 1, s.Length - i - 1),cul);
						return (Bitmap)((ArrayList)controlOrALcontrol)[j];
					}
					else
						return new Bitmap(((IImage)controlOrALcontrol).ReturnImage);
				}
			}
			string path = Path.Combine(b4pDir, s);
			if (!File.Exists(path))
				throw new Exception("Missing file: \n" + path);
			return new Bitmap(path);
		}

		/// <summary>
		/// Gets or sets a property that all controls share; getters return the value as text and
		/// unknown properties leave the position unchanged.
		/// </summary>
		public MethodReturn SharedProperties(Control cmb, string property, ref Place place, bool assign, ref Locals locals)
		{			
			switch (property)
			{
				case "text":
					if (assign)
					{
						RunReturn runReturn = RunCode(place, true, true, ref locals);
						place = runReturn.place;
						cmb.Text = runReturn.vString;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, cmb.Text, 0);
				
				case "focus":
					cmb.Focus();
					return new MethodReturn(place);
				
				// Disposing also removes the control from htControls under its property name, so
				// later lookups by that name fail.
				case "dispose":
					cmb.Dispose();
					string name = ((IEnhancedControl)cmb).propName;
					htControls.Remove(name);
					return new MethodReturn(place);

				case "name":
					return new MethodReturn(place, ((IEnhancedControl)cmb).propName.ToString(cul), 0);

				case "refresh":
					cmb.Refresh();
					return new MethodReturn(place);

				case "bringtofront":
					cmb.BringToFront();
					return new MethodReturn(place);

				case "width":
					if (assign)
					{
						RunReturn runReturn = RunCode(place, false, true, ref locals);
						place = runReturn.place;
						cmb.Width = (int)runReturn.vDouble;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, cmb.Width.ToString(cul), 0);

				case "height":
					if (assign)
					{
						RunReturn runReturn = RunCode(place, false, true, ref locals);
						place = runReturn.place;
						cmb.Height = (int)runReturn.vDouble;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, cmb.Height.ToString(cul), 0);

				case "left":
					if (assign)
					{
						RunReturn runReturn = RunCode(place, false, true, ref locals);
						place = runReturn.place;
						cmb.Left = (int)runReturn.vDouble;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, cmb.Left.ToString(cul), 0);

				case "top":
					if (assign)
					{
						RunReturn runReturn = RunCode(place, false, true, ref locals);
						place = runReturn.place;
						cmb.Top = (int)runReturn.vDouble;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, cmb.Top.ToString(cul), 0);

				// Only "true", "false", "1" and "0" are accepted; anything else throws, so the
				// break after it is never reached.
				case "visible":
					if (assign)
					{
						RunReturn runReturn = RunCode(place, true, true, ref locals);
						place = runReturn.place;
						if (runReturn.vString == "false" || runReturn.vString == "0")
						{
							cmb.Visible = false;
							return new MethodReturn(place);
						}
						else
							if (runReturn.vString == "true" || runReturn.vString == "1")
						{
							cmb.Visible = true;
							return new MethodReturn(place);
						}
						else
							ThrowError("Syntax error", place.LineI);
					}
					else
						return new MethodReturn(place, cmb.Visible.ToString(cul).ToLower(), 0);
					break;

				case "enabled":
					if (assign)
					{
						RunReturn runReturn = RunCode(place, true, true, ref locals);
						place = runReturn.place;
						if (runReturn.vString == "false" || runReturn.vString == "0")
						{
							cmb.Enabled = false;
							return new MethodReturn(place);
						}
						else
							if (runReturn.vString == "true" || runReturn.vString == "1")
						{
							cmb.Enabled = true;
							return new MethodReturn(place);
						}
						else
							ThrowError("Syntax error", place.LineI);
					}
					else
						return new MethodReturn(place, cmb.Enabled.ToString(cul).ToLower(), 0);
					break;

				// Colours are read through GetColor and returned as ARGB integers, which GetColor
				// can read back as a single value.
				case "color":
					if (assign)
					{
						cmb.BackColor = GetColor(ref place, ref locals);
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, cmb.BackColor.ToArgb().ToString(cul), 0);

				case "fontcolor":
					if (assign)
					{
						cmb.ForeColor = GetColor(ref place, ref locals);
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, cmb.ForeColor.ToArgb().ToString(cul), 0);

				case "fontsize":
					if (assign)
					{
						RunReturn runReturn = RunCode(place, false ,true, ref locals);
						place = runReturn.place;
						cmb.Font = new Font(cmb.Font.Name,(float)runReturn.vDouble,cmb.Font.Style);
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, cmb.Font.Size.ToString(cul), 0);
			}
			return new MethodReturn(place);
		}

		/// <summary>
		/// Builds htClassInfo from the public types of each listed assembly; s names the current
		/// stage and is used as the caption if loading fails.
		/// </summary>
		private void LoadAssemblies()
		{
			string s = "";
			try
			{
				if (htClassInfo == null)
					htClassInfo = new Hashtable();
				else
					htClassInfo.Clear();
				foreach (string name in alAssembly)
				{
					Assembly a = Assembly.LoadFrom(Path.Combine(b4pDir, name));
					foreach (Type t in a.GetTypes())
					{
						CClassInfo classInfo = new CClassInfo();
						int consN = 1;
						// Constructors are named new1, new2 and so on in reflection order.
						foreach (ConstructorInfo cInfo in t.GetConstructors(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
						{
							string cname = "new" + consN.ToString(cul);
							SConstructInfo sInfo = new SConstructInfo(cInfo);
							foreach (ParameterInfo x in cInfo.GetParameters())
								sInfo.alParameters.Add(x.ParameterType);
							s = "construct";
							classInfo.htConstructors.Add(cname, sInfo);
							consN++;
						}
						foreach (MethodInfo mInfo in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
						{
							// The name tests are case-sensitive, so property and event accessors
							// such as get_X and add_X are skipped.
							if (!mInfo.Name.StartsWith("get") &&
								!mInfo.Name.StartsWith("set") &&
								!mInfo.Name.StartsWith("add") &&
								!mInfo.Name.StartsWith("remove") &&
								mInfo.Name != "Dispose")
							{
								SMethodInfo sMethod = new SMethodInfo(mInfo.ReturnType, mInfo);
								foreach (ParameterInfo x in mInfo.GetParameters())
									sMethod.alParameters.Add(x.ParameterType);
								string n = mInfo.Name.ToLower(cul);
								// Overloads get numbered names: a second "run" becomes "run2", a
								// third "run3".
								if(classInfo.htMethods.Contains(n))
								{
									int count=2;
									for(;count<100;count++)
										if(!classInfo.htMethods.Contains(n+count.ToString(cul)))
											break;
									n=n+count.ToString(cul);
								}
								s = "methods";
								classInfo.htMethods.Add(n, sMethod);
							}
						}
						foreach (PropertyInfo pInfo in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
						{
							// Properties whose lower-case names collide keep the last one found;
							// events and fields do the same through the indexer.
							if(classInfo.htProperties.Contains(pInfo.Name.ToLower(cul)))
								classInfo.htProperties.Remove(pInfo.Name.ToLower(cul));
							classInfo.htProperties.Add(pInfo.Name.ToLower(cul), pInfo);
						}
						foreach (EventInfo eInfo in t.GetEvents(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
						{
							s = "event";
							classInfo.htEvents[eInfo.Name.ToLower(cul)] = eInfo;
						}
						foreach (FieldInfo fInfo in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
						{
							s = "field";
							classInfo.htFields[fInfo.Name.ToLower(cul)] = fInfo;
						}
						s = "classinfo";
						// Types are keyed by lower-case simple name, so a later type with the same
						// name replaces an earlier one.
						htClassInfo[t.Name.ToLower(cul)] = classInfo;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), s);
			}
		}

		/// <summary>
		/// Setting the transparent colour also recolours foreBrush.
		/// </summary>
		public Color TransColor
		{
			get	{ return transColor; }
			set
			{
				transColor = value;
				foreBrush.Color = value;
			}
		}

		#region Math Functions

		/// <summary>
		/// Parses a formula into Num and Opr with a priority for each operand, and returns false if
		/// the text holds no operator.
		/// </summary>
		private bool cvrtStringToFormula(string fmla)
		{
			int i = 1, pri = 0;
			fmla = fmla.ToLower();
			// The "0+" prefix gives a leading unary minus a left operand and puts 0 in slot 1,
			// which sNum[1] mirrors.
			fmla = "0+" + fmla;
			fmla = fmla.Replace("-(", "-1*(");
			// Exponent markers become operator codes 15 and 16 so that "1e-5" is not split at its
			// minus sign.
			fmla = fmla.Replace("e+", "F");
			fmla = fmla.Replace("e-", "f");
			fmla = fmla.Replace("mod", "m");
			// Brackets are removed, and each character gets the bracket depth times 4 in lastPri;
			// 4 exceeds the largest operator priority of 3, so bracketed work always runs first.
			i = fmla.IndexOf("(");
			int[] lastPri = new int[fmla.Length];
			if (i > -1)
			{
				pri = 4;
				fmla = fmla.Remove(i, 1);
				lastPri[i] = pri;
				for (; i <= fmla.Length - 1; i++)
				{
					if (fmla[i] == '(')
					{
						pri += 4;
						fmla = fmla.Remove(i, 1);
						i--;
					}
					else if (fmla[i] == ')')
					{
						pri -= 4;
						fmla = fmla.Remove(i, 1);
						i--;
					}
					lastPri[i] = pri;
				}
			}
			string[] ex = fmla.Split("+-*/fFm^".ToCharArray());
			// Two parts means only the added "0+" split the text, so there is no real operator.
			if (ex.GetLength(0) == 2) //=1+2
			{
				return false;
			}
			for (i = 1; i < ex.GetLength(0) + 1; i++)
				Num[i].owned = 0;
			i = -1;
			oprI = 0;
			numI = 0;
			int j = 0;
			for (; j < ex.GetLength(0) - 1; j++)
			{
				string num = ex[j];
				// An empty part comes from a sign after an operator, as in 3*-2, so that sign is
				// joined to the next number.
				if (num.Length == 0)
					ex[j + 1] = fmla[i + 1] + ex[j + 1];
				else
				{
					numI++;
					i += num.Length + 1;
					Num[numI].val = double.Parse(num, cul);
					Opr[numI] = CvrtOprToInt(fmla[i]);
					// An operand's priority is the depth of its last character plus its operator's
					// rank; for "0+2*(3+4)" the slots get 0, 1 and 4, and the last operand 4.
					Num[numI].pri = lastPri[i - 1] + calcPRI(Opr[numI]);
					if (Num[numI].pri > pMAX)
						pMAX = Num[numI].pri;
				}
			}
			oprI = numI;
			numI++;
			Num[numI].val = double.Parse(ex[j], cul);
			Num[numI].pri = lastPri[i - 1];
			return true;
		}

		/// <summary>
		/// Replays a recorded formula: pos points at the step length, and each triple combines two
		/// sNum slots into the first, so the result ends in sNum[1].
		/// </summary>
		private double calcSolvedFormula(int pos, double[] sNum)
		{
			int oprN = (int)alFmla[pos];
			int to = pos + oprN;
			int from = pos + 1, actPos = from;
			for (; actPos < to; actPos+=3)
				calcSolvedBinOpr((int)alFmla[actPos],(int)alFmla[actPos+1],(int)alFmla[actPos+2],sNum);
			return sNum[1];
		}

		/// <summary>
		/// Applies operators from the highest priority down, left to right within a level; for
		/// "0+2*(3+4)", 3+4 is applied first, then 2*, then 0+, leaving the result in Num[1].
		/// </summary>
		private double calcFormula(bool storeSolved)
		{
			int i, j;
			double returnValue = 0;
			if(storeSolved)
			{
				// Two placeholders are filled in at the end with the operand count and the number
				// of entries that follow.
				alFmla.Add(null);
				alFmla.Add(null);
			}
			int firstPos = alFmla.Count-2;
			for (i = pMAX; i >= 0; i--)
			{
				for (j = 1; j <= numI - 1; j++)
				{
					if (Num[j].pri == i)
					{
						calcBinOpr(j, Opr[j], j + 1,storeSolved);
						// The right operand is absorbed into the left one, so later steps that
						// name it are redirected.
						Num[j + 1].owned = j;
						returnValue = Num[1].val;
					}
				}
			}
			if(storeSolved)
			{
				alFmla[firstPos] = numI;
				alFmla[firstPos+1] = alFmla.Count-1-firstPos;
			}
			// pMAX is reset here because cvrtStringToFormula only ever raises it.
			pMAX = 0;
			return returnValue;
		}

		/// <summary>
		/// Follows the absorption links to the slots that currently hold each operand's value,
		/// records the step when asked and stores the result in the left slot.
		/// </summary>
		private void calcBinOpr(int a, int opr, int b, bool storeSolved)
		{
			while (Num[a].owned != 0)
				a = Num[a].owned;
			while (Num[b].owned != 0)
				b = Num[b].owned;
			if(storeSolved)
			{
				alFmla.Add(a);
				alFmla.Add(opr);
				alFmla.Add(b);
			}
			Num[a].val = calcOpr(Num[a].val, opr, Num[b].val);
		}

		/// <summary>
		/// Maps an operator character to its code; 'm' comes from "mod", and 'F' and 'f' come from
		/// exponent markers.
		/// </summary>
		private int CvrtOprToInt(char oprS)
		{
			switch (oprS)
			{
				case '+':
					return 1;
				case '-':
					return 2;
				case '*':
					return 3;
				case '/':
					return 4;
				case '^':
					return 5;
				case 'F':
					return 15;
				case 'f':
					return 16;
				case 'm':
					return 17;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Ranks an operator code: 0 for + and -, 1 for *, / and mod, 2 for ^, 3 for exponent
		/// markers, and -1 otherwise.
		/// </summary>
		private int calcPRI(int I)
		{
			switch (I)
			{
				case 1:
				case 2:
					return 0;
				case 3:
				case 4:
				case 17:
					return 1;
				case 5:
					return 2;
				case 15:
				case 16:
					return 3;
				default:
					return -1;
			}
		}

		#endregion
	}
}
