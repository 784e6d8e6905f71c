/*
 * Loads a CASE table, given as a two-dimensional cell array, into PimsCase objects obtained from
 * Tags.AddCase, filling each with flags, settings and the table cells that case overrides. A first
 * scan chooses between two layouts. In the block layout, a row starting with the case keyword
 * opens a block of keyword rows and embedded tables. In the database layout, row 0 names the
 * columns and each later row carries one cell plus case-level fields. Tables a case changes for
 * this model go into the case's ModifiedTablesCollection, and those for another model of a global
 * model go into a PimsModelCase; each layout recomputes Generate at the end, and many reported
 * problems end the load with an early return.
 */
using System;
using System.Data;
using System.Collections.Generic;
using BelneLia.Psc.PimsModelContainer;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Data is read as Data[row, column] with 0-based indices; strFile and strSheet appear only
        /// in message text. NotifyMessage is invoked directly for every error and warning, so a
        /// null delegate throws as soon as the first message is raised.
        /// </summary>
        public void LoadTableCASE(string strFile, string strSheet, Array Data, Delegates.NotifyMessageDelegate NotifyMessage)
        {
            // i walks case blocks, j walks rows inside a block, k walks table rows and header
            // columns, m walks value columns, and r holds the last model-case number read. j and k
            // are also reassigned inside the loops so that rows already consumed by a table
            // section are skipped.
            Int32 i, j, k, m, r;
            String strMesg, strText, strTitle;
            int caseNumber = 0;
            //Find out if this is a regular CASE table or a Database Formatted CASE table.
            //Find the first occurance of TABLE keyword in CASE table or "CASE" in the first column of a Database Format Table.
            bool regular = false;
            int LoadCASErow = -1;
            // Layout detection scans rows top-down and stops at the first row that either has a
            // cell starting with Keywords.Table in any column or whose first cell starts with
            // Keywords.Case. In the database layout row 0 carries the TABLE header, so regular
            // turns true there; in the block layout a CASE row is met first and regular stays
            // false. Rows with a null first cell are passed over even if later columns hold TABLE.
            for (i = 0; i < Data.GetLength(0); i++)
            {
                if (Data.GetValue(i, 0) != null)
                {
                    strText = Data.GetValue(i, 0).ToString().Trim();
                    for (j = 0; j < Data.GetLength(1); j++)
                    {
                        if (Data.GetValue(i, j) != null)
                        {
                            strTitle = Data.GetValue(i, j).ToString().Trim();
                            // Length > 4 guards Substring(0, 5); it is a prefix test, so any cell
                            // that begins with the keyword counts.
                            if (strTitle.Length > 4 && strTitle.Substring(0, 5) == Keywords.Table)
                            {
                                regular = true;
                                LoadCASErow = i;
                                break;
                            }
                        }
                    }
                    // Stopping at the first CASE row keeps TABLE keywords inside case blocks from
                    // switching the layout, because rows after it are never examined.
                    if (regular || (strText.Length >= 4 && strText.Substring(0, 4) == Keywords.Case))
                        break;
                }
            }

            // regular false selects the block layout handled here; the else branch handles the
            // database layout.
            if (!regular)
            {
                //Parse Through CASE
                for (i = 0; i < Data.GetLength(0); i++)
                {
                    // A block starts at a row whose first cell begins with the case keyword; rows
                    // outside any block are skipped. Parsing a block sets i so the next outer
                    // iteration lands on the first row of the following block.
                    if (Data.GetValue(i, 0) != null && (Data.GetValue(i, 0).ToString().Trim().Length > 3 && Data.GetValue(i, 0).ToString().Substring(0, 4) == Keywords.Case))
                    {
                        //CASE NUMBER
                        caseNumber = Convert.ToInt32(Data.GetValue(i, 0).ToString().Remove(0, 4));
                        // Case numbers in the block layout may run from 1 to 999999 inclusive; the
                        // database layout below accepts only 1 to 999.
                        if (caseNumber < 1 || caseNumber > 999999)
                        {
                            strMesg = "An invalid case number " + caseNumber.ToString() + " in table CASE " + strFile + "[" + strSheet + "].";
                            NotifyMessage(Message.Error, strMesg);
                            return;
                        }
                        //Title
                        strTitle = "";
                        // The title is column 1 of the CASE row, trimmed, and stays empty when
                        // that cell is null.
                        if (Data.GetValue(i, 1) != null)
                            strTitle = Data.GetValue(i, 1).ToString().Trim();
                        // Tags.AddCase supplies the case to fill. Model-case and table collections
                        // already attached to it are reused; otherwise new ones are built here and
                        // are attached only by AddTables once the whole block has been read.
                        PimsCase objCase = Tags.AddCase(caseNumber, strTitle, this);
                        PimsModelCasesCollection pimsModelCasesCollection;
                        if (objCase.ModelCases != null)
                            pimsModelCasesCollection = objCase.ModelCases;
                        else
                            pimsModelCasesCollection = new PimsModelCasesCollection();

                        ModifiedTablesCollection tables;
                        if (objCase.Tables != null)
                            tables = objCase.Tables;
                        else
                            tables = new ModifiedTablesCollection();

                        // currModelCase is the model case that TABLE sections of this block are
                        // stored in; null means they belong to the case itself.
                        PimsModelCase currModelCase = null;
                        //Parse through rest of indented cells until the next CASE or the end of this table
                        int stopRow = Data.GetLength(0);
                        for (j = i + 1; j < Data.GetLength(0); j++)
                        {
                            if (Data.GetValue(j, 0) != null)
                            {
                                if (Data.GetValue(j, 0).ToString().Trim().Length > 3 && Data.GetValue(j, 0).ToString().Substring(0, 4) == Keywords.Case)
                                {
                                    stopRow = j;
                                    break;
                                }
                                else if (j == Data.GetLength(0) - 1)
                                {
                                    stopRow = j + 1;
                                    break;
                                }
                            }
                        }

                        // modelName remembers the last MODEL name in this block, so a later MODEL
                        // row with the same name skips the lookup and keeps the current model
                        // case; r starts at 0 for every block.
                        string modelName = "";
                        r = 0;
                        // Each row of the block is matched on its trimmed first cell against the
                        // keywords in turn; rows matching none are ignored. GENERATE, EXPERT and
                        // FBR need the whole cell to match and only ever set their flag to true.
                        // Table sections move j past the rows they consume.
                        for (j = i + 1; j < stopRow; j++)
                        {
                            if (Data.GetValue(j, 0) != null)
                            {
                                strTitle = Data.GetValue(j, 0).ToString().Trim();
                                // Length > 8 means the keyword must be followed by at least one
                                // character; everything after the first 8 characters is read as
                                // the modified case number.
                                if (strTitle.Length > 8 && strTitle.Substring(0, 8) == Keywords.Modifies)
                                {
                                    //MODIFIES
                                    objCase.Modifies = Convert.ToInt32(strTitle.Remove(0, 8));
                                    // MODIFIES must lie between 1 and 999999 and be below the case
                                    // number: in CASE5, MODIFIES3 is accepted, while MODIFIES5 or
                                    // MODIFIES7 stops the load.
                                    if (objCase.Modifies < 1 || objCase.Modifies >= 1000000)
                                    {
                                        strMesg = "Invalid MODIFIES value " + objCase.Modifies + " in table CASE " + strFile + "[" + strSheet + "].";
                                        NotifyMessage(Message.Error, strMesg);
                                        return;
                                    }
                                    else if (objCase.Modifies >= caseNumber)
                                    {
                                        strMesg = "The MODIFIES value " + objCase.Modifies + " in table " + strFile + "[" + strSheet + "] is greater than the case number " + objCase.CaseNumber + ".";
                                        NotifyMessage(Message.Error, strMesg);
                                        return;
                                    }
                                }
                                else if (strTitle == Keywords.Generate)
                                {
                                    //GENERATE
                                    objCase.GenerateKey = true;
                                }
                                else if (strTitle == Keywords.Expert)
                                {
                                    //EXPERT
                                    objCase.Expert = true;
                                }
                                else if (strTitle == Keywords.FBR)
                                {
                                    //FBR
                                    objCase.FBR = true;
                                }
                                else if (strTitle.Length > 6 && strTitle.Substring(0, 6) == Keywords.Period)
                                {
                                    //PERIOD
                                    objCase.Period = strTitle.Remove(0, 6).Trim();
                                    // The period is the cell text after its first 6 characters,
                                    // trimmed. Unless the user is an Auditor, it must name a
                                    // period known to Tags; when no periods are defined at all,
                                    // any PERIOD row is rejected and the load stops.
                                    if (User != User.Auditor && (Tags.PeriodTagList.Count == 0 || Tags.Periods(objCase.Period) == null))
                                    {
                                        strMesg = "The PERIOD cell " + objCase.Period.ToString() + " is invalid in case " + caseNumber + " of table CASE " + strFile + "[" + strSheet + "].";
                                        NotifyMessage(Message.Error, strMesg);
                                        return;
                                    }
                                }
                                else if (strTitle == Keywords.LoadSol)
                                {
                                    // LOADSOL, SAVESOL, LOADXLP and SAVEXLP read their number from
                                    // column 1, each allowed from 0 to 999. A null cell converts
                                    // to 0 through Convert.ToInt32(object) and passes, while
                                    // non-numeric text throws.
                                    objCase.LoadSol = Convert.ToInt32(Data.GetValue(j, 1));
                                    if (objCase.LoadSol < 0 || objCase.LoadSol > 999)
                                    {
                                        strMesg = "The specified solution value " + objCase.LoadSol + " is invalid in case " + caseNumber + " of table CASE " + strFile + "[" + strSheet + "].";
                                        NotifyMessage(Message.Error, strMesg);
                                        return;
                                    }
                                }
                                else if (strTitle == Keywords.SaveSol)
                                {
                                    objCase.SaveSol = Convert.ToInt32(Data.GetValue(j, 1));
                                    if (objCase.SaveSol < 0 || objCase.SaveSol > 999)
                                    {
                                        strMesg = "The specified solution value " + objCase.SaveSol + " is invalid in case " + caseNumber + " of table CASE " + strFile + "[" + strSheet + "].";
                                        NotifyMessage(Message.Error, strMesg);
                                        return;
                                    }
                                }
                                else if (strTitle == Keywords.LoadXlp)
                                {
                                    objCase.LoadXlp = Convert.ToInt32(Data.GetValue(j, 1));
                                    if (objCase.LoadXlp < 0 || objCase.LoadXlp > 999)
                                    {
                                        strMesg = "The specified solution value " + objCase.LoadXlp + " is invalid in case " + caseNumber + " of table CASE " + strFile + "[" + strSheet + "].";
                                        NotifyMessage(Message.Error, strMesg);
                                        return;
                                    }
                                }
                                else if (strTitle == Keywords.SaveXlp)
                                {
                                    objCase.SaveXlp = Convert.ToInt32(Data.GetValue(j, 1));
                                    if (objCase.SaveXlp < 0 || objCase.SaveXlp > 999)
                                    {
                                        strMesg = "The specified solution value " + objCase.SaveXlp + " is invalid in case " + caseNumber + " of table CASE " + strFile + "[" + strSheet + "].";
                                        NotifyMessage(Message.Error, strMesg);
                                        return;
                                    }
                                }
                                //MODEL
                                else if (strTitle == Keywords.Model)
                                {
                                    // Column 1 names the model. The search below runs only when
                                    // that name differs from the previous MODEL row of this block.
                                    if (Data.GetValue(j, 1).ToString().Trim() != modelName)
                                    {
                                        modelName = Data.GetValue(j, 1).ToString().Trim();
                                        bool found = false;
                                        // A model in Tags.ModelTagList matches on either ModelName
                                        // or Name, and the first match wins. Its PimsModelCase
                                        // already held by this case is reused; otherwise a new one
                                        // is built, which joins the collection only through the
                                        // column 2 handling below.
                                        foreach (PimsModel m2 in Tags.ModelTagList)
                                        {
                                            if (m2.ModelName == modelName || m2.Name == modelName)
                                            {
                                                if (pimsModelCasesCollection.Contains(m2))
                                                    currModelCase = pimsModelCasesCollection[m2];
                                                else
                                                    currModelCase = new PimsModelCase(Tags.Models(m2.Name));
                                                found = true;
                                                break;
                                            }
                                        }
                                        // A name equal to this model's own ModelName, or starting
                                        // with GLOBAL in any letter case, clears currModelCase so
                                        // the following tables go back to the case itself. The
                                        // rest of the row, column 2 included, is skipped.
                                        if (modelName == ModelName || 
                                            (modelName.Length >= 6 && modelName.Substring(0, 6).ToUpper() == "GLOBAL")) // include for GLOBAL case handling
                                        {
                                            currModelCase = null;
                                            continue;
                                        }
                                        else if (!IsGlobal || !found)
                                        {
                                            // Reached when this model is not global or the name
                                            // matched no model. The error is reported and column 2
                                            // is skipped, but parsing continues, and currModelCase
                                            // keeps whatever the lookup left, which later TABLE
                                            // sections then use.
                                            strMesg = "The model name " + modelName + " after the MODEL keyword is invalid in case "
                                                + caseNumber + " of table CASE " + strFile + "[" + strSheet + "].";
                                            NotifyMessage(Message.Error, strMesg);
                                            continue;
                                        }
                                    }

                                    // Column 2 holds the model's case number from 1 to 999; a null
                                    // cell or text starting with * means none is given. When a
                                    // model case is current it is added to the collection,
                                    // receiving ModelCaseNumber first if a number was given.
                                    // Example: MODEL | SUB1 | 3 ties this case to case 3 of SUB1.
                                    if (Data.GetValue(j, 2) != null && !Data.GetValue(j, 2).ToString().StartsWith("*"))
                                    {
                                        r = Convert.ToInt32(Data.GetValue(j, 2).ToString());
                                        if (r < 1 || r > 999)
                                        {
                                            strMesg = "An invalid case number " + r + " was detected in the MODEL row in case "
                                                + caseNumber + " of table CASE " + strFile + "[" + strSheet + "].";
                                            NotifyMessage(Message.Error, strMesg);
                                            return;
                                        }
                                        if (currModelCase != null)
                                        {
                                            currModelCase.ModelCaseNumber = r;
                                            pimsModelCasesCollection.Add(currModelCase);
                                        }
                                    }
                                    else if (currModelCase != null)
                                        pimsModelCasesCollection.Add(currModelCase);
                                }//Get Modified Table
                                else if (strTitle == Keywords.Table || strTitle == "REPLACE" || strTitle == "REPLACEALL")
                                {
                                    // A first cell of exactly TABLE, REPLACE or REPLACEALL starts
                                    // a table section: column 1 names the table, the next row is
                                    // its header and the rows after it hold data. When the keyword
                                    // sits on the last row of the block, nothing is read or
                                    // created for it.
                                    int stopRow2 = stopRow;
                                    if (j + 1 != stopRow2)
                                    {
                                        // stopRow2 ends the section at the first later row whose
                                        // first cell starts with the case, TABLE, MODEL, PERIOD or
                                        // REPLACE keywords, or at the block end. The header row
                                        // itself is part of this scan, so a header whose first
                                        // cell starts with one of these words ends the section at
                                        // once.
                                        for (k = j + 1; k < stopRow; k++)
                                        {
                                            if (Data.GetValue(k, 0) != null && (Data.GetValue(k, 0).ToString().Trim().Length > 3 && Data.GetValue(k, 0).ToString().Substring(0, 4) == Keywords.Case
                                                    || (Data.GetValue(k, 0).ToString().Trim().Length > 4 && Data.GetValue(k, 0).ToString().Substring(0, 5) == Keywords.Table)
                                                    || (Data.GetValue(k, 0).ToString().Trim().Length > 4 && Data.GetValue(k, 0).ToString().Substring(0, 5) == Keywords.Model)
                                                    || (Data.GetValue(k, 0).ToString().Trim().Length > 6 && Data.GetValue(k, 0).ToString().Substring(0, 6) == Keywords.Period)
                                                    || (Data.GetValue(k, 0).ToString().Trim().Length > 6 && Data.GetValue(k, 0).ToString().Substring(0, 7) == "REPLACE")))
                                            {
                                                stopRow2 = k;
                                                break;
                                            }
                                            else if (j == Data.GetLength(0) - 1)
                                            {
                                                stopRow2 = stopRow;
                                                break;
                                            }
                                        }

                                        // ignoreCol is the header column whose trimmed text equals
                                        // Keywords.Text; its cells give each row's text instead of
                                        // a value. It stays -1 when the header has no such column.
                                        int ignoreCol = -1;
                                        for (k = 0; k < Data.GetLength(1); k++)
                                        {
                                            if (Data.GetValue(j + 1, k) != null && Data.GetValue(j + 1, k).ToString().Trim() == Keywords.Text)
                                            {
                                                ignoreCol = k;
                                                break;
                                            }
                                        }

                                        String tableName = Data.GetValue(j, 1).ToString().Trim();

                                        // The periods and models tables named by TableNames,
                                        // ASSAYLIB and SUBMODS may only be changed with TABLE;
                                        // REPLACE or REPLACEALL on any of them stops the load.
                                        if (tableName.Equals(TableNames.Periods) || tableName.Equals("ASSAYLIB") || tableName.Equals(TableNames.Models) || tableName.Equals("SUBMODS"))
                                        {
                                            if (strTitle == "REPLACE" || strTitle == "REPLACEALL")
                                            {
                                                strMesg = "Invalid case keyword " + Keywords.Replace + " or " + Keywords.ReplaceAll + " for TABLE " + tableName + " in case " + caseNumber + " in table CASE " + strFile + "[" + strSheet + "]";
                                                NotifyMessage(Message.Error, strMesg);
                                                return;
                                            }
                                        }

                                        // Load the case settings.
                                        if (tableName == TableNames.Settings)
                                        {
                                            // The SETTINGS section does not become a table. Each
                                            // data row names a setting in column 0, with its value
                                            // under the VALUE header and optional text under the
                                            // TEXT header; rows where both are empty are ignored.
                                            int valueCol = -1;
                                            for (k = 0; k < Data.GetLength(1); k++)
                                            {
                                                if (Data.GetValue(j + 1, k) != null && Data.GetValue(j + 1, k).ToString().Trim() == Keywords.Value)
                                                {
                                                    valueCol = k;
                                                    break;
                                                }
                                            }

                                            for (k = j + 2; k < stopRow2; k++)
                                            {
                                                if (Data.GetValue(k, 0) != null && Data.GetValue(k, 0).ToString().Length > 0)
                                                {
                                                    strText = Data.GetValue(k, 0).ToString();
                                                    String valueString = "";

                                                    if (valueCol > -1 && Data.GetValue(k, valueCol) != null)
                                                        valueString = Data.GetValue(k, valueCol).ToString();

                                                    String textValue = "";
                                                    if (ignoreCol > -1 && Data.GetValue(k, ignoreCol) != null)
                                                        textValue = Data.GetValue(k, ignoreCol).ToString();

                                                    if (valueString != "" || textValue != "")
                                                    {
                                                        /* If setting is GENERATEON */
                                                        if (strText.ToUpper() == PimsSetting.GENERATEON)
                                                        {
                                                            // GENERATEON sets Generate on a value of 1 or 0 and
                                                            // leaves it as it was for any other number; it is
                                                            // never stored in CaseSettings. A non-integer value
                                                            // makes Convert.ToInt16 throw.
                                                            if (valueString != "" && Convert.ToInt16(valueString) == 1)
                                                                objCase.Generate = true;
                                                            else if (valueString != "" && Convert.ToInt16(valueString) == 0)
                                                                objCase.Generate = false;
                                                        }
                                                        else
                                                        {
                                                            // A name starting with FIXBAL, or one for which
                                                            // ModelSettingRegen returns true, marks the case for
                                                            // regeneration only when a value is given; MINOBJ
                                                            // sets MinOBJFN from the value parsed as a double.
                                                            // All of these are still stored below like any other
                                                            // setting.
                                                            if (strText.ToUpper().StartsWith(PimsSetting.FIXBAL, false, englishCulture))
                                                            {
                                                                if (valueString != "")
                                                                {
                                                                    objCase.FixbalUpdate = true;
                                                                    objCase.Generate = true;
                                                                }
                                                            }
                                                            else if (strText.ToUpper() == PimsSetting.MINOBJ)
                                                                objCase.MinOBJFN = Convert.ToDouble(valueString);
                                                            else if (ModelSettingRegen(strText.ToUpper()) && valueString != "")
                                                            {
                                                                objCase.SettingUpdate = true;
                                                                objCase.Generate = true;
                                                            }

                                                            // Only names known to Settings.GetSetting are kept,
                                                            // and unknown names are dropped without a message.
                                                            // The value wins over the text, and a setting
                                                            // repeated within one case overwrites the earlier
                                                            // entry.
                                                            PimsSetting objSetting = Settings.GetSetting(strText);
                                                            if (objSetting != null)
                                                            {
                                                                if (!objCase.CaseSettings.ContainsKey(objSetting))
                                                                {
                                                                    if (valueString != "")
                                                                        objCase.CaseSettings.Add(objSetting, valueString);
                                                                    else
                                                                        objCase.CaseSettings.Add(objSetting, textValue);
                                                                }
                                                                else
                                                                {
                                                                    if (valueString != "")
                                                                        objCase.CaseSettings[objSetting] = valueString;
                                                                    else
                                                                        objCase.CaseSettings[objSetting] = textValue;
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }

                                            // j is set one row before stopRow2, so the block
                                            // loop's increment resumes at the row that ended this
                                            // section.
                                            j = stopRow2 - 1;

                                        }
                                        else
                                        {
                                            // A table of this name already held by the case is
                                            // reused, unless the current model case belongs to a
                                            // different model, in which case a fresh table is made
                                            // for that model. Without one, the table is made for
                                            // the current model case's model or, outside any
                                            // MODEL, for this model. Reuse lets several sections
                                            // for one table in the same case fill the same object.
                                            PimsTable table = null;

                                            if (objCase.Tables.Contains(tableName))
                                            {
                                                if (currModelCase != null && objCase.Tables[tableName].Table.Model.ModelName != currModelCase.Model.ModelName)
                                                    table = PimsTableFactory.CreatePimsTable(currModelCase.Model, tableName);
                                                else
                                                    table = objCase.Tables[tableName].Table;
                                            }
                                            else if (currModelCase != null)
                                                table = PimsTableFactory.CreatePimsTable(currModelCase.Model, tableName);
                                            else
                                                table = PimsTableFactory.CreatePimsTable(this, tableName);
                                            // REPLACE and REPLACEALL set the matching flag on the
                                            // table; TABLE leaves both flags as they were.
                                            if (strTitle == "REPLACE")
                                                table.Replace = true;
                                            else if (strTitle == "REPLACEALL")
                                                table.ReplaceAll = true;

                                            // Rows are added from the header row onward, so the
                                            // header's first cell is skipped only when it is empty
                                            // or starts with ROWNAMES. The trimmed column 0
                                            // becomes the row name, and the TEXT column, if
                                            // present, supplies its text.
                                            for (k = j + 1; k < stopRow2; k++)
                                            {
                                                if (Data.GetValue(k, 0) != null && !Data.GetValue(k, 0).ToString().StartsWith("ROWNAMES") && Data.GetValue(k, 0).ToString().Length > 0)
                                                {
                                                    strText = Data.GetValue(k, 0).ToString();
                                                    strText = strText.Trim();
                                                    String text = "";
                                                    if (ignoreCol > -1 && Data.GetValue(k, ignoreCol) != null)
                                                    {
                                                        text = Data.GetValue(k, ignoreCol).ToString();
                                                        text = text.Trim();
                                                    }
                                                    try
                                                    {
                                                        // With MarkDuplicateRowsColsAsTableLoadErrors on, a
                                                        // row name the table already has is reported, yet
                                                        // AddRow is still called for it. Any exception from
                                                        // AddRow is reported and ends the whole load.
                                                        if (Settings.MarkDuplicateRowsColsAsTableLoadErrors)
                                                        {
                                                            PimsTableRow row = table.Rows[strText];
                                                            if (row != null)
                                                            {
                                                                PimsMessage msg = new PimsMessage("IDS_E385_1", new string[] { table.TableName }, strText, "", new string[] { table.TableName, strText, caseNumber.ToString() });
                                                                NotifyMessage(Message.Error, msg.ToString());
                                                            }
                                                        }
                                                        table.AddRow(strText, text);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        strMesg = "Error adding row " + strText + " in Case " + objCase.CaseNumber + " in table " + tableName + " in CASE table: " + strFile + "[" + strSheet + "].";
                                                        NotifyMessage(Message.Error, strMesg);
                                                        return;
                                                    }
                                                }
                                            }
                                            //Get Columns
                                            if (j + 1 < stopRow2)
                                            {
                                                // Columns come from the header row, starting at
                                                // column 1. The first null cell, or one starting
                                                // with a space or *, ends the header and becomes
                                                // centralCol, the exclusive limit for value columns;
                                                // cells starting with ! are skipped without ending
                                                // it. Example: ROWNAMES | A | !x | B | * gives
                                                // columns A and B with centralCol 4.
                                                int centralCol = Data.GetLength(1);
                                                for (k = 1; k < Data.GetLength(1); k++)
                                                {
                                                    if (Data.GetValue(j + 1, k) == null
                                                        || Data.GetValue(j + 1, k).ToString().StartsWith(" ")
                                                        || Data.GetValue(j + 1, k).ToString().StartsWith("*"))
                                                    {
                                                        centralCol = k;
                                                        break;
                                                    }
                                                    else if (!Data.GetValue(j + 1, k).ToString().StartsWith("!"))
                                                    {
                                                        strText = Data.GetValue(j + 1, k).ToString();
                                                        strText = strText.Trim();
                                                        try
                                                        {
                                                            // Duplicate column names are reported in the same
                                                            // way as rows, and any exception from AddColumn
                                                            // stops the load.
                                                            if (Settings.MarkDuplicateRowsColsAsTableLoadErrors)
                                                            {
                                                                PimsTableColumn col = table.Columns[strText];
                                                                if (col != null)
                                                                {
                                                                    PimsMessage msg = new PimsMessage("IDS_E380_1", new string[] { table.TableName }, "", strText, new string[] { table.TableName, strText, caseNumber.ToString() });
                                                                    NotifyMessage(Message.Error, msg.ToString());
                                                                }
                                                            }
                                                            table.AddColumn(strText);
                                                        }
                                                        catch (Exception)
                                                        {
                                                            strMesg = "Error adding column " + strText + " in Case " + objCase.CaseNumber + " in table " + tableName + " in CASE table: " + strFile + "[" + strSheet + "].";
                                                            NotifyMessage(Message.Error, strMesg);
                                                            return;
                                                        }
                                                    }
                                                }


                                                // Values start on the row after the header. Each
                                                // cell is matched to its row by the trimmed column-0
                                                // name and to its column by the header text above
                                                // it. Cells whose header finds no column in the
                                                // table are skipped, as are cells that are empty or
                                                // start with *.
                                                for (k = j + 2; k < stopRow2; k++)
                                                {
                                                    if (Data.GetValue(k, 0) != null)
                                                    {
                                                        strText = Data.GetValue(k, 0).ToString();
                                                        strText = strText.Trim();
                                                        PimsTableRow row = table.Rows[strText];
                                                        for (m = 1; m < centralCol; m++)
                                                        {
                                                            if (Data.GetValue(j + 1, m) != null && Data.GetValue(k, m) != null)
                                                            {
                                                                strText = Data.GetValue(j + 1, m).ToString();
                                                                strText = strText.Trim();
                                                                PimsTableColumn col = table.Columns[strText];
                                                                strText = Data.GetValue(k, m).ToString();
                                                                strText = strText.Trim();
                                                                if (col != null && strText.Length > 0 && strText != " " && !strText.StartsWith("*"))
                                                                {
                                                                    // EMPTY in any letter case stores -1e+30. If the
                                                                    // cell already holds anything other than 1e+30 or
                                                                    // -1e+30, a duplicate is reported, but EMPTY still
                                                                    // overwrites it.
                                                                    if (strText.ToUpper() == "EMPTY")
                                                                    {
                                                                        if (table[row, col] != 1e+30 && table[row, col] != -1e+30)
                                                                        {
                                                                            strMesg = "Error in the CASE table. Duplicate entry for row "
                                                                                + row.Name + ", column " + col.Name + ", for table "
                                                                                + tableName + ", in case " + caseNumber + ". Current value: EMPTY";
                                                                            NotifyMessage(Message.Error, strMesg);
                                                                        }
                                                                        table[row, col] = -1e+30;
                                                                    }
                                                                    else
                                                                    {
                                                                        try
                                                                        {
                                                                            // Text containing NAME, REF or DIV is reported as an
                                                                            // invalid calculation, and text containing NA is
                                                                            // reported as an NA entry; both leave the cell
                                                                            // unchanged. NAME is tested first, so #NAME? counts
                                                                            // as a calculation error rather than NA.
                                                                            if (strText.ToUpper().Contains("NAME") || strText.ToUpper().Contains("REF") || strText.ToUpper().Contains("DIV"))
                                                                            {
                                                                                strMesg = "Error in the CASE table. Invalid calculation at row "
                                                                                    + row.Name + ", column " + col.Name + ", for table "
                                                                                    + tableName + ", in case " + caseNumber + ".";
                                                                                NotifyMessage(Message.Error, strMesg);
                                                                                strText = null;
                                                                            }
                                                                            else if (strText.ToUpper().Contains("NA"))
                                                                            {
                                                                                strMesg = "Error in the CASE table. NA entry at row "
                                                                                    + row.Name + ", column " + col.Name + ", for table "
                                                                                    + tableName + ", in case " + caseNumber + ".";
                                                                                NotifyMessage(Message.Error, strMesg);
                                                                            }
                                                                            else
                                                                            {
                                                                                // A number counts as a duplicate when the cell is
                                                                                // not 1e+30 and differs from it by more than 1e-05.
                                                                                // An earlier 2.0 followed by 2.000001 passes
                                                                                // quietly, but 2.0 followed by 3.0 is reported, and
                                                                                // so is any number after EMPTY. The new value is
                                                                                // stored either way.
                                                                                if (table[row, col] != 1e+30 && Math.Abs(table[row, col] - Convert.ToDouble(strText)) > 1e-05)
                                                                                {
                                                                                    strMesg = "Error in the CASE table. Duplicate entry for row "
                                                                                        + row.Name + ", column " + col.Name + ", for table " 
                                                                                        + tableName + ", in case " + caseNumber + ". Current value: "
                                                                                        + strText;
                                                                                    NotifyMessage(Message.Error, strMesg);
                                                                                }
                                                                                table[row, col] = Convert.ToDouble(strText);
                                                                            }
                                                                        }
                                                                        catch
                                                                        {
                                                                            if (User == User.Operator || User == User.Auditor)
                                                                            {
                                                                                strMesg = "*** Warning. Non-numeric entry "
                                                                                    + strText + " at row " + row.Name
                                                                                    + " column " + col.Name + " for case "
                                                                                    + caseNumber + ", table "
                                                                                    + tableName + ". Invalid entry replaced with EMPTY.";
                                                                                NotifyMessage(Message.Warning, strMesg);
                                                                            }
                                                                            else
                                                                            {
                                                                                strMesg = "Error in the CASE table. Non-numeric entry "
                                                                                    + strText + " at row " + row.Name
                                                                                    + " column " + col.Name + " for case "
                                                                                    + caseNumber + ", table "
                                                                                    + tableName + ".";
                                                                                NotifyMessage(Message.Error, strMesg);
                                                                            }

                                                                            table[row, col] = -1e+30;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Reached when the row after the keyword already
                                                // ends the section, so there is no header or data.
                                                // The IDS_W919 warning is raised and the table is
                                                // still finished and stored below.
                                                PimsMessage msg = new PimsMessage("IDS_W919", new string[] { table.TableName }, "", "", new string[] { table.TableName, caseNumber.ToString() });
                                                NotifyMessage(Message.Warning, msg.ToString());
                                            }


                                            // Post-processing runs once per section, after all its
                                            // cells are set. It applies case bounds per
                                            // Settings.CaseBoundOn, applies the case's period
                                            // against the table's own model, validates unless the
                                            // user is an Auditor, and parses the row and column
                                            // tags.
                                            table.ApplyCaseBounds(Settings.CaseBoundOn);
                                            table.ApplyPeriodSpecifier(table.Model, objCase.Period);

                                            if (User != User.Auditor)
                                                table.ValidateDuringLoad(objCase.CaseNumber);
                                            table.ParseRowColTags();

                                            // The ModifiedTables wrapper is reused when the
                                            // case-level collection already lists this table for
                                            // the same model. The table then goes to the current
                                            // model case if there is one, and otherwise into the
                                            // case-level collection passed to AddTables.
                                            ModifiedTables mTable;
                                            if (tables.Contains(tableName))
                                            {
                                                if (currModelCase != null && tables[tableName].Table.Model.ModelName != currModelCase.Model.ModelName)
                                                {
                                                    mTable = new ModifiedTables();
                                                }
                                                else
                                                    mTable = tables[tableName];
                                            }
                                            else
                                                mTable = new ModifiedTables();

                                            mTable.Table = table;
                                            mTable.TableName = table.TableName;
                                            if (currModelCase != null)
                                                currModelCase.Add(table);
                                            else
                                                tables.Add(mTable);
                                            // k equals stopRow2 whichever loop ran last, so the
                                            // block loop resumes at the row that ended the
                                            // section. Example: a keyword at row 3 whose section
                                            // ends at row 8 continues with row 8.
                                            j = k - 1;
                                        }
                                    }
                                }
                            }
                        }//j

                        // The block's case-level tables and model cases are attached to the case,
                        // and then Generate is recomputed by GenerateCase.
                        objCase.AddTables(tables, pimsModelCasesCollection);
                        objCase.Generate = objCase.GenerateCase();
                        // When the block loop ends, j equals stopRow, so after the outer increment
                        // i lands on the next CASE row; with blocks at rows 0 and 10, i resumes at
                        // 10.
                        i = j - 1;
                    }
                }
            }
            else
            {
                // In the database layout row 0 is the header, and the column indices here and in
                // initialColNameDict are 1-based. An index of 0, which TryGetValue returns for a
                // missing name, means the column is absent, and every read subtracts 1.
                int colIdxCaseColumn = -1;
                int colIdxTitle = -1;
                String text = "";
                Dictionary<String, Int32> initialColNameDict = new Dictionary<string, int>();

                // Headers are read left to right until a cell that is exactly *; null header cells
                // are skipped. Header text is not trimmed, and a repeated header makes
                // Dictionary.Add throw an ArgumentException.
                for (k = 1; k <= Data.GetLength(1); k++)
                {

                    if (Data.GetValue(0, k - 1) != null)
                    {
                        strTitle = Data.GetValue(0, k - 1).ToString();

                        if (strTitle == "*") // End of Cumulative Table
                            break;

                        initialColNameDict.Add(strTitle, k);

                        // Parse CASE Info
                        if (strTitle == Keywords.Case)
                            colIdxCaseColumn = k;
                    }
                }

                // CASE, Table, Column, Row, Value Are required

                if (!initialColNameDict.ContainsKey(Keywords.Case))
                {
                    // The CASE, TABLE, COLUMN, ROW and VALUE headers are required; the first one
                    // missing is reported and nothing is loaded.
                    strMesg = "The database format CASE table " + strFile + "[" + strSheet + "] is missing the " + Keywords.Case.ToString() + " column.";
                    NotifyMessage(Message.Error, strMesg);
                    return;
                }

                if (!initialColNameDict.ContainsKey(Keywords.Table))
                {
                    strMesg = "The database format CASE table " + strFile + "[" + strSheet + "] is missing the " + Keywords.Table.ToString() + " column.";
                    NotifyMessage(Message.Error, strMesg);
                    return;
                }

                if (!initialColNameDict.ContainsKey(Keywords.Column))
                {
                    strMesg = "The database format CASE table " + strFile + "[" + strSheet + "] is missing the " + Keywords.Column.ToString() + " column.";
                    NotifyMessage(Message.Error, strMesg);
                    return;
                }

                if (!initialColNameDict.ContainsKey(Keywords.Row))
                {
                    strMesg = "The database format CASE table " + strFile + "[" + strSheet + "] is missing the " + Keywords.Row.ToString() + " column.";
                    NotifyMessage(Message.Error, strMesg);
                    return;
                }

                if (!initialColNameDict.ContainsKey(Keywords.Value))
                {
                    strMesg = "The database format CASE table " + strFile + "[" + strSheet + "] is missing the " + Keywords.Value.ToString() + " column.";
                    NotifyMessage(Message.Error, strMesg);
                    return;
                }


                // Holds rows to batch add for better performance
                List<PimsTableRow> newRowsToAdd = new List<PimsTableRow>();
                // New rows and columns of lastPimsTable enter its hash tables at once, so later
                // lookups find them. They reach RowList and ColumnList only in batches, inserted
                // at the front whenever the case or table changes and once more after the last
                // row.
                List<PimsTableColumn> newColsToAdd = new List<PimsTableColumn>();

                PimsTable lastPimsTable = null;
                PimsCase lastPimsCase = null;

                // Every data row is handled on its own; a row with an empty TABLE cell only
                // updates case-level fields.
                for (j = 1; j < Data.GetLength(0); j++)
                {

                    // Process Case Info
                    if (colIdxCaseColumn > 0 && Data.GetValue(j, colIdxCaseColumn - 1) != null)
                    {
                        // A blank CASE cell keeps caseNumber from the rows above, so rows reading
                        // 1, blank, blank, 2 feed case 1 three times before case 2. In this layout
                        // the number must lie between 1 and 999.
                        caseNumber = Convert.ToInt32(Data.GetValue(j, colIdxCaseColumn - 1).ToString());

                        if (caseNumber < 1 || caseNumber > 999)
                        {
                            strMesg = "An invalid case number " + caseNumber.ToString() + " was detected in the CASE column of "
                                + "the database format CASE table " + strFile + "[" + strSheet + "].";
                            NotifyMessage(Message.Error, strMesg);
                            return;
                        }
                    }

                    text = "";

                    // TITLE is optional; TryGetValue sets colIdxTitle to 0 when the header is
                    // absent. The title only takes effect when a new case is started.
                    initialColNameDict.TryGetValue("TITLE", out colIdxTitle);

                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                        text = Data.GetValue(j, colIdxTitle - 1).ToString();

                    // A new case starts whenever the number differs from the previous row's, so a
                    // case whose rows are interrupted by another case is passed to Tags.AddCase
                    // again. Before switching, pending rows and columns are flushed into the
                    // previous table.
                    bool newCase = lastPimsCase == null || (lastPimsCase != null && lastPimsCase.CaseNumber != caseNumber);

                    if (newCase)
                    {
                        if (newRowsToAdd.Count > 0 && lastPimsTable != null)
                            lastPimsTable.Rows.RowList.InsertRange(0, newRowsToAdd);

                        if (newColsToAdd.Count > 0 && lastPimsTable != null)
                            lastPimsTable.Columns.ColumnList.InsertRange(0, newColsToAdd);

                        newRowsToAdd.Clear();
                        newColsToAdd.Clear();

                        lastPimsCase = Tags.AddCase(caseNumber, text, this);
                    }

                    // Process MODEL
                    String modelName = ModelName;

                    PimsModelCase objModelCase = null;
                    // The model-case collection is created on demand and is the same object the
                    // case holds, so additions below change the case directly.
                    PimsModelCasesCollection modelCasesCollection = lastPimsCase.ModelCases;

                    if (lastPimsCase.ModelCases == null)
                        modelCasesCollection = lastPimsCase.ModelCases = new PimsModelCasesCollection();

                    initialColNameDict.TryGetValue(Keywords.Model, out colIdxTitle);

                    // MODEL matters only in a global model and for a name other than this model's
                    // ModelName; otherwise the row's tables belong to the case itself. The name is
                    // looked up by Name first and then by ModelName, and the matching
                    // PimsModelCase is reused, or created and added at once. An unknown name stops
                    // the load.
                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                    {
                        modelName = Data.GetValue(j, colIdxTitle - 1).ToString().Trim();

                        if (IsGlobal && modelName != ModelName)
                        {
                            bool found = false;
                            foreach (PimsModel m2 in Tags.ModelTagList)
                            {
                                if (m2.Name == modelName)
                                {
                                    if (modelCasesCollection.Contains(m2))
                                        objModelCase = modelCasesCollection[m2];
                                    else
                                    {
                                        objModelCase = new PimsModelCase(Tags.Models(m2.Name));
                                        modelCasesCollection.Add(objModelCase);
                                    }

                                    modelName = m2.ModelName;

                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                // try the model name
                                foreach (PimsModel m2 in Tags.ModelTagList)
                                {
                                    if (m2.ModelName == modelName)
                                    {
                                        if (modelCasesCollection.Contains(m2))
                                            objModelCase = modelCasesCollection[m2];
                                        else
                                        {
                                            objModelCase = new PimsModelCase(Tags.Models(m2.Name));
                                            modelCasesCollection.Add(objModelCase);
                                        }

                                        found = true;
                                        break;
                                    }
                                }
                            }

                            if (!found)
                            {
                                strMesg = "The model name " + modelName + " is not valid in " + Keywords.Model + " column of the database format CASE table " + strFile + "[" + strSheet + "].";
                                NotifyMessage(Message.Error, strMesg);
                                return;
                            }
                        }
                    }

                    // Process MODEL_CASE

                    initialColNameDict.TryGetValue("MODEL_CASE", out colIdxTitle);

                    // MODEL_CASE gives the model's case number from 1 to 999. It is applied only
                    // when the row selected another model, whose model case is then added to the
                    // collection if it is not there yet.
                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                    {
                        r = Convert.ToInt32(Data.GetValue(j, colIdxTitle - 1).ToString());

                        if (r < 1 || r > 999)
                        {
                            strMesg = "An invalid case number " + r + " was detected in the " + "MODEL_CASE" + " column "
                                + "in case " + lastPimsCase.CaseNumber + " " + "of table CASE " + strFile + "[" + strSheet + "].";
                            NotifyMessage(Message.Error, strMesg);
                            return;
                        }

                        if (objModelCase != null)
                        {
                            objModelCase.ModelCaseNumber = r;

                            if (!modelCasesCollection.Contains(objModelCase))
                                modelCasesCollection.Add(objModelCase);
                        }
                    }

                    // Process MODIFIES
                    initialColNameDict.TryGetValue(Keywords.Modifies, out colIdxTitle);

                    // MODIFIES must lie between 1 and 999 and be below the current case number; in
                    // case 4, 2 is accepted and 4 is not.
                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                    {
                        lastPimsCase.Modifies = Convert.ToInt32(Data.GetValue(j, colIdxTitle - 1).ToString());

                        if (lastPimsCase.Modifies < 1 || lastPimsCase.Modifies > 999)
                        {
                            strMesg = "Invalid MODIFIES value " + lastPimsCase.Modifies + " in table CASE " + strFile + "[" + strSheet + "].";
                            NotifyMessage(Message.Error, strMesg);
                            return;
                        }
                        else if (lastPimsCase.Modifies >= lastPimsCase.CaseNumber)
                        {
                            strMesg = "The MODIFIES value " + lastPimsCase.Modifies + " in table " + strFile + "[" + strSheet + "] is greater than the case number " + lastPimsCase.CaseNumber + ".";
                            NotifyMessage(Message.Error, strMesg);
                            return;
                        }
                    }

                    // Process GENERATE, EXPERT, FBR

                    initialColNameDict.TryGetValue(Keywords.Generate, out colIdxTitle);
                    // GENERATE, EXPERT and FBR are set by any non-null cell whatever it holds, and
                    // an empty cell on a later row never clears them.
                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                    {
                        lastPimsCase.GenerateKey = true;
                    }

                    initialColNameDict.TryGetValue(Keywords.Expert, out colIdxTitle);
                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                    {
                        lastPimsCase.Expert = true;
                    }

                    initialColNameDict.TryGetValue(Keywords.FBR, out colIdxTitle);
                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                    {
                        lastPimsCase.FBR = true;
                    }

                    // Process PERIOD

                    initialColNameDict.TryGetValue(Keywords.Period, out colIdxTitle);

                    // PERIOD is stored exactly as written, without trimming or a check against the
                    // known periods.
                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                    {
                        lastPimsCase.Period = Data.GetValue(j, colIdxTitle - 1).ToString();
                    }

                    String tableName = Keywords.Table;
                    initialColNameDict.TryGetValue(Keywords.Table, out colIdxTitle);

                    // Everything below needs a TABLE cell. COLUMN, ROW, VALUE and TEXT indices are
                    // fetched per row, and TEXT gives 0 when its header is missing.
                    if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                    {
                        int colIdxCol = 0, colIdxRow = 0, colIdxValue = 0, colIdxIgnore = 0;

                        initialColNameDict.TryGetValue(Keywords.Column, out colIdxCol);
                        initialColNameDict.TryGetValue(Keywords.Row, out colIdxRow);
                        initialColNameDict.TryGetValue(Keywords.Value, out colIdxValue);
                        initialColNameDict.TryGetValue(Keywords.Text, out colIdxIgnore);

                        tableName = Data.GetValue(j, colIdxTitle - 1).ToString();

                        // A change of table name flushes the pending rows and columns into the
                        // previous table before another table is chosen.
                        if (lastPimsTable != null && tableName != lastPimsTable.TableName)
                        {
                            if (newRowsToAdd.Count > 0 && lastPimsTable != null)
                                lastPimsTable.Rows.RowList.InsertRange(0, newRowsToAdd);

                            if (newColsToAdd.Count > 0 && lastPimsTable != null)
                                lastPimsTable.Columns.ColumnList.InsertRange(0, newColsToAdd);

                            newRowsToAdd.Clear();
                            newColsToAdd.Clear();
                        }

                        // Determine what TABLE is being changed in this ROW.
                        int replaceCol = 0;
                        int replaceAllCol = 0;
                        initialColNameDict.TryGetValue(Keywords.Replace, out replaceCol);
                        initialColNameDict.TryGetValue(Keywords.ReplaceAll, out replaceAllCol);

                        // In this layout a non-null cell under a REPLACE or REPLACEALL header
                        // counts as using that keyword, and for the four protected tables it stops
                        // the load.
                        if (tableName.Equals(TableNames.Periods) || tableName.Equals("ASSAYLIB") || tableName.Equals(TableNames.Models) || tableName.Equals("SUBMODS"))
                        {
                            if ((replaceCol > 0 && Data.GetValue(j, replaceCol - 1) != null)
                                                    || (replaceAllCol > 0 && Data.GetValue(j, replaceAllCol - 1) != null))
                            {
                                strMesg = "Invalid case keyword " + Keywords.Replace + " or " + Keywords.ReplaceAll + " for TABLE " + tableName + " in case " + caseNumber + " in table CASE " + strFile + "[" + strSheet + "]";
                                NotifyMessage(Message.Error, strMesg);
                                return;
                            }
                        }

                        // A SETTINGS row with a ROW cell is read as the setting named by ROW when
                        // it has a TEXT cell, or both COLUMN and VALUE cells, and continue then
                        // ends its processing. Otherwise the row falls through to the generic cell
                        // handling below.
                        if (tableName == TableNames.Settings && colIdxRow > 0 && Data.GetValue(j, colIdxRow - 1) != null)
                        {
                            if ((colIdxIgnore > 0 && Data.GetValue(j, colIdxIgnore - 1) != null)
                                || (colIdxCol > 0 && Data.GetValue(j, colIdxCol - 1) != null
                                    && colIdxValue > 0 && Data.GetValue(j, colIdxValue - 1) != null))
                            {
                                // Settings
                                // Handle it like old format and continue with the rest of the rows.
                                String rowText = Data.GetValue(j, colIdxRow - 1).ToString();
                                String valueString = "";

                                if (colIdxValue > 0 && Data.GetValue(j, colIdxValue - 1) != null)
                                    valueString = Data.GetValue(j, colIdxValue - 1).ToString();

                                String textValue = "";
                                if (colIdxIgnore > 0 && Data.GetValue(j, colIdxIgnore - 1) != null)
                                    textValue = Data.GetValue(j, colIdxIgnore - 1).ToString();

                                if (valueString != "" || textValue != "")
                                {
                                    /* If setting is GENERATEON */
                                    if (rowText.ToUpper() == PimsSetting.GENERATEON)
                                    {
                                        // Settings are handled as in the block layout: GENERATEON
                                        // switches Generate on 1 or 0, FIXBAL-prefixed names and
                                        // names for which ModelSettingRegen returns true mark the
                                        // case for regeneration when a value is given, and MINOBJ
                                        // sets MinOBJFN.
                                        if (valueString != "" && Convert.ToInt16(valueString) == 1)
                                            lastPimsCase.Generate = true;
                                        else if (valueString != "" && Convert.ToInt16(valueString) == 0)
                                            lastPimsCase.Generate = false;
                                    }
                                    else
                                    {
                                        if (rowText.ToUpper().StartsWith(PimsSetting.FIXBAL, false, englishCulture))
                                        {
                                            if (valueString != "")
                                            {
                                                lastPimsCase.FixbalUpdate = true;
                                                lastPimsCase.Generate = true;
                                            }
                                        }
                                        else if (rowText.ToUpper() == PimsSetting.MINOBJ)
                                            lastPimsCase.MinOBJFN = Convert.ToDouble(valueString);
                                        else if (ModelSettingRegen(rowText.ToUpper()) && valueString != "")
                                        {
                                            lastPimsCase.SettingUpdate = true;
                                            lastPimsCase.Generate = true;
                                        }

                                        // Setting names unknown to Settings.GetSetting are dropped
                                        // without a message.
                                        PimsSetting objSetting = Settings.GetSetting(rowText);
                                        if (objSetting != null)
                                        {
                                            // As in the block layout, a repeated setting within
                                            // one case overwrites the earlier value.
                                            if (valueString != "")
                                                lastPimsCase.CaseSettings[objSetting] = valueString;
                                            else
                                                lastPimsCase.CaseSettings[objSetting] = textValue;
                                        }
                                    }
                                }

                                continue;
                            }
                        }

                        // A cell row needs both a COLUMN and a ROW cell; rows lacking either add
                        // nothing to any table.
                        bool rowTableItemRow = colIdxCol > 0 && Data.GetValue(j, colIdxCol - 1) != null && colIdxRow > 0 && Data.GetValue(j, colIdxRow - 1) != null;

                        if (rowTableItemRow)
                        {
                            if (lastPimsCase.Tables == null)
                                lastPimsCase.Tables = new ModifiedTablesCollection();

                            // First sort through Table
                            if (lastPimsCase.Tables.Contains(tableName))
                            {
                                // When the case already has the table but the row selected another
                                // model, that model case's own table of the same name is reused,
                                // or created and attached to the model case. With a model case and
                                // no case-level table the same happens. Otherwise a case-level
                                // table is created once for the case's model, and later rows find
                                // it in Tables.
                                if (objModelCase != null && lastPimsCase.Tables[tableName].Table.Model.ModelName != objModelCase.Model.ModelName)
                                {
                                    // Reuse or create an override table in the model case
                                    if (objModelCase.ModelTables.Contains(tableName))
                                        lastPimsTable = objModelCase.ModelTables[tableName].Table;
                                    else
                                    {
                                        lastPimsTable = PimsTableFactory.CreatePimsTable(objModelCase.Model, tableName);
                                        objModelCase.Add(lastPimsTable);
                                    }
                                }
                                else
                                    lastPimsTable = lastPimsCase.Tables[tableName].Table;
                            }
                            else if (objModelCase != null)
                            {
                                if (objModelCase.ModelTables.Contains(tableName))
                                    lastPimsTable = objModelCase.ModelTables[tableName].Table;
                                else
                                {
                                    lastPimsTable = PimsTableFactory.CreatePimsTable(objModelCase.Model, tableName);
                                    objModelCase.Add(lastPimsTable);
                                }
                            }
                            else
                            {
                                lastPimsTable = PimsTableFactory.CreatePimsTable(lastPimsCase.PimsModel, tableName);
                                ModifiedTables mTable = new ModifiedTables();
                                mTable.Table = lastPimsTable;
                                mTable.TableName = lastPimsTable.TableName;
                                lastPimsCase.Tables.Add(mTable);
                            }

                            initialColNameDict.TryGetValue(Keywords.Replace, out colIdxTitle);
                            // A non-null REPLACE or REPLACEALL cell on any row sets that flag for
                            // the whole table, and no row clears it.
                            if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                            {
                                lastPimsTable.Replace = true;
                            }

                            initialColNameDict.TryGetValue(Keywords.ReplaceAll, out colIdxTitle);
                            if (colIdxTitle > 0 && Data.GetValue(j, colIdxTitle - 1) != null)
                            {
                                lastPimsTable.ReplaceAll = true;
                            }

                            // TEXT column
                            text = "";

                            // A TEXT cell makes sure the table has the text string column and
                            // supplies the text for this row.
                            if (colIdxIgnore > 0 && Data.GetValue(j, colIdxIgnore - 1) != null)
                            {
                                lastPimsTable.AddStringColumn(Keywords.Text);
                                text = Data.GetValue(j, colIdxIgnore - 1).ToString();
                            }

                            // Process Row
                            String rowName = Data.GetValue(j, colIdxRow - 1).ToString();
                            PimsTableRow rowTemp = lastPimsTable.Rows[rowName];

                            // A new row is built directly on the table data. The data row gets its
                            // name and text, a PimsTableRow at position Count + 1 is linked both
                            // ways, and the name goes into RowHashtable at once so later rows find
                            // it. RowList receives it only when the pending batch is flushed.
                            if (rowTemp == null)
                            {
                                XDataRow datarow = lastPimsTable.Data.AddRow(rowName);
                                datarow["ROWNAME"] = rowName;
                                datarow["TEXT"] = text;
                                rowTemp = new PimsTableRow(lastPimsTable, datarow, lastPimsTable.Rows.RowList.Count + 1);
                                datarow.PimsRow = rowTemp;
                                lastPimsTable.Rows.RowHashtable.Add(rowTemp.Name, rowTemp);
                                newRowsToAdd.Add(rowTemp);
                            }

                            if (rowTemp != null)
                            {
                                lastPimsTable.ParseRowTag(rowTemp);

                                // For a row that already existed, a non-empty TEXT replaces its
                                // text, and an empty one leaves it unchanged.
                                if (!String.IsNullOrEmpty(text))
                                    rowTemp.Text = text;
                            }

                            // Process Column
                            if (colIdxValue > 0)
                            {
                                String colName = Data.GetValue(j, colIdxCol - 1).ToString();
                                String transformedColName = colName;
                                PimsTableColumn col = lastPimsTable.Columns[transformedColName];

                                // A missing column is created as a Double data column and
                                // registered like a new row, except for the names ROWNAME and
                                // TEXT, which are never created here.
                                if (col == null && transformedColName != "ROWNAME" && transformedColName != "TEXT")
                                {
                                    XDataColumn datacol = lastPimsTable.Data.AddColumn(transformedColName, typeof(Double));
                                    col = new PimsTableColumn(lastPimsTable, datacol, lastPimsTable.Columns.ColumnList.Count + 1);
                                    datacol.PimsCol = col;
                                    lastPimsTable.Columns.ColumnHashtable.Add(col.Name, col);
                                    newColsToAdd.Add(col);
                                }

                                if (col != null)
                                    lastPimsTable.ParseColumnTag(col);

                                if (Data.GetValue(j, colIdxValue - 1) != null)
                                {
                                    String val = Data.GetValue(j, colIdxValue - 1).ToString();

                                    // EMPTY in any letter case stores -1e+30, and a value
                                    // Double.TryParse accepts is stored as is. Anything else is
                                    // reported, as a warning for Operator and Auditor users or an
                                    // error otherwise, and stored as -1e+30. Unlike the block
                                    // layout, a later row for the same cell overwrites it
                                    // silently.
                                    if (val.Trim().ToUpper() == "EMPTY")
                                    {
                                        lastPimsTable[rowTemp, col] = -1e+30;
                                    }
                                    else
                                    {
                                        Double valDbl;
                                        if (Double.TryParse(val, out valDbl))
                                        {
                                            lastPimsTable[rowTemp, col] = valDbl;
                                        }
                                        else
                                        {
                                            if (User == User.Operator || User == User.Auditor)
                                            {
                                                strMesg = "*** Warning. Non-numeric entry "
                                                    + val + " at row " + rowTemp.Name
                                                    + " column " + col.Name + " for case "
                                                    + caseNumber + ", table "
                                                    + tableName + ". Invalid entry replaced with EMPTY.";
                                                NotifyMessage(Message.Warning, strMesg);
                                            }
                                            else
                                            {
                                                strMesg = "Error in the CASE table. Non-numeric entry "
                                                    + val + " at row " + rowTemp.Name
                                                    + " column " + col.Name + " for case "
                                                    + caseNumber + ", table "
                                                    + tableName + ".";
                                                NotifyMessage(Message.Error, strMesg);
                                            }

                                            lastPimsTable[rowTemp, col] = -1e+30;
                                        }
                                    }
                                }

                            }

                            // Post-processing runs after every cell row rather than once per
                            // table, and the case's period is applied against this model.
                            lastPimsTable.ApplyCaseBounds(Settings.CaseBoundOn);
                            lastPimsTable.ApplyPeriodSpecifier(this, lastPimsCase.Period);

                            if (User != User.Auditor)
                                lastPimsTable.ValidateDuringLoad(lastPimsCase.CaseNumber);

                            lastPimsTable.ParseRowColTags();
                        }
                    }
                }

                // The pending rows and columns of the last table used are flushed before the final
                // recompute.
                if (newRowsToAdd.Count > 0 && lastPimsTable != null)
                    lastPimsTable.Rows.RowList.InsertRange(0, newRowsToAdd);

                if (newColsToAdd.Count > 0 && lastPimsTable != null)
                    lastPimsTable.Columns.ColumnList.InsertRange(0, newColsToAdd);

                // Generate is recomputed for every case in Tags.CaseTagList, including cases that
                // did not come from this sheet.
                foreach (var item in Tags.CaseTagList)
                    item.Generate = item.GenerateCase();

                newRowsToAdd.Clear();
                newColsToAdd.Clear();
            }
        }
    }
}
