/*
 * Drives the service in-process through a fixed sequence of model steps and prints what comes
 * back. Main creates the callback and the service, connects, and opens the first .pimx model in
 * the given folder. It then starts each asynchronous step in turn and blocks on s_Ended until
 * OnNotify sees that step's Ended notification and calls Ended to set it. Between and after the
 * steps it calls the synchronous queries for model, case, table and reference data, then destroys
 * the XLP object and disconnects.
 */
using System;
using System.IO;
using System.Threading;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer.Callback;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Example
{
    /// <summary>
    /// Runs the AO model data jobs on a model folder the way a client does through the server, with
    /// this program standing in for the WCF runtime: it creates the service and hands it the
    /// callback object, then prints every notification and every answer.
    /// Usage: PimsModelData.Example.exe MODELFOLDER
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitOne in Main and then clears; a Set that
        /// comes before Main reaches WaitOne stays signalled, so a step that ends quickly is not
        /// missed.
        /// </summary>
        private static readonly AutoResetEvent s_Ended = new AutoResetEvent(false);

        private static int Main(string[] args)
        {
            // The folder must hold at least one .pimx file; when several match, the first one
            // GetFiles returns is used, and its name without extension becomes the model name.
            string modelFile = Directory.GetFiles(Path.GetFullPath(args[0]), "*.pimx")[0];
            string modelName = Path.GetFileNameWithoutExtension(modelFile);

            AOModelDataCallback callback = new AOModelDataCallback();
            callback.Notify += OnNotify;
            // Passing the callback makes Connect use it instead of a WCF callback channel, which
            // does not exist outside an operation context.
            AOModelDataService service = new AOModelDataService(callback);

            string serverGuid;
            // Prints whether Connect built the helper; serverGuid is kept for Disconnect at the
            // end.
            Console.WriteLine("Connect: {0}", service.Connect(Guid.NewGuid().ToString(), out serverGuid));
            service.OpenModel(modelName, modelFile);

            // Reloads all data (bReloadAll true) without report or matrix compare, then waits for
            // the LoadDataEnded notification to set s_Ended.
            service.LoadDataAsync(true, false, false);
            s_Ended.WaitOne();

            string name;
            string[] title, period, settingName, settingText, tableXML;
            int[] number, loadSol, loadXlp, saveSol, saveXlp, modifies, generate, generateKeyword, fbrKeyword, expertKeyword, settingOffset;
            double[] settingValue;
            service.GetBasicModelInfo(out name, out title, out number, out loadSol, out loadXlp, out saveSol, out saveXlp,
                                      out modifies, out period, out generate, out generateKeyword, out fbrKeyword,
                                      out expertKeyword, out settingOffset, out settingName, out settingText,
                                      out settingValue, out tableXML);
            // number, title, modifies and generate are read as parallel arrays: the loop indexes
            // all four by the same i up to number.Length.
            Console.WriteLine("Model {0}: {1} cases, {2} settings, {3} tables", name, number.Length, settingName.Length, tableXML.Length);
            for (int i = 0; i < number.Length; i++)
            {
                Console.WriteLine("  case {0} \"{1}\" modifies {2} generate {3}", number[i], title[i], modifies[i], generate[i]);
            }

            // Each step waits for an Ended notification before the next starts, so the Set it
            // receives belongs to the step just started; the sequence relies on every step sending
            // one Ended notification.
            service.LoadCasesAsync(false, false, string.Empty, new string[0], new string[0]);
            s_Ended.WaitOne();
            service.ValidateModelAsync(false, false, string.Empty);
            s_Ended.WaitOne();
            service.GenerateModelAsync(new string[0], 1);
            s_Ended.WaitOne();
            // Processes every case number GetBasicModelInfo returned, with generate and solve on
            // and validate-only and penalties off.
            service.ProcessCasesAsync(number, new string[0], 1, false, true, true, false);
            s_Ended.WaitOne();

            int[] caseNumbers;
            string[] caseNames, tableNames, columnNames, tableRefs;
            int[] elementCounts;
            service.GetModelCasesInfo(out caseNumbers, out caseNames);
            Console.WriteLine("Cases: {0}", string.Join(", ", caseNames));
            service.GetModelTablesInfo(out tableNames);
            Console.WriteLine("Tables: {0}", string.Join(", ", tableNames));
            Console.WriteLine("Tables with rows:");
            foreach (string table in tableNames)
            {
                string[][] cells;
                int nRow, nCol;
                // Case 0 is asked for; cells[1][0], the first cell of the second row, is used
                // below as a row name, so tables without data or with fewer than two rows are
                // skipped.
                service.GetTableData(table, 0, out cells, out nRow, out nCol);
                if (cells == null || nRow < 2)
                {
                    continue;
                }
                service.GetModelTableColumnsInfo(table, out columnNames, out elementCounts);
                Console.WriteLine("  {0}: {1} x {2}, columns {3}", table, nRow, nCol, string.Join(" ", columnNames));
                bool extendedTags;
                service.GetRowTableReferences(cells[1][0], out tableRefs, out extendedTags);
                Console.WriteLine("    row {0} is in {1}", cells[1][0], string.Join(" ", tableRefs));
            }

            string[] names;
            string[][] refs;
            // names and refs are reused for the five reference kinds; each call overwrites both.
            service.GetMaterialsTableReferences(out names, out refs);
            PrintReferences("Materials", names, refs);
            service.GetQualitiesTableReferences(out names, out refs);
            PrintReferences("Qualities", names, refs);
            service.GetSubModelsTableReferences(out names, out refs);
            PrintReferences("Submodels", names, refs);
            service.GetUtilitiesTableReferences(out names, out refs);
            PrintReferences("Utilities", names, refs);
            service.GetCapacitiesTableReferences(out names, out refs);
            PrintReferences("Capacities", names, refs);

            // DestroyXLPObject goes through the helper, which Disconnect drops, so it has to come
            // first.
            service.DestroyXLPObject();
            service.Disconnect(serverGuid);
            return 0;
        }

        /// <summary>
        /// refs[i] holds the table references of names[i]; refs must be at least as long as names.
        /// </summary>
        private static void PrintReferences(string what, string[] names, string[][] refs)
        {
            Console.WriteLine("{0}:", what);
            for (int i = 0; i < names.Length; i++)
            {
                Console.WriteLine("  {0}: {1}", names[i], string.Join(" ", refs[i]));
            }
        }

        /// <summary>
        /// Prints each notification; an Ended one also releases the main thread.
        /// </summary>
        private static void OnNotify(object sender, NotifyEventArgs e)
        {
            // Runs on whatever thread raises Notify, not necessarily Main's thread, so the only
            // state it shares with Main is s_Ended.
            switch (e.NotifyType)
            {
                // Messages, errors and new lines return without touching s_Ended, since Main waits
                // only for the end of a step.
                case NotifyType.NotifyMessage:
                    Console.WriteLine("[{0}] {1}", e.MessageArgs.Status, e.MessageArgs.Message);
                    return;
                case NotifyType.NotifyError:
                    Console.WriteLine("[error {0}] {1} (table {2}, row {3}, column {4})", e.ErrorArgs.ErrorCode, e.ErrorArgs.ErrorMessage,
                                      e.ErrorArgs.TableArray, e.ErrorArgs.ErrorRow, e.ErrorArgs.ErrorColumn);
                    return;
                case NotifyType.AddNewLine:
                    Console.WriteLine();
                    return;
                // Each Ended case passes its own error flag, cancel flag, message and result text
                // to Ended, which signals Main.
                case NotifyType.LoadDataEnded:
                    Ended(e.NotifyType, e.LoadDataArgs.LoadError, e.LoadDataArgs.Canceled, e.LoadDataArgs.ErrorMessage,
                          "cases " + string.Join(" ", e.LoadDataArgs.CasesToGenerate));
                    break;
                case NotifyType.LoadCasesEnded:
                    Ended(e.NotifyType, e.LoadCasesArgs.LoadError, e.LoadCasesArgs.Canceled, e.LoadCasesArgs.ErrorMessage,
                          "cases " + string.Join(" ", e.LoadCasesArgs.CasesToGenerate));
                    break;
                case NotifyType.ValidateModelEnded:
                    Ended(e.NotifyType, e.ValidateModelArgs.ValidateError, e.ValidateModelArgs.Canceled, e.ValidateModelArgs.ErrorMessage,
                          "new tables " + string.Join(" ", e.ValidateModelArgs.NewTables));
                    break;
                case NotifyType.GenerateModelEnded:
                    Ended(e.NotifyType, e.GenerateModelArgs.GenerateError, e.GenerateModelArgs.Canceled, e.GenerateModelArgs.ErrorMessage, string.Empty);
                    break;
                case NotifyType.ProcessCasesEnded:
                    Ended(e.NotifyType, e.ProcessCasesArgs.ProcessError, e.ProcessCasesArgs.Canceled, e.ProcessCasesArgs.ErrorMessage,
                          "new tables " + string.Join(" ", e.ProcessCasesArgs.NewTables) + ", cases " + string.Join(" ", e.ProcessCasesArgs.CasesToGenerate));
                    break;
            }
        }

        /// <summary>
        /// Prints the outcome and sets s_Ended whether the step failed, was canceled or succeeded,
        /// so Main goes on to the next call in every case.
        /// </summary>
        private static void Ended(NotifyType type, bool error, bool canceled, string message, string result)
        {
            Console.WriteLine("{0}: error={1} canceled={2} {3} {4}", type, error, canceled, message, result);
            s_Ended.Set();
        }
    }
}
