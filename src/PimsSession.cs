/*
 * Collects diagnostic messages for a model run, reclassifies them by message-ID lists set through
 * the session, and writes them to an ERRMSG worksheet, next to small helper types for
 * specifications, text ordering and cubic-spline interpolation. PimsSession state lives in one
 * instance reachable through Singleton: ResetCounters clears every list and creates the message
 * stack, ErrorDown, WarnUp, WarnSup, WarnDel and AddSuppressedMessage record how IDs are treated,
 * AdjustMessages walks PimsMessages to count errors and warnings and cap repeats, and
 * CloseReportFiles writes MessageStack out. PimsSpline fits its curve once in the constructor and
 * answers point queries clamped to 0 to 100.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// All counts and lists are instance fields, while AdjustMessages reads warning counters
    /// through Singleton, so the two agree only when this instance is the singleton.
    /// </summary>
    public class PimsSession
    {
        #region Member Variables

        /// <summary>
        /// Created lazily by the Singleton getter; the public constructor can still make separate
        /// instances that do not share it.
        /// </summary>
        private static PimsSession singleton = null;
        /// <summary>
        /// Per-ID warning counters live in this collection's hash; Clear empties that hash, and
        /// AdjustMessages both iterates this collection and appends W753 summaries to it.
        /// </summary>
        private PimsMessageCollection m_PimsMessages = new PimsMessageCollection();
        /// <summary>
        /// Totals produced by AdjustMessages; only ResetCounters sets them back to zero, Clear
        /// leaves them as they are.
        /// </summary>
        private int nError = 0;         
        private int nWarning = 0;
        /// <summary>
        /// The four ID lists below stay null until their first add call, and the Is methods treat
        /// null as an empty list; duplicate IDs are kept.
        /// </summary>
        private ArrayList aErrorDown;
        private ArrayList aWarnUp;
        private ArrayList aWarnSup;
        private ArrayList aWarnDel;
        /// <summary>
        /// Created by ResetCounters, so ReportMessage and CloseReportFiles need ResetCounters to
        /// have run first.
        /// </summary>
        private ArrayList aMessageStack;
        private ArrayList aDefaults;

        /// <summary>
        /// Maps a message ID to the exact texts registered by AddSuppressedMessage; created on the
        /// first add.
        /// </summary>
        private Dictionary<string, PimsSuppressedMessage> supMessageHash;

        /// <summary>
        /// Starts at 5 and is restored to 5 by Clear; any other value comes through the
        /// DefaultCounter setter.
        /// </summary>
        private int nDefaultCounter = 5;

        private CommonWorkbook workbook = new CommonWorkbook();

        #endregion

        public PimsSession() { }
        /// <summary>
        /// Returns the shared instance, creating it on first access.
        /// </summary>
        public static PimsSession Singleton
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new PimsSession();
                }

                return singleton;
            }
        }

        public PimsMessageCollection PimsMessages
        {
            get
            {
                return m_PimsMessages;
            }
            set
            {
                // Replacing the collection also replaces its hash of per-ID counters used
                // afterwards by AdjustMessages and Clear.
                m_PimsMessages = value;
            }
        }

        public int NumberOfErrors
        {
            get
            {
                // Meaningful after AdjustMessages, and includes warnings promoted by WarnUp while
                // excluding errors demoted by ErrorDown.
                return nError;
            }
        }

        public int NumberOfWarnings
        {
            get
            {
                return nWarning;
            }
        }

        /// <summary>
        /// Return Default Counter specified in model
        /// </summary>
        public int DefaultCounter
        {
            get
            {
                return nDefaultCounter;
            }
            set
            {
                nDefaultCounter = value;
            }
        }

        /// <summary>
        /// Close XLS File
        /// </summary>
        public void CloseReportFiles(PimsModel model)
        {
            if (workbook != null)
            {
                int rowIndex = 0;
                int colIndex = 0;
                try
                {
                    // FullModelPath is joined without a separator, so it must already end in one;
                    // an extension of xls gives ERRMSG.xls there.
                    String fileName = model.FullModelPath + "ERRMSG." + model.Settings.ExcelOutputExtension;
                    if (File.Exists(fileName))
                    {
                        // An existing file is deleted only when the extension is xls, compared
                        // case-insensitively; for any other extension the existing path is passed
                        // to getWorkbook unchanged.
                        if (String.Compare(model.Settings.ExcelOutputExtension, "xls", true) == 0)// xls
                        {
                            File.Delete(fileName);
                        }
                    }

                    IAspenWorkbook book = workbook.getWorkbook(fileName, true);
                    IAspenSheet sheet = book.getAspenSheet("ERRMSG");
                    // Without an ERRMSG sheet nothing is written and the workbook is not saved.
                    if (sheet == null)
                    {
                        return;
                    }

                    // Header row 0 has ten columns: row name, text, then four Model and Table
                    // pairs.
                    sheet.SetCellValue(rowIndex, colIndex++, "ROWNAMES");
                    sheet.SetCellValue(rowIndex, colIndex++, "TEXT");
                    sheet.SetCellValue(rowIndex, colIndex++, "*Model1");
                    sheet.SetCellValue(rowIndex, colIndex++, "Table1");
                    sheet.SetCellValue(rowIndex, colIndex++, "Model2");
                    sheet.SetCellValue(rowIndex, colIndex++, "Table2");
                    sheet.SetCellValue(rowIndex, colIndex++, "Model3");
                    sheet.SetCellValue(rowIndex, colIndex++, "Table3");
                    sheet.SetCellValue(rowIndex, colIndex++, "Model4");
                    sheet.SetCellValue(rowIndex, colIndex++, "Table4");

                    if (sheet != null)
                    {
                        // Rows follow the order in which ReportMessage added the messages.
                        foreach (PimsMessage msg in MessageStack)
                        {
                            // W000 messages are left out; every other message takes the next row.
                            if (msg.MessageID != "W000")
                            {
                                colIndex = 0;// reset
                                rowIndex++;
                                // IDs are written as letter, dot, three characters, so W123
                                // becomes W.123; an ID shorter than four characters makes
                                // Substring throw.
                                sheet.SetCellValue(rowIndex, colIndex++, msg.MessageID.Substring(0, 1) + "." + msg.MessageID.Substring(1, 3));
                                sheet.SetCellValue(rowIndex, colIndex++, GetMessageText(msg));
                                // Each table entry fills one Model and Table pair, a blank in the
                                // Model column and the entry in the Table column, so a fifth entry
                                // runs past the headed columns.
                                foreach (string str in msg.MessageTable)
                                {
                                    sheet.SetCellValue(rowIndex, colIndex++, " ");
                                    sheet.SetCellValue(rowIndex, colIndex++, str);
                                }

                            }
                        }
                        book.Save(fileName);
                    }
                }
                catch (ApplicationException ex)
                {
                    // Only ApplicationException is caught and shown in a message box; other
                    // exceptions reach the caller, and after any failure the book is not saved.
                    MessageBox.Show(ex.Message);
                }

             }
        }
        /// <summary>
        /// Drops optional leading parts of a message string and captures the rest: a token
        /// containing an asterisk with trailing spaces, the word Warning or Error, a dot with
        /// spaces, then a space-led letter and three digits with dot and space. For Error W123. Bad
        /// row, group 1 is Bad row.
        /// </summary>
        private static string MESSAGE_TEXT_PATTERN = @"(?:[^\s]*\*[^\s]*[\ ]*)?(?:Warning|Error)?(?:\.\ *)?(?:\ [A-Z]\d{3}\.\ )?(.+)";
        private string GetMessageText(PimsMessage msg)
        {
            // Everything before the capture is optional, so any non-empty single-line string
            // matches and group 1 is returned; an empty string gives string.Empty.
            Regex MessageTextRegex = new Regex(MESSAGE_TEXT_PATTERN);
            Match match = MessageTextRegex.Match(msg.ToString());

            if (match.Success && match.Groups.Count > 0)
            {
                return match.Groups[1].ToString();
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Reset counters in PimsSession before generating a System Model 
        /// </summary>
        public void ResetCounters(PimsModel model)
        {
            // The totals are zeroed here because Clear does not touch them; Clear runs before the
            // missing lists are created, so afterwards MessageStack exists and is empty.
            nError = 0;
            nWarning = 0;
           
            this.Clear();

            if (aMessageStack == null)
            {
                aMessageStack = new ArrayList();
            }

            if (aDefaults == null)
            {
                aDefaults = new ArrayList();
            }
        }

        /// <summary>
        /// All the messages should be stored here, 
        /// and then the final outputs (eg, Excel workbook, command line)will use it.
        /// </summary>
        /// <param name="msg"></param>
        public void ReportMessage(PimsMessage msg)
        {
            // Messages are only stored; ID rules and counting in AdjustMessages apply to
            // PimsMessages, not to this stack.
            MessageStack.Add(msg);
        }

        /// <summary>
        /// Adjust messages with WARNING and ERROR categories, as documented in Help Documentaion 'Model File Structure/Command Control'
        /// </summary>
        /// <returns>Always returns true.</returns>
        public bool AdjustMessages(bool addW753Messages)
        {

            // Errors check only ErrorDown, while warnings run WarnUp, text suppression, WarnSup,
            // WarnDel in that order, so an ID listed under both WarnUp and WarnDel is promoted,
            // not deleted.
            foreach (PimsMessage msg in PimsMessages)
            {
                string msgID = msg.MessageID;

                if (msg.IsError)
                {
                    //if error was demoted to warning by using WarnDown command
                    if (IsErrorDown(msgID))
                    {
                        // A demoted error is recolored and counted as a warning instead of an
                        // error.
                        msg.MessageColor = (int)PimsMessage.MessageType.ERROR_TO_WARNING;
                        nWarning++;
                    }
                    else
                    {
                        nError++;
                    }

                }
                else
                {//warning level

                    //if Warning was promoted to error by WarnUp command
                    if (IsWarnUp(msgID))
                    {
                        msg.MessageColor = (int)PimsMessage.MessageType.WARNING_TO_ERROR;
                        this.nError++;
                    }
                    else if (IsSuppressedMessage(msgID, msg.ToString()))//if warning was suppressed by WarnRem command              
                    {
                        // A warning whose ID and text match an AddSuppressedMessage entry is
                        // marked deleted, its ID's counter is decremented, and it adds to neither
                        // total.
                        msg.IsDeleted = true;
                        PimsWarningCounter counter = Singleton.PimsMessages.GetCounter(msg.MessageID);
                        counter.DecCount();
                    }
                    else if (IsWarnSup(msgID))
                    {
                        // WarnSup hides the message, yet it still counts as a warning.
                        msg.IsSuppressed = true;
                        nWarning++;
                    }
                    else if (IsWarnDel(msgID))
                    {
                        // WarnDel acts on the ID alone, with the same effect as a text match:
                        // deleted, counter decremented, not counted.
                        msg.IsDeleted = true;
                        PimsWarningCounter counter = Singleton.PimsMessages.GetCounter(msg.MessageID);
                        counter.DecCount();
                    }
                    else
                    {
                        nWarning++;
                    }
                }
                // Visible messages are capped per ID. With DefaultCount 5 and seven visible W123
                // messages, the first five raise NotSuppressedCounter to 5 and the last two are
                // marked suppressed.
                if (!msg.IsSuppressed && !msg.IsDeleted)
                {
                    PimsWarningCounter counter = Singleton.PimsMessages.GetCounter(msg.MessageID);
                    if (counter != null)
                    {
                        if (counter.NotSuppressedCounter < counter.DefaultCount)
                        {
                            counter.IncNotSuppressedCounter();
                        }
                        else
                        {
                            msg.IsSuppressed = true;
                        }
                    }

                }
            }


            //create W753 messages
            ArrayList w753Messages = new ArrayList();

            // Each counter whose total exceeds its cap yields one W753 summary; summaries are
            // gathered in w753Messages and appended only after this loop.
            foreach (DictionaryEntry entry in PimsMessages.hash)
            {
                PimsWarningCounter counter = (PimsWarningCounter)entry.Value;

                if (counter.CurrentCount > counter.DefaultCount)
                {
                    // The hidden count is total minus visible, padded left with spaces to four
                    // characters: 7 minus 5 gives 2, written as three spaces then 2.
                    String sMsg = (counter.CurrentCount - counter.NotSuppressedCounter).ToString();
                    if (sMsg.Length < 4)
                    {
                        sMsg = sMsg.PadLeft(4);
                    }

                    PimsMessage msg = new PimsMessage("IDS_W753", new string[] { }, "", "", new string[] { sMsg, counter.MsgID });
                    w753Messages.Add(msg);

                    //at last, counter value has been set to zero                
                    counter.ResetCurrentCount();
                    // Counts of every summarised ID are reset whether or not addW753Messages is
                    // set, so a later call starts those IDs from zero.
                    counter.ResetNotSuppressedCounter();
                }
            }
            // The flag decides only whether the built summaries join PimsMessages.
            if (addW753Messages)
            {
                //throw out w753 messages
                foreach (PimsMessage msg in w753Messages)
                {
                    PimsMessages.Add(msg);
                }
            }

            // The result is always true; the outcome is read from NumberOfErrors and
            // NumberOfWarnings.
            return true;
        }

        /// <summary>
        /// WarnDown List.
        /// </summary>
        /// <param name="msgID"></param>
        public void ErrorDown(string msgID)
        {
            if (aErrorDown == null)
            {
                aErrorDown = new ArrayList();
            }
            // IsErrorDown matches by string equality, so case must agree; the same holds for the
            // WarnUp, WarnSup and WarnDel lists.
            aErrorDown.Add(msgID);
        }

        /// <summary>
        /// Is error demoted to warning 
        /// </summary>
        /// <param name="msgID"></param>
        /// <returns></returns>
        public bool IsErrorDown(string msgID)
        {
            if (aErrorDown == null)
            {
                return false;
            }
            else if (aErrorDown.Contains(msgID))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// WarnUp List
        /// </summary>
        /// <param name="msgID"></param>
        public void WarnUp(string msgID)
        {
            if (aWarnUp == null)
            {
                aWarnUp = new ArrayList();
            }
            aWarnUp.Add(msgID);
        }
        public ArrayList MessageStack
        {
            get
            {
                return aMessageStack;
            }
        }

        /// <summary>
        /// Is WarnUp messages 
        /// </summary>
        /// <param name="msgID"></param>
        /// <returns></returns>
        public bool IsWarnUp(string msgID)
        {
            if (aWarnUp == null)
            {
                return false;
            }
            else if (aWarnUp.Contains(msgID))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// WarnSup list
        /// </summary>
        /// <param name="msgID"></param>
        public void WarnSup(string msgID)
        {
            if (aWarnSup == null)
            {
                aWarnSup = new ArrayList();
            }
            aWarnSup.Add(msgID);
        }

        /// <summary>
        /// Is messages demoted to WarnSup 
        /// </summary>
        /// <param name="msgID"></param>
        /// <returns></returns>
        public bool IsWarnSup(string msgID)
        {
            if (aWarnSup == null)
            {
                return false;
            }
            else if (aWarnSup.Contains(msgID))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// WarnDel list
        /// </summary>
        /// <param name="msgID"></param>
        public void WarnDel(string msgID)
        {
            if (aWarnDel == null)
            {
                aWarnDel = new ArrayList();
            }
            aWarnDel.Add(msgID);
        }

        /// <summary>
        /// Is messages demoted to WarnDel
        /// </summary>
        /// <param name="msgID"></param>
        /// <returns></returns>
        public bool IsWarnDel(string msgID)
        {
            if (aWarnDel == null)
            {
                return false;
            }
            else if (aWarnDel.Contains(msgID))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Add message text to the list of suppressed text with of specific message ID
        /// </summary>
        /// <param name="msgID"></param>
        /// <param name="msgTxt"></param>
        public void AddSuppressedMessage(string msgID, string msgTxt)
        {
            if (supMessageHash == null)
            {
                supMessageHash = new Dictionary<string, PimsSuppressedMessage>();
            }

            PimsSuppressedMessage supMsg;
            // All texts for one ID share one PimsSuppressedMessage, created for the first text of
            // that ID; repeated texts are appended again.
            if (!supMessageHash.TryGetValue(msgID, out supMsg))
            {
                supMsg = new PimsSuppressedMessage(msgID);
                supMessageHash.Add(msgID, supMsg);
            }

            supMsg.MessageText.Add(msgTxt);
        }

        /// <summary>
        /// Check if the message with specific message ID and test is suppressed using Warnrem data item
        /// </summary>
        /// <param name="msgID"></param>
        /// <param name="msgTxt"></param>
        /// <returns></returns>
        public bool IsSuppressedMessage(string msgID, string msgTxt)
        {
            if (supMessageHash == null)
            {
                return false;
            }

            PimsSuppressedMessage supMsg;
            if (!supMessageHash.TryGetValue(msgID, out supMsg))
            {
                return false;
            }

            // Text after the first dot, skipping one more character, is compared exactly with each
            // registered text: in W123. Bad row the dot is at 4, so comparison starts at 6 with
            // Bad row. Without a dot IndexOf gives -1 and only the first character is dropped.
            int start = msgTxt.IndexOf(".");
            msgTxt = msgTxt.Substring(start + 2);
            foreach (string strMsg in supMsg.MessageText)
            {
                if (msgTxt == strMsg)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Clear collections. It is needed because of opening settings page 
        /// </summary>
        public void Clear()
        {
            // Restores the default cap and empties every collection while keeping them allocated;
            // nError and nWarning stay as they are, which is why ResetCounters zeroes them itself.
            this.nDefaultCounter = 5;
 
            this.PimsMessages.hash.Clear();
         
            if (aErrorDown != null)
            {
                aErrorDown.Clear();
            }
     
            if (aWarnDel != null)
            {
                aWarnDel.Clear();
            }
      
            if (aWarnSup != null)
            {
                aWarnSup.Clear();
            }
    
            if (aWarnUp != null)
            {
                aWarnUp.Clear();
            }
     
            if (aDefaults != null)
            {
                aDefaults.Clear();
            }
 
            if (aMessageStack != null)
            {
                aMessageStack.Clear();
            }

            if (supMessageHash != null)
            {
                supMessageHash.Clear();
            }
        }

    }

    /// <summary>
    /// Summary description for PimsSliceCompare.
    /// </summary>
    internal class PimsSliceCompare : IComparer
    {
        int IComparer.Compare(object x, object y)
        {
            // Orders two objects by their ToString text with culture-sensitive string comparison;
            // both arguments must be non-null.
            return x.ToString().CompareTo(y.ToString());
        }
    }

    /// <summary>
    /// Summary description for PimsSpecPeriod.
    /// </summary>
    [Serializable]
    public class PimsSpecPeriod
    {
        #region Member Variables

        private string periodId;
        private double dSpec;

        #endregion

        #region Constructor

        public PimsSpecPeriod(string PerId, double dVal)
        {
            periodId = PerId;
            dSpec = dVal;
        }

        #endregion


        #region Properties

        public PimsSpecPeriod Clone()
        {
            // Both fields are a string and a double, so the copy shares nothing that can change
            // through it.
            PimsSpecPeriod clonedObj = new PimsSpecPeriod(this.PeriodId, this.Spec);
            return clonedObj;
        }
        public string PeriodId
        {
            get
            {
                return periodId;
            }
            set
            {
                periodId = value;
            }
        }
        public double Spec
        {
            get
            {
                return dSpec;
            }
            set
            {
                dSpec = value;
            }
        }
        #endregion


    }
    /// <summary>
    /// Summary description for PimsSpec.
    /// </summary>
    [Serializable]
    public class PimsSpec
    {
        #region Member Variables

        private string strQuality;
        private string strNorX;
        private ArrayList specPeriods;

        #endregion

        #region Constructor

        public PimsSpec(string qual, string nOrx)
        {
            strQuality = qual;
            strNorX = nOrx;
            // Created here with no setter exposed, so SpecPeriods is never null and the check in
            // Clone always passes.
            specPeriods = new ArrayList(); 
        }

        #endregion

           #region Properties

        public PimsSpec Clone()
        {
            // Copies quality and NorX and clones each period, so editing a copy's periods leaves
            // the original alone; every list item must be a PimsSpecPeriod or the loop's cast
            // throws.
            PimsSpec clonedObj = new PimsSpec(this.Quality, this.NorX);
            if (this.SpecPeriods != null)
            {
                foreach (PimsSpecPeriod specPeriod in this.SpecPeriods)
                {
                    clonedObj.SpecPeriods.Add(specPeriod.Clone());
                }
            }
            return clonedObj;
        }
        public string Quality
        {
            get
            {
                return strQuality;
            }
            set
            {
                strQuality = value;
            }
        }

        public string NorX
        {
            get
            {
                return strNorX;
            }
            set
            {
                strNorX = value;
            }
        }

        public ArrayList SpecPeriods
        {
            get {
                return specPeriods;
            }
        }
        #endregion

    }

    /// <summary>
    /// Summary description for PimsSpline.
    /// </summary>
    internal class PimsSpline
    {
        #region static variables
        /// <summary>
        /// Size of every coefficient and work array; SplineCalculate also writes x[numx], so numx
        /// can be at most 100.
        /// </summary>
        static int MAXPOINTS = 101;
        #endregion

        public PimsSpline(double[] inx, double[] ina, int numx)
        {
            // The fit is done at construction, so SplineEvaluate works at once.
            SplineCalculate(inx, ina, numx);
        }

        #region Variables
        /// <summary>
        /// Segment i runs from x[i] to x[i+1] and gives a[i] + b[i]w + c[i]w^2 + d[i]w^3 with w
        /// equal to the input minus x[i]; nxs is the last knot's index.
        /// </summary>
        double[] x = new double[MAXPOINTS];
        double[] a = new double[MAXPOINTS];
        double[] b = new double[MAXPOINTS];
        double[] c = new double[MAXPOINTS];
        double[] d = new double[MAXPOINTS];
        int nxs;
        #endregion

        #region SplineCalculate	
        /// <summary>
        /// Builds a natural cubic spline from numx points. With two points (0,0) and (10,50), the
        /// interior loops are skipped, c is 0 at both ends, b[0] is 50/10 = 5 and d[0] is 0, giving
        /// a straight line.
        /// </summary>
        public void SplineCalculate(double[] inx, double[] ina, int numx)
        {
            double[] u = new double[MAXPOINTS];
            double[] r = new double[MAXPOINTS];
            double[] e = new double[MAXPOINTS];
            double[] t = new double[MAXPOINTS];
            double[] h = new double[MAXPOINTS];
            double xst = 1500;
            int index;
            /* first look for some special cases */
            nxs = numx - 1;							// maxstage
            for (index = 0; index <= nxs; index++)
            {							// x == axis:Depletion,  a == y == Yield
                x[index] = inx[index];
                a[index] = ina[index];
            }
            /* calculate primary spline equations */
            for (index = 0; index < nxs; index++)
            {
                // Widths must be positive, so x must strictly increase, since later steps divide
                // by them.
                h[index] = x[index + 1] - x[index];
            }


            x[nxs + 1] = xst;
            for (index = 1; index < nxs; index++)
            {
                // Right-hand side of the tridiagonal system: three times the slope of the next
                // interval minus the slope of the previous one.
                u[index] = 3.0 * (a[index + 1] * h[index - 1] - a[index] * (x[index + 1] - x[index - 1]) + a[index - 1] * h[index]) / (h[index - 1] * h[index]);
            }
            // r, e and t hold a forward elimination of the system; this first row makes c[0] zero.
            r[0] = 1.0f; e[0] = 0.0f; t[0] = 0.0f;
            for (index = 1; index < nxs; index++)
            {
                r[index] = 2.0 * (x[index + 1] - x[index - 1]) - h[index - 1] * e[index - 1];
                e[index] = h[index] / r[index];
                t[index] = (u[index] - h[index - 1] * t[index - 1]) / r[index];
            }
            // Zero curvature at the last knot is the natural end condition; back substitution then
            // fills c, b and d from the end downwards.
            r[nxs] = 1.0; t[nxs] = 0.0; c[nxs] = 0.0;
            for (index = nxs - 1; index >= 0; index--)
            {
                c[index] = t[index] - e[index] * c[index + 1];
                // b and d follow from c so each segment meets the data at both ends and slopes and
                // curvature match at interior knots.
                b[index] = (a[index + 1] - a[index]) / h[index] - h[index] * (c[index + 1] + 2.0 * c[index]) / 3.0;
                d[index] = (c[index + 1] - c[index]) / (3.0 * h[index]);
            }
        }
        #endregion
         
        #region SplineEvaluate
        public void SplineEvaluate(double evalx, out double evaly)
        {
            double w;
            int index;
            // Inputs before the first knot give 0 and inputs at or past the last knot give 100
            // without using the curve.
            if (evalx < x[0])
            {
                evaly = 0.0;
                return;
            }
            /* check for end of table */
            if (evalx >= x[nxs])
            {
                evaly = (double)100.0;
                return;
            }
            /* find segment that evalx lies in */
            for (index = 0; index < nxs; index++)
            {
                // The first segment whose closed interval holds evalx is chosen, so a value
                // exactly on an interior knot uses the segment to its left with w equal to that
                // segment's width.
                if (evalx >= x[index] && evalx <= x[index + 1])
                {
                    break;
                }
            }
            /* if index set to n then error in input data */
            w = evalx - x[index];
            // In the two-point example, evalx 4 gives w 4 and 0 + 5*4 = 20.
            evaly = a[index] + b[index] * w + c[index] * w * w + d[index] * w * w * w;
            /* just to make sure */
            if (evaly < 0.0)
            {
                // Results are clamped to 0 to 100, the same range returned outside the knots.
                evaly = 0.0;
            }
            /* just to make sure */
            if (evaly > 100.0)
            {
                evaly = 100.0;
            }
        }
        #endregion
    }

    /// <summary>
    /// Compare function for the Hashtable Class
    /// </summary>
    internal class PimsSxTerm : PimsGlobalObject, IComparable
    {
        /// <summary>
        /// Static, so setting it changes how every PimsSxTerm sorts until it is set again.
        /// </summary>
        public static int CompType;

        public PimsSxTerm(string name) : 
            base(name) { }

        private string sxColname = "";
        public string SXColname 
        { 
            get 
            { 
                return sxColname;
            }
            set
            {
                sxColname = value;
            }
        }

        private double sxVal;
        public double SXVal
        {
            get
            {
                return sxVal;
            }
            set
            {
                sxVal = value;
            }
        }

        /// <summary>
        /// In column mode both arguments are cast to PimsSxTerm and their column names compared;
        /// otherwise their ToString texts are compared, in both cases with culture-sensitive string
        /// comparison.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (CompType == StructureExporter.SORT_BY_COL)
                return ((PimsSxTerm)x).sxColname.CompareTo(((PimsSxTerm)y).sxColname);
            else
                return x.ToString().CompareTo(y.ToString());			
        }
        public int CompareTo(object obj)
        {
            // Passes this as the first argument, so the current CompType decides the order.
            return this.Compare(this, obj);
        }
    }
}
