/*
 * Loads a model configuration document, which may be encrypted, into a PimsModel and a table list,
 * and can build the same document back as an XDocument. ReadModelFile decrypts the model file
 * unless its text already starts with '<', parses it, and passes each top-level section to a
 * Process...Xml method. Those methods fill the shared m_pModel, m_TableList, ExtModel, version and
 * report fields. The second ReadModelFile overload takes the document and the table names from the
 * caller instead of a file. GetXDocument walks the same state and writes the sections in an order
 * and shape the readers accept. The Model property must be assigned before any read, and several
 * parsers switch the thread culture to en-US while they convert numbers and dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Diagnostics.CodeAnalysis;

using BelneLia.Psc.PimsModelContainer;
using Belnelia.SupplyChain.PIMS.PimsModelData.Delegates;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Each instance is bound to the one model file path given at construction. The parsed state
    /// lives in the fields below, and every read and write method shares it.
    /// </summary>
    public class PimsModelFile
    {
        /// <summary>
        /// Full path as passed to the constructor; ReadModelFile and ReadModelFileSettings load
        /// from it.
        /// </summary>
        protected string m_sModelFile;
        /// <summary>
        /// Directory part of m_sModelFile, including its trailing backslash. It is prepended to
        /// relative spreadsheet names only to look up their last write times.
        /// </summary>
        protected string m_sModelDir;
        /// <summary>
        /// Text of the Version element from the last read; GetXDocument writes it back unchanged.
        /// </summary>
        protected string m_sVersion;
        /// <summary>
        /// Copy of the ReportConfiguration element, stored by ProcessReportsXml and appended as the
        /// last child by GetXDocument.
        /// </summary>
        protected XElement m_xReportConfiguration;

        /// <summary>
        /// Tables keyed by table name; each entry gathers every spreadsheet and sheet that feeds
        /// that table. When a name is seen again, a sheet is added to the existing entry rather
        /// than a second entry being created.
        /// </summary>
        protected Dictionary<string, PimsModelTableFile> m_TableList;
        /// <summary>
        /// The model that the parsers fill. It has to be assigned through Model before any read
        /// method runs, because those methods dereference it immediately.
        /// </summary>
        protected PimsModel m_pModel;
        /// <summary>
        /// External model options. They are written out only when m_pModel.m_bExternalModels is
        /// set, and ProcessExternalModelsXml is what sets that flag.
        /// </summary>
        protected PimsExternalModel ExtModel;
        /// <summary>
        /// Callback for user messages. The read methods store it, and ProcessSettingsXml calls it
        /// to report values that fail to convert.
        /// </summary>
        private NotifyMessageDelegate NotifyMessage = null;

        /// <summary>
        /// Stores the path, creates an empty table list and external-model options, and derives the
        /// directory. No file is opened here.
        /// </summary>
        public PimsModelFile(string sModelFileFullPath)
        {
            // Makes the UI culture of the constructing thread equal to its current culture, so
            // UI-culture lookups on this thread follow the same culture used for formatting.
            System.Threading.Thread.CurrentThread.CurrentUICulture =
                System.Threading.Thread.CurrentThread.CurrentCulture;

            m_sModelFile = sModelFileFullPath;
            m_TableList = new Dictionary<string, PimsModelTableFile>();
            m_pModel = null;

            this.ExtModel = new PimsExternalModel();

            int end = sModelFileFullPath.Length;
            int cutPoint = sModelFileFullPath.LastIndexOf("\\");
            m_sModelDir = sModelFileFullPath.Substring(0, cutPoint + 1);
        }

		//Pims Model
		public PimsModel Model
		{
			// Must be set before ReadModelFile, ReadModelFileSettings, GetXDocument or any Process
			// method, because all of them read or write this model.
			set
			{
				m_pModel = value;
			}
			get
			{
				return m_pModel;
			}
		}

		// Model File and Dir
		public string ModelFile
        {
            get { return m_sModelFile; }
        }

        public string ModelDir
        {
            get { return m_sModelDir; }
        }

		/// <summary>
		/// Null until a ReportConfiguration section is read or a caller sets it. GetXDocument adds
		/// whatever this holds as its final element.
		/// </summary>
		public XElement ReportConfiguration
        {
            set { m_xReportConfiguration = value; }
            get { return m_xReportConfiguration; }
        }

        //All pims tables
		public Dictionary<string, PimsModelTableFile> TableList
		{
			// Replacing the dictionary discards every table gathered so far. The read methods then
			// add to whichever dictionary was set here.
			set
			{
				m_TableList = value;
			}
			get
			{
				return m_TableList;
			}
		}

        /// <summary>
        /// Decodes the integer TableType code stored in the Tables section. For example, 8 gives
        /// SupplyDemand and 14 gives ShorcutDistillation, while 0, any negative number or anything
        /// above 14 gives Null.
        /// </summary>
        public PimsModelTableType GetTableTypeFromNumber(int nType)
        {
            switch (nType)
            {
                case 0:
                    return PimsModelTableType.Null;
                case 1:
                    return PimsModelTableType.General;
                case 2:
                    return PimsModelTableType.Assay;
                case 3:
                    return PimsModelTableType.Blending;
                case 4:
                    return PimsModelTableType.Distillation;
                case 5:
                    return PimsModelTableType.Miscellaneous;
                case 6:
                    return PimsModelTableType.Recursion;
                case 7:
                    return PimsModelTableType.SXXX;
                case 8:
                    return PimsModelTableType.SupplyDemand;
                case 9:
                    return PimsModelTableType.Submodel;
                case 10:
                    return PimsModelTableType.PPIMS;
                case 11:
                    return PimsModelTableType.MPIMS;
                case 12:
                    return PimsModelTableType.SX;
                case 13:
                    return PimsModelTableType.MBO;
				case 14:
					return PimsModelTableType.ShorcutDistillation;
				default:
                    return PimsModelTableType.Null;
            }
        }


        /// <summary>
        /// Reads the whole file as text. Only the read is inside the try, so a missing or locked
        /// file throws from File.OpenText instead of returning false. A failure during the read
        /// returns false with an empty string.
        /// </summary>
        public bool LoadFile(
            string file,
            out string rString)
        {
            bool bSuccess = true;
            using (StreamReader sr = File.OpenText(file))
            {
                try
                {
                    rString = sr.ReadToEnd();
                }
                catch
                {
                    rString = "";
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns the file's text, decrypting it with key unless it is already plain XML. A
        /// missing file yields an empty string, and the return value is true on every path that
        /// returns.
        /// </summary>
        public bool LoadDecryptFile(
            string file, 
            out string rString, 
            string key)
        {
            bool bSuccess = true;
            string s;
            bool decrypt = true;
            if (System.IO.File.Exists(file))
            {
                LoadFile(file, out s);
                // The first character decides the format: text starting with '<' is taken as plain
                // XML, and anything else is treated as encrypted text and passed to DcryptString.
                char c = s[0];
                if (c == '<')
                {
                    decrypt = false;
                }
                DotNetUtil util = new DotNetUtil();
                if (decrypt)
                {
                    rString = util.DcryptString(s, key);
                }
                else
                {
                    rString = s;
                }
            }
            else
            {
                rString = "";
            }
            return bSuccess;
        }

        /// <summary>
        /// File.CreateText creates the file or overwrites an existing one, so previous content is
        /// replaced rather than appended to. As in LoadFile, a failure to open throws, and only a
        /// failed write returns false.
        /// </summary>
        public bool SaveFile(
            string file, 
            string rString)
        {
            bool bSuccess = true;
            using (StreamWriter sw = File.CreateText(file))
            {
                try
                {
                    sw.Write(rString);
                }
                catch
                {
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Counterpart of LoadDecryptFile: encrypts the text with key and writes it through
        /// SaveFile. LoadDecryptFile decrypts only text that does not begin with '&lt;', so
        /// encrypted output must not start with that character to be read back.
        /// </summary>
        public bool SaveEncryptFile(
            string file, 
            string rString, 
            string key)
        {
            DotNetUtil util = new DotNetUtil();
            string s = util.EcryptString(rString, key);
            return this.SaveFile(file, s);
        }

        /// <summary>
        /// Full load: reads and decrypts the model file, parses it, and hands each top-level
        /// element to its section parser in document order. The result comes only from
        /// ProcessServersXml. It is false only when the Servers section has both a spreadsheet file
        /// entry and an enabled flag of 1, and it stays true when there is no Servers section.
        /// </summary>
        public bool ReadModelFile(NotifyMessageDelegate NotifyMessage)
        {
            bool rtn = true;
            // Stored before any parsing, because ProcessSettingsXml calls NotifyMessage when a
            // setting value fails to convert.
            this.NotifyMessage = NotifyMessage;
            // Cleared first so the flag ends up true only when this document has an ExternalModels
            // section. GetXDocument uses the flag to decide whether to write that section.
            Model.m_bExternalModels = false;
            string rString;
            this.LoadDecryptFile(m_sModelFile, out rString, "<model-file-key>");
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws an XmlException for text that is not well-formed XML, and that
            // includes the empty string returned for a missing file.
            xmlDoc.LoadXml(rString);

            XmlElement rootNode = xmlDoc.DocumentElement;
            int nRootChildren = rootNode.ChildNodes.Count;
            XmlNode childNode;
            // Each top-level child is matched by element name, and unknown names are skipped. A
            // repeated section is processed again: a second Formulas section replaces the first,
            // while a second Tables section adds to the table list.
            for (int regionIndex = 0; regionIndex < nRootChildren; regionIndex++)
            {
                childNode = rootNode.ChildNodes[regionIndex];
                string childName = childNode.Name;
                if (childName == "Version")
                {
                    m_sVersion = childNode.InnerText;
                }
                else if (childName == "Tables")
                {
                    // Sheets from the file are merged into m_TableList rather than replacing it,
                    // so the table list should be empty or fresh before a full load.
                    ProcessTablesXml(childNode);
                }
                else if (childName == "Settings")
                {
                    // Settings are applied before or after the other sections purely by document
                    // order. No section here depends on settings having been read first.
                    ProcessSettingsXml(childNode);
                }
                else if (childName == "Servers")
                {
                    // Only this section sets the return value, so if Servers occurs more than
                    // once, the last one decides.
                    rtn = ProcessServersXml(childNode);
                }
                else if (childName == "Formulas")
                {
                    ProcessFormulasXml(childNode);
                }
                else if (childName == "UserEquationSection")
                {
                    ProcessUserEquationSectionXml(childNode);
                }
                else if (childName == "ExternalModels")
                {
                    // ProcessExternalModelsXml records that the section is present and reads its
                    // options.
                    ProcessExternalModelsXml(childNode);
                }
                else if (childName == "MimiTables")
                {
                    ProcessMimiTablesXml(childNode);
                }
                else if (childName == "ReportConfiguration")
                {
                    // Stores the whole section as an XElement so that GetXDocument can write it
                    // back without interpreting it.
                    this.ProcessReportsXml(childNode);
                }
            }

            return rtn;
        }

        /// <summary>
        /// Loads sections from a caller-supplied document and builds the table list from a list of
        /// names instead of reading the model file. The Tables section of the document is skipped.
        /// Every name in tableNames becomes a table with one enabled sheet.
        /// </summary>
        public bool ReadModelFile(NotifyMessageDelegate NotifyMessage, XDocument xmlSettingDoc, List<string> tableNames)
        {
            bool rtn = true;
            this.NotifyMessage = NotifyMessage;
            Model.m_bExternalModels = false;
            XmlDocument xmlDoc;
            // A null document is allowed: the root child count is then zero, and only the table
            // list below is built.
            if (xmlSettingDoc != null)
            {
                xmlDoc = new XmlDocument();
                // Copies the XDocument into an XmlDocument through a reader, so the same
                // XmlNode-based section parsers used by the file overload apply here.
                using (XmlReader reader = xmlSettingDoc.CreateReader())
                {
                    xmlDoc.Load(reader);
                }
            }
            else
            {
                xmlDoc = null;
            }

            XmlElement rootNode = xmlDoc == null ? null : xmlDoc.DocumentElement;
            // With no document, the count is 0 and the section loop does not run, so rootNode is
            // never dereferenced.
            int nRootChildren = xmlDoc == null ? 0 : rootNode.ChildNodes.Count;
            XmlNode childNode;
            for (int regionIndex = 0; regionIndex < nRootChildren; regionIndex++)
            {
                childNode = rootNode.ChildNodes[regionIndex];
                string childName = childNode.Name;
                if (childName == "Version")
                {
                    m_sVersion = childNode.InnerText;
                }
                else if (childName == "Tables")
                {
                }
                else if (childName == "Settings")
                {
                    ProcessSettingsXml(childNode);
                }
                else if (childName == "Servers")
                {
                    rtn = ProcessServersXml(childNode);
                }
                else if (childName == "Formulas")
                {
                    ProcessFormulasXml(childNode);
                }
                else if (childName == "UserEquationSection")
                {
                    ProcessUserEquationSectionXml(childNode);
                }
                else if (childName == "ExternalModels")
                {
                    ProcessExternalModelsXml(childNode);
                }
                else if (childName == "MimiTables")
                {
                    ProcessMimiTablesXml(childNode);
                }
                else if (childName == "ReportConfiguration")
                {
                    this.ProcessReportsXml(childNode);
                }
            }

            // Builds the table list from names. RECEIVE, SHIP, BUY and SALE become SupplyDemand
            // tables, and every other name becomes a General table. Each entry is created new, so
            // a name already in m_TableList is replaced. Its single sheet uses the table name as
            // both file and sheet name, is enabled, and is stamped with the current time.
            foreach (string tableName in tableNames)
            {
                PimsModelTableType m_enumTableType;
                if (tableName == "RECEIVE")
                {
                    m_enumTableType = PimsModelTableType.SupplyDemand;
                }
                else if (tableName == "SHIP")
                {
                    m_enumTableType = PimsModelTableType.SupplyDemand;
                }
                else if (tableName == "BUY")
                {
                    m_enumTableType = PimsModelTableType.SupplyDemand;
                }
                else if (tableName == "SALE")
                {
                    m_enumTableType = PimsModelTableType.SupplyDemand;
                }
                else
                {
                    m_enumTableType = PimsModelTableType.General;
                }

                m_TableList[tableName] = new PimsModelTableFile(tableName, m_enumTableType, DataImportAction.Default);
                m_TableList[tableName].AddTableSheet(tableName, tableName, true, DateTime.Now);
            }

            return rtn;
        }

        /// <summary>
        /// Builds a PimsConfiguration document from the current state, with its sections in the
        /// shape that ReadModelFile parses. Model must be set, because Settings, Formulas and user
        /// equations are read from it.
        /// </summary>
        public XDocument GetXDocument()
        {
            XDocument xmlPimsConfigurationRoot = new XDocument();
            XElement xmlPimsConfiguration = new XElement("PimsConfiguration");
            xmlPimsConfigurationRoot.Add(xmlPimsConfiguration);

            XElement xmlTag;
            XElement xmlChild;
            XElement xmlValue;
            XElement xmlGrandChild;

            xmlTag = new XElement("Version", this.m_sVersion);
            xmlPimsConfiguration.Add(xmlTag);

            XElement xmlTablesSection = new XElement("Tables");
            // Each table is written as one Table element per sheet. ProcessTablesXml reads a
            // single File per Table element and merges elements by Name. For example, a table with
            // sheets A and B in Data.xlsm gives two Table elements carrying the table name, with
            // File values Data.xlsm[A] and Data.xlsm[B] and the same TableType.
            foreach (KeyValuePair<string, PimsModelTableFile> kvp in TableList)
            {
                string tableName = kvp.Value.TableName;
                XElement xmlTable = new XElement("Table");
                xmlChild = new XElement("Name", tableName);
                xmlTable.Add(xmlChild);

                foreach (KeyValuePair<string, PimsTableSheetList> spreadSheet in kvp.Value.SpreadSheets)
                {
                    foreach (KeyValuePair<string, bool> sheetName in spreadSheet.Value.Sheets)
                    {
                        // A named sheet is written as file[sheet], which ProcessTablesXml splits
                        // on '[' and ']'. An empty sheet name writes the file name alone, and the
                        // reader turns that back into an empty sheet name.
                        if (sheetName.Key != "")
                        {
                            string sFile = "";
                            sFile = spreadSheet.Key + "[" + sheetName.Key + "]";
                            xmlChild = new XElement("File", sFile);
                        }
                        else
                        {
                            xmlChild = new XElement("File", spreadSheet.Key);
                        }

                        // Enabled is written as 1 or 0; on reading, only the text 0 disables a
                        // sheet.
                        if (sheetName.Value)
                        {
                            xmlValue = new XElement("Enabled", "1");
                        }
                        else
                        {
                            xmlValue = new XElement("Enabled", "0");
                        }
                        // When the current Table already has a File, it is closed with its
                        // TableType and added to the section. A new Table with the same Name is
                        // then started for this sheet.
                        if (xmlTable.Element("File") != null)
                        {
                            xmlTable.Add(new XElement("TableType", System.Convert.ToInt32(kvp.Value.TableType)));
                            xmlTablesSection.Add(xmlTable);
                            xmlTable = new XElement("Table", new XElement("Name", tableName));
                        }
                        xmlTable.Add(xmlChild);
                        xmlTable.Add(xmlValue);
                    }
                }
                // The last, or only, Table element for this table gets its TableType here. A table
                // with no sheets still produces a Table with Name and TableType but no File.
                xmlChild = new XElement("TableType", System.Convert.ToInt32(kvp.Value.TableType));
                xmlTable.Add(xmlChild);

                xmlTablesSection.Add(xmlTable);
            }
            xmlPimsConfiguration.Add(xmlTablesSection);

            XElement xmlSettings = new XElement("Settings");
            // Settings are written from m_pModel.Settings as Name and Value pairs, and
            // ProcessSettingsXml matches them back by name.
            foreach (PimsSetting ps in m_pModel.Settings)
            {
                XElement xmlSetting = new XElement("Setting");

                xmlChild = new XElement("Name", ps.SettingName);
                xmlValue = new XElement("Value", ps.SettingValue);
                xmlSetting.Add(xmlChild);
                xmlSetting.Add(xmlValue);
                xmlSettings.Add(xmlSetting);
            }
            xmlPimsConfiguration.Add(xmlSettings);


            XElement xmlFormulas = new XElement("Formulas");
            foreach (PimsPropertyCalculator tag in m_pModel.Tags.PropCalcTagList)
            {
                XElement xmlFormula = new XElement("Formula");

                xmlChild = new XElement("PropertyName", tag.PropertyName);
                XElement xmlExpression = new XElement("Expression", tag.PropertyExpression);
                xmlValue = new XElement("Comment", tag.PropertyComment);
                xmlGrandChild = new XElement("Description", tag.PropertyDescription);
                xmlFormula.Add(xmlChild);
                xmlFormula.Add(xmlExpression);
                xmlFormula.Add(xmlValue);
                xmlFormula.Add(xmlGrandChild);

                // Ranges are written only when the formula has arguments, and the reader treats a
                // missing Ranges element as zero ranges. Index i of StartRanges pairs with index i
                // of EndRanges, and the reader relies on that pairing.
                if (tag.NArgs > 0)
                {
                    XElement xmlRanges = new XElement("Ranges");
                    XElement xmlStartRanges = new XElement("StartingRanges");
                    XElement xmlEndRanges = new XElement("EndingRanges");

                    for (int iRanges = 0; iRanges < tag.NArgs; iRanges++)
                    {
                        xmlStartRanges.Add(new XElement("StartingRange", tag.StartRanges[iRanges]));
                        xmlEndRanges.Add(new XElement("EndingRange", tag.EndRanges[iRanges]));
                    }

                    xmlRanges.Add(xmlStartRanges);
                    xmlRanges.Add(xmlEndRanges);
                    xmlFormula.Add(xmlRanges);
                }

                xmlFormulas.Add(xmlFormula);
            }
            xmlPimsConfiguration.Add(xmlFormulas);


            XElement xmlUserEquationSection = new XElement("UserEquationSection");
            XElement xmlUserEqnVarsSection = new XElement("UserEquationVariables");
            XElement xmlUserEqnsSection = new XElement("UserEquations");

            // Each variable is written with exactly the element names that
            // ProcessUserEquationVariablesXml looks for, so renaming one here needs the same
            // change there.
            foreach (PimsUserEquationVariables tag in m_pModel.Tags.UserEqnVarsTagList)
            {
                XElement xmlUserEqnVar = new XElement("UserEquationVariable");
                xmlChild = new XElement("IsNew", tag.IsNew);
                xmlValue = new XElement("IsPeriodic", tag.IsPeriodic);
                xmlGrandChild = new XElement("VariableType", tag.Type);
                xmlUserEqnVar.Add(xmlChild);
                xmlUserEqnVar.Add(xmlValue);
                xmlUserEqnVar.Add(xmlGrandChild);

                xmlChild = new XElement("Name", tag.Name);
                xmlValue = new XElement("PimsName", tag.PimsName);
                xmlGrandChild = new XElement("Description", tag.Description);
                xmlUserEqnVar.Add(xmlChild);
                xmlUserEqnVar.Add(xmlValue);
                xmlUserEqnVar.Add(xmlGrandChild);

                xmlChild = new XElement("Min", tag.Min);
                xmlValue = new XElement("Max", tag.Max);
                xmlGrandChild = new XElement("MinProcess", tag.MinProcess);
                XElement xmlGreatGrandChild = new XElement("MaxProcess", tag.MaxProcess);
                xmlUserEqnVar.Add(xmlChild);
                xmlUserEqnVar.Add(xmlValue);
                xmlUserEqnVar.Add(xmlGrandChild);
                xmlUserEqnVar.Add(xmlGreatGrandChild);

                xmlChild = new XElement("ObjFn", tag.ObjFn);
                xmlValue = new XElement("Initial", tag.Initial);
                xmlGrandChild = new XElement("IsIndependent", tag.IsIndependent);
                xmlGreatGrandChild = new XElement("Expanded", tag.IsExpanded);
                XElement xmlGreatGreatGrandChild = new XElement("Value", tag.Value);
               
                xmlUserEqnVar.Add(xmlChild);
                xmlUserEqnVar.Add(xmlValue);
                xmlUserEqnVar.Add(xmlGrandChild);
                xmlUserEqnVar.Add(xmlGreatGrandChild);
                xmlUserEqnVar.Add(xmlGreatGreatGrandChild);

                xmlChild = new XElement("BlockControlVar", tag.IsBlockControlVar);
                xmlValue = new XElement("DisplayFlag", tag.IsDisplayFlag);
                xmlUserEqnVar.Add(xmlChild);
                xmlUserEqnVar.Add(xmlValue);

                xmlUserEqnVarsSection.Add(xmlUserEqnVar);
            }
            // The equation's variables follow RHS as repeated EquationVariable elements. The
            // reader collects them in order into the equation's variable array.
            foreach (PimsUserEquations tag in m_pModel.Tags.UserEqnsTagList)
            {
                XElement xmlUserEqn = new XElement("UserEquation");

                xmlChild = new XElement("Row", tag.Row);
                xmlValue = new XElement("ParentGroup", tag.ParentGroup);
                xmlGrandChild = new XElement("Index", tag.Index);
                xmlUserEqn.Add(xmlChild);
                xmlUserEqn.Add(xmlValue);
                xmlUserEqn.Add(xmlGrandChild);

                xmlChild = new XElement("IsNew", tag.IsNew);
                xmlValue = new XElement("IsPeriodic", tag.IsPeriodic);
                xmlGrandChild = new XElement("IsSuppressed", tag.IsSuppressed);
                xmlUserEqn.Add(xmlChild);
                xmlUserEqn.Add(xmlValue);
                xmlUserEqn.Add(xmlGrandChild);

                xmlChild = new XElement("EquationType", tag.Type);
                xmlValue = new XElement("RowDescription", tag.EquationDescription);
                xmlUserEqn.Add(xmlChild);
                xmlUserEqn.Add(xmlValue);

                xmlChild = new XElement("Equation", tag.Equation);
                xmlValue = new XElement("RHS", tag.RHS);
                xmlUserEqn.Add(xmlChild);
                xmlUserEqn.Add(xmlValue);
 
                foreach (string variable in tag.StrVariables)
                {
                    xmlChild = new XElement("EquationVariable", variable);
                    xmlUserEqn.Add(xmlChild);
                }
                xmlUserEqnsSection.Add(xmlUserEqn);
            }

            // Groups go into the same UserEquations element as the equations, after them.
            // ProcessUserEquationsXml tells the two apart by element name.
            foreach (PimsUserEquationGroups tag in m_pModel.Tags.UserEqnGrpsTagList)
            {
                XElement xmlUserEqnGrp = new XElement("EquationGroup");

                xmlChild = new XElement("Name", tag.Name);
                xmlValue = new XElement("Description", tag.Description);
                xmlGrandChild = new XElement("IsSuppressed", tag.IsSuppressed);
                xmlUserEqnGrp.Add(xmlChild);
                xmlUserEqnGrp.Add(xmlValue);
                xmlUserEqnGrp.Add(xmlGrandChild);

                xmlUserEqnsSection.Add(xmlUserEqnGrp);
            }
            xmlUserEquationSection.Add(xmlUserEqnVarsSection);
            xmlUserEquationSection.Add(xmlUserEqnsSection);
            
            xmlPimsConfiguration.Add(xmlUserEquationSection);

            // Written only when the loaded document had an ExternalModels section. Expanded and
            // InputOutputMap use bool.ToString, which gives True or False. Convert.ToBoolean reads
            // those back because it ignores letter case.
            if (m_pModel.m_bExternalModels)
            {
                XElement xmlExternalModel = new XElement("ExternalModels");

                xmlExternalModel.Add(new XElement("Expanded", this.ExtModel.Expanded.ToString()));
                xmlExternalModel.Add(new XElement("InputOutputMap", this.ExtModel.InputOutputMap.ToString()));
                xmlExternalModel.Add(new XElement("PerturbationSize", this.ExtModel.PerturbationSize));
                xmlExternalModel.Add(new XElement("DataType", this.ExtModel.DataType));

                xmlPimsConfiguration.Add(xmlExternalModel);
            }

            // Added last. A null ReportConfiguration adds nothing, since LINQ to XML ignores null
            // content passed to Add.
            xmlPimsConfiguration.Add(this.ReportConfiguration);

            return xmlPimsConfigurationRoot;
        
        }

        /// <summary>
        /// Reloads only the Settings section from the model file. Tables, formulas, equations and
        /// the external-model flag are left as they are.
        /// </summary>
        public void ReadModelFileSettings(NotifyMessageDelegate NotifyMessage)
        {
            this.NotifyMessage = NotifyMessage;
            string rString;
            this.LoadDecryptFile(m_sModelFile, out rString, "<model-file-key>");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(rString);

            XmlElement rootNode = xmlDoc.DocumentElement;
            // The file is still fully decrypted and parsed, but every child other than Settings is
            // skipped.
            int nRootChildren = rootNode.ChildNodes.Count;
            XmlNode childNode;
            for (int regionIndex = 0; regionIndex < nRootChildren; regionIndex++)
            {
                childNode = rootNode.ChildNodes[regionIndex];
                string childName = childNode.Name;
                if (childName == "Settings")
                {
                    this.ProcessSettingsXml(childNode);
                }
            }

            return;
        }

        /// <summary>
        /// Adds one sheet per DataImportExcelSheetInfo to the table list, creating a table entry
        /// the first time a table name appears. A file name counts as absolute when it contains
        /// ':\' or a double backslash; otherwise it is joined to ModelDir. The joined path is used
        /// only to read the write time, and the name stored with the sheet stays as given.
        /// </summary>
        public void ReadImportTables(List<DataImportExcelSheetInfo> excelSheetList)
        {
            for (int i = 0; i < excelSheetList.Count; i++)
            {
                DataImportExcelSheetInfo excelSheetInfo = excelSheetList[i];
                DateTime writeTime;
                
                string sFilePath = m_sModelDir + excelSheetInfo.FileName;
                if (excelSheetInfo.FileName.Contains(":\\") || excelSheetInfo.FileName.Contains("\\\\")) // UNC
                {
                    sFilePath = excelSheetInfo.FileName;
                }

                // A file that cannot be found gets the current time as its write time instead of
                // raising an error.
                if (System.IO.File.Exists(sFilePath))
                {
                    writeTime = System.IO.File.GetLastWriteTime(sFilePath);
                }
                else
                {
                    writeTime = DateTime.Now;
                }

                // Only RECEIVE and SHIP become SupplyDemand here; every other name starts as
                // General.
                PimsModelTableType xlsxTableType = PimsModelTableType.General;

                if (excelSheetInfo.TableName == "RECEIVE")
                {
                    xlsxTableType = PimsModelTableType.SupplyDemand;
                }
                else if (excelSheetInfo.TableName == "SHIP")
                {
                    xlsxTableType = PimsModelTableType.SupplyDemand;
                }               

                // For an existing table, the sheet is appended and the table's type and import
                // action stay as they were first created. Only a new entry takes this item's type
                // and ImportAction.
                if (m_TableList.ContainsKey(excelSheetInfo.TableName))
                {
                    m_TableList[excelSheetInfo.TableName].AddTableSheet(excelSheetInfo.FileName, excelSheetInfo.SheetName,
                                                                        true, writeTime);
                }
                else
                {
                    m_TableList[excelSheetInfo.TableName] = new PimsModelTableFile(excelSheetInfo.TableName,
                                                                                   xlsxTableType,
                                                                                   excelSheetInfo.ImportAction);
                    m_TableList[excelSheetInfo.TableName].AddTableSheet(excelSheetInfo.FileName, excelSheetInfo.SheetName,
                                                                        true, writeTime);
                }
            }
        }

        /// <summary>
        /// Turns each Table element into one sheet of a table in m_TableList, merging elements that
        /// share a Name. For each element it reads Name, File, Enabled and TableType, splits File
        /// into workbook and sheet, looks up the workbook's write time, and adds the sheet.
        /// </summary>
        public void ProcessTablesXml(XmlNode xmlTablesNode)
        {
            int tables = xmlTablesNode.ChildNodes.Count;

            string sName = "";
            string sFile = "";
            string sEnabled = "";
            string sTableType = "";

            for (int j = 0; j < tables; j++)
            {
                XmlNode subNode = xmlTablesNode.ChildNodes[j];
                if (subNode.Name == "Table")
                {
                    int nChildren = subNode.ChildNodes.Count;
                    for (int k = 0; k < nChildren; k++)
                    {
                        XmlNode childNode = subNode.ChildNodes[k];
                        if (childNode.Name == "Name")
                        {
                            sName = childNode.InnerText;
                        }
                        else if (childNode.Name == "File")
                        {
                            sFile = childNode.InnerText;
                        }
                        else if (childNode.Name == "Enabled")
                        {
                            sEnabled = childNode.InnerText;
                        }
                        else if (childNode.Name == "TableType")
                        {
                            sTableType = childNode.InnerText;
                        }
                    }

                    // Data.xlsm[Prices] splits on '[' into Data.xlsm and Prices], and the second
                    // part is cut at ']' to give the sheet name Prices. Text without '[' gives one
                    // part, so the whole text is the file and the sheet name is empty. Text with
                    // two or more '[' gives more than two parts and is also handled as a file
                    // without a sheet.
                    string[] spretVal = sFile.Split(new char[] { '[' });
                    string sSheetFile = "";
                    string sSheetName = "";
                    if (spretVal.GetLength(0) == 2) //xlsm file
                    {
                        sSheetFile = spretVal[0];
                        string[] sTemp = spretVal[1].Split(new char[] { ']' });
                        sSheetName = sTemp[0];
                    }
                    else //xlsx file
                    {
                        sSheetFile = spretVal[0];
                        sSheetName = "";
                    }
                    // Paths containing ':\' or a double backslash are used as they are, and other
                    // names are looked up under ModelDir. Only the write time depends on this; the
                    // sheet keeps the file name as written.
                    string sFilePath = m_sModelDir + sSheetFile;
                    if (sSheetFile.Contains(":\\") || sSheetFile.Contains("\\\\")) // UNC
                        sFilePath = sSheetFile;

                    DateTime writeTime;
                    if (System.IO.File.Exists(sFilePath))
                    {
                        writeTime = System.IO.File.GetLastWriteTime(sFilePath);
                    }
                    else
                    {
                        writeTime = DateTime.Now;
                    }

                    // Only the exact text 0 disables a sheet; 1, an empty value or any other text
                    // enables it.
                    bool enabled = sEnabled == "0" ? false : true;

                    // TableType must be integer text, or Convert.ToInt32 throws. RECEIVE and SHIP
                    // are then forced to SupplyDemand whatever code was stored.
                    PimsModelTableType modelType = GetTableTypeFromNumber(
                                Convert.ToInt32(sTableType));
                    if (sName == "RECEIVE")
                    {
                        modelType = PimsModelTableType.SupplyDemand;
                    }
                    else if (sName == "SHIP")
                    {
                        modelType = PimsModelTableType.SupplyDemand;
                    }
                    
                    // The first element for a name fixes the table's type, with
                    // DataImportAction.Default. Later elements with the same name only add sheets.
                    if (m_TableList.ContainsKey(sName))
                    {
                        m_TableList[sName].AddTableSheet(sSheetFile,
                                                         sSheetName, enabled,
                                                         writeTime);
                    }
                    else
                    {
                        m_TableList[sName] = new PimsModelTableFile(sName,
                                                                    modelType, DataImportAction.Default);
                        m_TableList[sName].AddTableSheet(sSheetFile,
                                                         sSheetName, enabled,
                                                         writeTime);
                    }
                }
            }
        }

        /// <summary>
        /// Copies each Setting value from the document into the matching model setting, converting
        /// the text by the setting's type. It then copies the settings into OrigSettings and into
        /// the input database connection info. Conversions run under en-US, so numbers need '.' as
        /// the decimal separator and dates follow US order whatever the user's culture. When
        /// bRunnerCall is true, conversion failures are not reported.
        /// </summary>
        public void ProcessSettingsXml(XmlNode xmlSettingsNode,bool bRunnerCall = false)
        {
            System.Globalization.CultureInfo userCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo myCI = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = myCI;

            int nSettings = xmlSettingsNode.ChildNodes.Count;

            string sName = "";
            string sValue = "";
            // Names not found among Tags.PimsSettings are ignored. The inner loop stops at the
            // first setting whose name matches.
            for (int j = 0; j < nSettings; j++)
            {
                XmlNode subNode = xmlSettingsNode.ChildNodes[j];
                if (subNode.Name == "Setting")
                {
                    int nChildren = subNode.ChildNodes.Count;
                    for (int k = 0; k < nChildren; k++)
                    {
                        XmlNode childNode = subNode.ChildNodes[k];
                        if (childNode.Name == "Name")
                        {
                            sName = childNode.InnerText;
                        }
                        else if (childNode.Name == "Value")
                        {
                            sValue = childNode.InnerText;
                        }
                    }

                    foreach (PimsSetting setting in m_pModel.Tags.PimsSettings)
                    {
                        if (setting.SettingName == sName)
                        {
                            // A value that does not convert leaves the setting unchanged and
                            // reports ErrorInSettingValue through NotifyMessage with level 1. For
                            // example, an integer setting given 2.5 fails Convert.ToInt32 and
                            // keeps its previous value.
                            if (setting.SettingType == PimsSetting.PimsSettingTypes.integerType)
                            {
                                try
                                {
                                    setting.SettingValue = System.Convert.ToInt32(sValue);
                                }
                                catch (Exception)
                                {
                                    if (!bRunnerCall)
                                        NotifyMessage(1, string.Format(Strings.ErrorInSettingValue, setting.SettingName, sValue));
                                }
                                break;
                            }
                            else if (setting.SettingType == PimsSetting.PimsSettingTypes.floatingType)
                            {
                                try
                                {
                                    setting.SettingValue = System.Convert.ToDouble(sValue);
                                }
                                catch (Exception)
                                {
                                    if (!bRunnerCall)
                                        NotifyMessage(1, string.Format(Strings.ErrorInSettingValue, setting.SettingName, sValue));
                                }
                                break;
                            }
                            else if (setting.SettingType == PimsSetting.PimsSettingTypes.stringType)
                            {
                                // String settings take the text as it is, including an empty
                                // value, so they never produce a conversion message.
                                setting.SettingValue = sValue;
                                break;
                            }
                            else if (setting.SettingType == PimsSetting.PimsSettingTypes.datetimeType)
                            {
                                // An empty date value is skipped without a message, leaving the
                                // setting as it was.
                                if (sValue != "")
                                {
                                    try
                                    {
                                        setting.SettingValue = System.Convert.ToDateTime(sValue);
                                    }
                                    catch (Exception)
                                    {
                                        if (!bRunnerCall)
                                            NotifyMessage(1, string.Format(Strings.ErrorInSettingValue, setting.SettingName, sValue));
                                    }
                                }
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // CompareSettingValues runs before the copy into OrigSettings, so it still sees
            // OrigSettings as they were before this load. Each setting in Settings must also exist
            // by name in OrigSettings, because GetSetting's result is used directly.
            Model.CompareSettingValues();
            foreach (PimsSetting setting in Model.Settings)
            {
                PimsSetting algSetting = Model.OrigSettings.GetSetting(setting.SettingName);
                algSetting.SettingValue = setting.SettingValue;
            }
            
            //Assign DbInfo attributes value
            Model.DbInfoInput.Username = Model.Settings.DbInfoUsername;
            Model.DbInfoInput.Password = Model.Settings.DbInfoPassword;
            Model.DbInfoInput.DataSource = Model.Settings.DbInfoDataSource;
            Model.DbInfoInput.Database = Model.Settings.DbInfoDatabase;
            // The database type setting is cast to DatabaseType here, and UseInputDatabase later
            // tests this value against ADO_NOT.
            Model.DbInfoInput.DatabaseType =
                (DatabaseType)Model.Settings.DbInfoDatabaseType;
            Model.DbInfoInput.TrustedConnection = Model.Settings.DbInfoTrustedConnectionOn;
            
            // Restores the caller's culture captured on entry.
            System.Threading.Thread.CurrentThread.CurrentCulture = userCulture;
        }

        /// <summary>
        /// Scans the Server elements and returns false once a SpreadSheetFile element and an
        /// Enabled element with text 1 have both been seen; otherwise it returns true. Both flags
        /// are kept across all Server elements rather than reset per server, so a spreadsheet file
        /// in one server and an enabled flag in another also give false. The break ends only the
        /// scan of the current Server.
        /// </summary>
        public bool ProcessServersXml(XmlNode xmlTablesNode)
        {
            bool SpreadSheetFile = false;
            bool Enabled = false;

            int children = xmlTablesNode.ChildNodes.Count;

            for (int j = 0; j < children; j++)
            {
                XmlNode subNode = xmlTablesNode.ChildNodes[j];
                if (subNode.Name == "Server")
                {
                    int subChildren = subNode.ChildNodes.Count;
                    for (int k = 0; k < subChildren; k++)
                    {
                        XmlNode childNode = subNode.ChildNodes[k];
                        if (childNode.Name == "SpreadSheetFile")
                        {
                            if (childNode.InnerText != null)
                            {
                                SpreadSheetFile = true;
                                if (Enabled == true)
                                    break;
                            }
                        }
                        else if (childNode.Name == "Enabled")
                        {
                            if (childNode.InnerText != null)
                            {
                                if (childNode.InnerText == "1")
                                {
                                    Enabled = true;
                                    if (SpreadSheetFile == true)
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            if (SpreadSheetFile && Enabled)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Rebuilds the property-calculation list from Formula elements. The list and its hash are
        /// cleared first, so this section replaces any formulas already loaded. Each formula that
        /// is not suppressed has its ranges parsed and its range direction checked through pLib
        /// when it has exactly one argument. Its argument descriptions and bounds then come from
        /// pLib, and it is added through Tags.AddPropCalc.
        /// </summary>
        public void ProcessFormulasXml(XmlNode xmlFormulasNode)
        {
            System.Globalization.CultureInfo userCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo myCI = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = myCI;

            int nForms = xmlFormulasNode.ChildNodes.Count;

            double doubleValue;
            System.Collections.ArrayList startVals = new System.Collections.ArrayList();
            System.Collections.ArrayList endVals = new System.Collections.ArrayList();

            m_pModel.Tags.PropCalcTagList.Clear();
            m_pModel.Tags.PropCalcTagHash.Clear();

            for (int i = 0; i < nForms; i++)
            {
                XmlNode subNode = xmlFormulasNode.ChildNodes[i];
                if (subNode.Name == "Formula")
                {
                    // The two range lists are shared across formulas and cleared here, so one
                    // formula's ranges never carry into the next.
                    startVals.Clear();
                    endVals.Clear();

                    string sName = "";
                    string sExpress = "";
                    string sComment = "";
                    string sDescription = "";
                    bool bSuppressed = false;

                    int nChildren = subNode.ChildNodes.Count;
                    for (int k = 0; k < nChildren; k++)
                    {
                        XmlNode childNode = subNode.ChildNodes[k];
                        if (childNode.Name == "PropertyName")
                        {
                            sName = childNode.InnerText;
                        }
                        else if (childNode.Name == "Expression")
                        {
                            sExpress = childNode.InnerText;
                        }
                        else if (childNode.Name == "Comment")
                        {
                            sComment = childNode.InnerText;
                        }
                        else if (childNode.Name == "Description")
                        {
                            sDescription = childNode.InnerText;
                        }
                        else if (childNode.Name == "Ranges")
                        {
                            foreach (XmlNode range in childNode.ChildNodes)
                            {
                                if (range.Name == "StartingRanges")
                                {
                                    foreach (XmlNode val in range.ChildNodes)
                                    {
                                        startVals.Add(val.InnerText);
                                    }
                                }
                                else if (range.Name == "EndingRanges")
                                {
                                    foreach (XmlNode val in range.ChildNodes)
                                    {
                                        endVals.Add(val.InnerText);
                                    }
                                }
                            }
                        }
                        else if (childNode.Name == "Suppressed")
                        {
                            // Suppressed must be true or false text for Convert.ToBoolean.
                            // Suppressed formulas are read but never added, so they are absent
                            // from the model and from GetXDocument output.
                            bSuppressed = System.Convert.ToBoolean(childNode.InnerText);
                        }
                    }
                    
                    if (!bSuppressed)
                    {
                        double[] dblStarts;
                        double[] dblEnds;
                        string[] sArgs;
                        double LowMinDensity = 0;
                        double HighMaxDensity = 0;
                        int cnt = startVals.Count;

                        dblStarts = new double[cnt];
                        dblEnds = new double[cnt];
                        sArgs = new string[cnt];

                        // Ranges are parsed with the invariant culture, and a value that fails to
                        // parse stays 0. EndingRanges needs at least as many entries as
                        // StartingRanges, since both are read with the same index.
                        for (int j = 0; j < cnt; j++)
                        {
                            if (Double.TryParse(startVals[j].ToString(), System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out doubleValue))
                            {
                                dblStarts[j] = doubleValue;
                            }
                            if (Double.TryParse(endVals[j].ToString(), System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out doubleValue))
                            {
                                dblEnds[j] = doubleValue;
                            }
                            sArgs[j] = "";
                        }

                        bool NeedToSwitchRanges = false;
                        double[] args = new double[1];
                        double[] args2 = new double[1]; 
                        double dblLowMin = 0;
                        double dblHighMax = 0;

                        // With exactly one argument, the property is evaluated at both ends of the
                        // range to see whether its value falls as the argument rises. A start of
                        // 1e30 is replaced by 1 and an end of 1e30 by 100. For example, if start
                        // 10 gives 0.9 and end 90 gives 0.8, NeedToSwitchRanges is set because the
                        // low end's result is the larger.
                        if (cnt == 1)
                        {
                            if (dblStarts[0] == 1e30)
                            {
                                args[0] = 1;
                            }
                            else
                            {
                                args[0] = dblStarts[0];
                            }

                            bool success = m_pModel.pLib.GetPropertyValue(sName, sExpress, args, ref LowMinDensity);
                            if (!success)
                            {
                                /// For SpecialLib functions
                                args[0] = 1;
                                m_pModel.pLib.GetPropertyValue(sName, sExpress, args, ref LowMinDensity);
                            }
                            if (dblEnds[0] == 1e30)
                            {
                                args2[0] = 100;
                            }
                            else
                            {
                                args2[0] = dblEnds[0];
                            }
                            success = m_pModel.pLib.GetPropertyValue(sName, sExpress, args2, ref HighMaxDensity);
                            if (!success)
                            {
                                /// For SpecialLib functions
                                args2[0] = 100;
                                m_pModel.pLib.GetPropertyValue(sName, sExpress, args2, ref HighMaxDensity);
                            }

                            if (LowMinDensity > HighMaxDensity) 
                            {  
                                NeedToSwitchRanges = true;
                            }
                        }

                        // GetPropertyArgs fills arrayTemp and sets the overall low and high
                        // bounds. The array is read as GetValue(0, j) for j up to its total
                        // Length, so it is expected to have a single row no longer than the range
                        // count that sized sArgs.
                        Array arrayTemp = null;

                        bool gotArgs = m_pModel.pLib.GetPropertyArgs(sName, sExpress, dblStarts, dblEnds, ref arrayTemp,
                                                                    ref dblLowMin, ref dblHighMax);

                        for (int j = 0; j < arrayTemp.Length; j++)
                        {
                            sArgs[j] = (string)arrayTemp.GetValue(0, j);
                        }

                        // dblLowMin and dblHighMax come from GetPropertyArgs, not from the
                        // single-argument evaluation above, which decides only NeedToSwitchRanges.
                        PimsPropertyCalculator propCalc = m_pModel.Tags.AddPropCalc(sName, sExpress,
                            NeedToSwitchRanges, sComment, sDescription, bSuppressed, dblLowMin, dblHighMax, cnt,
                            dblStarts, dblEnds, sArgs);
                    }
                }
            }

            System.Threading.Thread.CurrentThread.CurrentCulture = userCulture;
        }

        public void ProcessUserEquationSectionXml(XmlNode xmlEquationsNode)
        {
            System.Globalization.CultureInfo userCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo myCI = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = myCI;

            int children = xmlEquationsNode.ChildNodes.Count;
            for (int j = 0; j < children; j++)
            {
                XmlNode subNode = xmlEquationsNode.ChildNodes[j];
                if (subNode.Name == "UserEquationVariables")
                {
                    this.ProcessUserEquationVariablesXml(subNode);
                }
                else if (subNode.Name == "UserEquations")
                {
                    this.ProcessUserEquationsXml(subNode);
                }
            }

            System.Threading.Thread.CurrentThread.CurrentCulture = userCulture;
        }

        /// <summary>
        /// Adds one user equation variable per UserEquationVariable element through
        /// Tags.AddUserEqnVar. Numbers and flags are read with Convert, so the numeric fields must
        /// be numeric text and the flags must be true or false in any letter case. Anything else
        /// throws and ends the parse. Number parsing follows the culture set by
        /// ProcessUserEquationSectionXml.
        /// </summary>
        public void ProcessUserEquationVariablesXml(XmlNode xmlUserEqnVarsNode)
        {
            int nUserEqnVars = xmlUserEqnVarsNode.ChildNodes.Count;
            int nUserEqnVarsTags;
            bool bNew = false;
            bool bPeriodic = false;
            string sType = "";
            string sName = "";
            string sPimsName = "";
            string sDescription = "";
            double dMin = 0;
            double dMax = 0;
            double dMinProcess = 0;
            double dMaxProcess = 0;
            double dObjFn = 0;
            double dInitial = 0;
            bool bIndependent = false;
            bool bExpanded = false;
            double dValue = 0;
            bool bBlockControl = false;
            bool bDisplayFlag = false;

            System.Collections.ArrayList cycles = new System.Collections.ArrayList();

            for (int i = 0; i < nUserEqnVars; i++)
            {
                XmlNode subNode = xmlUserEqnVarsNode.ChildNodes[i];
                if (subNode.Name == "UserEquationVariable")
                {
                    nUserEqnVarsTags = subNode.ChildNodes.Count;
                    for (int k = 0; k < nUserEqnVarsTags; k++)
                    {
                        XmlNode childNode = subNode.ChildNodes[k];
                        if (childNode.Name == "IsNew")
                        {
                            bNew = System.Convert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name == "IsPeriodic")
                        {
                            bPeriodic = System.Convert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name == "VariableType")
                        {
                            sType = childNode.InnerText;
                        }
                        else if (childNode.Name == "Name")
                        {
                            sName = childNode.InnerText;
                        }
                        else if (childNode.Name == "PimsName")
                        {
                            sPimsName = childNode.InnerText;
                        }
                        else if (childNode.Name == "Description")
                        {
                            sDescription = childNode.InnerText;
                        }
                        else if (childNode.Name == "Min")
                        {
                            dMin = System.Convert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name == "Max")
                        {
                            dMax = System.Convert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name == "MinProcess")
                        {
                            dMinProcess = System.Convert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name == "MaxProcess")
                        {
                            dMaxProcess = System.Convert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name == "ObjFn")
                        {
                            dObjFn = System.Convert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name == "Initial")
                        {
                            dInitial = System.Convert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name == "IsIndependent")
                        {
                            bIndependent = System.Convert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name == "Expanded")
                        {
                            bExpanded = System.Convert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name == "Value")
                        {
                            dValue = System.Convert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name == "BlockControlVar")
                        {
                            bBlockControl = System.Convert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name == "DisplayFlag")
                        {
                            bDisplayFlag = System.Convert.ToBoolean(childNode.InnerText);
                        }
                    }

                    // Children may appear in any order, since each is matched by name. The
                    // variable is added only after every child of the element has been read.
                    PimsUserEquationVariables eqnVar = m_pModel.Tags.AddUserEqnVar(sName, sPimsName, sDescription,
                                                                                   sType, bNew, bPeriodic,
                                                                                   dMin, dMax, dMinProcess, dMaxProcess,
                                                                                   dObjFn, dInitial, bIndependent,
                                                                                   bExpanded, dValue, bBlockControl, bDisplayFlag);
                }
            }
        }

        /// <summary>
        /// Reads the UserEquations element, which holds both UserEquation and EquationGroup
        /// children. Each is added through Tags.AddUserEqn or Tags.AddUserEqnGrp in document order.
        /// Index and RHS go through Convert, so they must be integer and numeric text, and the
        /// flags must be true or false.
        /// </summary>
        public void ProcessUserEquationsXml(XmlNode xmlUserEqnsNode)
        {
            int nUserEqns = xmlUserEqnsNode.ChildNodes.Count;
            int nUserEqnsTags;
            string sRow = "";
            string sParentGroup = "";
            int nIndex = 0;
            bool bNew = false;
            bool bPeriodic = false;
            bool bSuppressed = false;
            string sType = "";
            string sDescription = "";
            string sEquation = "";
            double dRHS = 0;
            string sGroupName = "";
            string sGroupDescription = "";

            System.Collections.ArrayList variables = new System.Collections.ArrayList();

            for (int i = 0; i < nUserEqns; i++)
            {
                XmlNode subNode = xmlUserEqnsNode.ChildNodes[i];
                if (subNode.Name == "UserEquation")
                {
                    // Cleared for each equation so that EquationVariable entries from one equation
                    // are not added to the next.
                    variables.Clear();
                    nUserEqnsTags = subNode.ChildNodes.Count;
                    for (int k = 0; k < nUserEqnsTags; k++)
                    {
                        XmlNode childNode = subNode.ChildNodes[k];
                        if (childNode.Name == "Row")
                        {
                            sRow = childNode.InnerText;
                        }
                        else if (childNode.Name == "ParentGroup")
                        {
                            sParentGroup = childNode.InnerText;
                        }
                        else if (childNode.Name == "Index")
                        {
                            nIndex = System.Convert.ToInt32(childNode.InnerText);
                        }
                        else if (childNode.Name == "IsNew")
                        {
                            bNew = System.Convert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name == "IsPeriodic")
                        {
                            bPeriodic = System.Convert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name == "IsSuppressed")
                        {
                            bSuppressed = System.Convert.ToBoolean(childNode.InnerText);
                        }
                        else if (childNode.Name == "EquationType")
                        {
                            sType = childNode.InnerText;
                        }
                        else if (childNode.Name == "RowDescription")
                        {
                            sDescription = childNode.InnerText;
                        }
                        else if (childNode.Name == "Equation")
                        {
                            sEquation = childNode.InnerText;
                        }
                        else if (childNode.Name == "RHS")
                        {
                            dRHS = System.Convert.ToDouble(childNode.InnerText);
                        }
                        else if (childNode.Name == "EquationVariable")
                        {
                            variables.Add(childNode.InnerText);
                        }
                    }

                    // Copies the collected names into a string array and passes nVariables
                    // alongside. An equation with no EquationVariable elements is therefore added
                    // with a count of 0 and an empty array.
                    int nVariables = variables.Count;
                    string[] variablesArray = new string[nVariables];
                    for (int k = 0; k < nVariables; k++)
                    {
                        variablesArray[k] = (string)variables[k];
                    }

                    PimsUserEquations eqn = m_pModel.Tags.AddUserEqn(sRow, sParentGroup, nIndex, bNew, bPeriodic,
                                                                     bSuppressed, sType, sDescription, sEquation,
                                                                     dRHS, nVariables, variablesArray);

                }
                else if (subNode.Name == "EquationGroup")
                {
                    nUserEqnsTags = subNode.ChildNodes.Count;
                    for (int k = 0; k < nUserEqnsTags; k++)
                    {
                        XmlNode childNode = subNode.ChildNodes[k];
                        if (childNode.Name == "Name")
                        {
                            sGroupName = childNode.InnerText;
                        }
                        else if (childNode.Name == "Description")
                        {
                            sGroupDescription = childNode.InnerText;
                        }
                        else if (childNode.Name == "IsSuppressed")
                        {
                            bSuppressed = System.Convert.ToBoolean(childNode.InnerText);
                        }
                    }

                    // A group carries only Name, Description and IsSuppressed. It is added in
                    // document order relative to the equations around it.
                    PimsUserEquationGroups group = m_pModel.Tags.AddUserEqnGrp(sGroupName, sGroupDescription, bSuppressed);
                }
            }
        }
        
        /// <summary>
        /// Setting the model flag here is what makes GetXDocument write an ExternalModels section
        /// back. Expanded and InputOutputMap must be true or false text for Convert.ToBoolean,
        /// while PerturbationSize and DataType are kept as raw strings and written back unchanged.
        /// </summary>
        public void ProcessExternalModelsXml(XmlNode xmlExtModelNode)
        {
            Model.m_bExternalModels = true;

            int nEntries = xmlExtModelNode.ChildNodes.Count;
            for (int i = 0; i < nEntries; i++)
            {
                XmlNode subNode = xmlExtModelNode.ChildNodes[i];
                if (subNode.Name == "Expanded")
                {
                    this.ExtModel.Expanded = System.Convert.ToBoolean(subNode.InnerText);
                }
                else if (subNode.Name == "InputOutputMap")
                {
                    this.ExtModel.InputOutputMap = System.Convert.ToBoolean(subNode.InnerText);
                }
                else if (subNode.Name == "PerturbationSize")
                {
                    this.ExtModel.PerturbationSize = subNode.InnerText;
                }
                else if (subNode.Name == "DataType")
                {
                    this.ExtModel.DataType = subNode.InnerText;
                }
            }
        }

        public void ProcessMimiTablesXml(XmlNode xmlTablesNode)
        {
        }
        
        /// <summary>
        /// Save reporting configuration info into memory for further use
        /// </summary>
        /// <param name="xmlTablesNode"></param>
        public void ProcessReportsXml(XmlNode xmlTablesNode)
        {
            // Parsing OuterXml gives an XElement that does not depend on the source XmlDocument
            // and includes the ReportConfiguration element itself. GetXDocument can therefore add
            // it to a new document.
            ReportConfiguration = XElement.Parse(xmlTablesNode.OuterXml);
        }

        /// <summary>
        /// True for any database type other than ADO_NOT. The type is copied from the settings by
        /// ProcessSettingsXml, so this reflects the last settings load, and Model must be set.
        /// </summary>
        public bool UseInputDatabase
        {
            get
            {
                if (m_pModel.DbInfoInput.DatabaseType == DatabaseType.ADO_NOT)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
