/*
 * Exposes a PIMS model to a client as background steps (load data, load cases, validate, generate,
 * process cases) and synchronous queries, all forwarded to one ModelDataHelper. Each async step
 * clears the shared bLoadError flag and subscribes to the helper's message events. It then
 * registers a fresh CancellationTokenSource as the single current task and runs the work with
 * Task.Run. The outcome reaches the client only through the ended delegate given to the
 * constructor, as error, cancelled and message arguments, and each step's finally block releases
 * the source and the subscriptions. Most queries catch every exception, trace it and return empty
 * or null defaults. Construction also runs a one-off XLP/BML check that throws if the XLPManager
 * cannot be created.
 */
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.Data;
using Belnelia.SupplyChain.PIMS.PimsModelData.Utility;
using BelneLia.Psc.PimsModelContainer;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer
{	
	public class AOModelAsyncHelper
	{
		//  Declarations.
		//  ==============================================
		private ModelDataHelper modelData;
		/// <summary>
		/// Source of the one step that CancelCurrentTask can reach. RegisterCurrentTask sets it,
		/// and UnregisterCurrentTask clears it only while it still holds the same instance.
		/// </summary>
		private CancellationTokenSource curCancelSource = null;
		private User userType;
		/// <summary>
		/// Error flag reported to the ended callbacks. Each async step clears it, NotifyMessage
		/// sets it on status 2 while the events are subscribed, and LoadData and LoadCases also
		/// write it through their out argument. It is one field shared by every step, so
		/// overlapping steps read and write the same value.
		/// </summary>
		private bool bLoadError;							 
		/// <summary>
		/// Option string passed to InitializeBML by the constructor's initialization check.
		/// </summary>
		private string cABMLoption = "<BML_OPTION_KEY>";

		 /// <summary>
		 /// Client callbacks supplied once at construction. The ended delegates are invoked on the
		 /// thread-pool thread that ran the step. OnNotifyMessage is reached through the
		 /// NotifyMessage wrapper, while OnAddNewLine and OnNotifyErrorAssistant are attached to
		 /// the helper's events directly during a step.
		 /// </summary>
		 private Delegates.ValidateModelCase OnValidateModelCase;
		 private Delegates.ValidateCaseModifications OnValidateCaseModifications;
		 private Delegates.GenerateModel OnGenerateModel;
		 private Delegates.NotifyMessageDelegate OnNotifyMessage;
		 private Delegates.NotifyErrorAssistantDelegate OnNotifyErrorAssistant;
		 private Delegates.AddNewLineDelegate OnAddNewLine;
		 private Delegates.LoadDataEndedDelegate OnLoadDataEnded;
		 private Delegates.LoadCasesEndedDelegate OnLoadCasesEnded;
		 private Delegates.ValidateModelEndedDelegate OnValidateModelEnded;
		 private Delegates.GenerateModelEndedDelegate OnGenerateModelEnded;
		 private Delegates.ProcessCasesEndedDelegate OnProcessCasesEnded;

		//  Constructors and destructors.
		//  ==============================================
		public AOModelAsyncHelper(Delegates.ValidateModelCase onValidateModelCase,
								  Delegates.ValidateCaseModifications onValidateCaseModifications,
								  Delegates.GenerateModel onGenerateModel,
								  Delegates.NotifyMessageDelegate onNotifyMessage,
								  Delegates.NotifyErrorAssistantDelegate onNotifyErrorAssistant,
								  Delegates.AddNewLineDelegate onAddNewLine,
								  Delegates.LoadDataEndedDelegate onLoadDataEnded,
								  Delegates.LoadCasesEndedDelegate onLoadCasesEnded,
								  Delegates.ValidateModelEndedDelegate onValidateModelEnded,
								  Delegates.GenerateModelEndedDelegate onGenerateModelEnded,
								  Delegates.ProcessCasesEndedDelegate onProcessCasesEnded, User userType)
		{
				// The helper exists from construction, so RegisterEventHandlers passes even before
				// any OpenModel call; OpenModel only has to recreate it after CloseModel.
				modelData = new ModelDataHelper(userType);
			this.userType = userType;

			this.OnValidateModelCase = onValidateModelCase;
			this.OnValidateCaseModifications = onValidateCaseModifications;
			this.OnGenerateModel = onGenerateModel;
			this.OnNotifyMessage = onNotifyMessage;
			this.OnNotifyErrorAssistant = onNotifyErrorAssistant;
			this.OnAddNewLine = onAddNewLine;
			this.OnLoadDataEnded = onLoadDataEnded;
			this.OnLoadCasesEnded = onLoadCasesEnded;
			this.OnValidateModelEnded = onValidateModelEnded;
			this.OnGenerateModelEnded = onGenerateModelEnded;
			this.OnProcessCasesEnded = onProcessCasesEnded;

			// Runs last, so a failed XLPManager creation throws out of the constructor and no
			// instance reaches the caller.
			InitializeXLP();
		}

		/// <summary>
		/// Probes the native XLP layer once: it creates a temporary manager, runs InitializeBML and
		/// destroys the manager again, keeping nothing in a field. Only a failed creation is fatal;
		/// a false result from InitializeBML is traced and construction continues.
		/// </summary>
		private void InitializeXLP()
		{
			var bmlFolder = string.Empty;
			{
				// bmlFolder receives the full path of PUBML.DLL in the executable's directory when
				// that file exists; otherwise it stays as initialized and InitializeBML gets that
				// value.
				var publicBaseMath = System.IO.Path.Combine(ServerHelper.GetExeDir(), "PUBML.DLL");
				if (System.IO.File.Exists(publicBaseMath))
				{
					bmlFolder = publicBaseMath;
				}
			}
			
			var xlp = new Belnelia.SupplyChain.PIMS.ManagedXLP.XLPManager("Dummy");
			// A zero native pointer means the manager was not created, which is the one case that
			// aborts construction.
			if (xlp == null || System.IntPtr.Zero == xlp.Ptr)
			{
				System.Diagnostics.Trace.WriteLine("AOModelDataServer.InitializeXLP: Failed to create XLPManager. InitializeXLP failed for AO model data server.");
				throw new System.ApplicationException("Failed to create XLPManager. InitializeXLP failed for AO model data server.");
			}
			if (!xlp.InitializeBML(cABMLoption, bmlFolder) )
			{
				System.Diagnostics.Trace.WriteLine("AOModelDataServer.InitializeXLP: InitializeBML returned false. InitializeXLP failed for AO model data server.");
			}

			// Destroyed after both InitializeBML outcomes, so the instance keeps no XLP manager of
			// its own.
			xlp.DestroyXLP ();
			xlp = null;

		}
		
		//  NotifyMessage generically functions for most client exception handling.
		//  The client subscribes to get a server NotifyMessage function that
		//  handles the specific client's user interface requirement.
		private void NotifyMessage(int status, string strMessage)
		{
			// Status 2 marks an error and sets bLoadError, which the validate, generate and
			// process-cases steps pass to their ended callback. For example, one status-2 message
			// during GenerateModelAsync turns an otherwise completed run into
			// OnGenerateModelEnded(true, false, null).
			if (2 == status)
			{
				bLoadError = true;
			}

			// The message is forwarded whatever its status, and dropped only when no client
			// callback was given.
			if ((this.OnNotifyMessage != null))
			{
				this.OnNotifyMessage(status, strMessage);
			}
		}

		//  Cancellation token creation/destruction/dispose.
		private void RegisterCurrentTask(System.Threading.CancellationTokenSource cts)
		{
			// A registration while a step is still running is only traced. The new source replaces
			// the old one, so CancelCurrentTask then reaches only the newer step.
			if (curCancelSource != null)
			{
				System.Diagnostics.Trace.WriteLine("AOModelDataServer.RegisterCurrentTask. ERROR: current cancellation source is not null.");
			}
			curCancelSource = cts;
		}
		private void UnregisterCurrentTask(System.Threading.CancellationTokenSource cts)
		{
			// Runs in each task's finally block; the field is cleared even if Dispose throws, so a
			// later RegisterCurrentTask starts from null. A step that the client started after this
			// one's ended callback has already replaced the source, and keeps it.
			if (curCancelSource == cts)
			{
				try
				{
					curCancelSource.Dispose();
				}
				catch (System.Exception Ex)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("AOModelDataServer.UnregisterCurrentTask: Exception ignored from curCancelSource.Dispose. {0}", Ex));
				}
				finally
				{
					this.curCancelSource = null;
				}
			}
		}
		/// <summary>
		/// Called at the start of every async step and paired with UnregisterEventHandlers in that
		/// step's finally block. NotifyMessage goes through the wrapper so status 2 can set
		/// bLoadError, and the other two client delegates are attached directly. The throw happens
		/// before any source is registered or task started, so after CloseModel an async call fails
		/// synchronously in the caller.
		/// </summary>
		private void RegisterEventHandlers()
		{
			if (modelData == null)
			{
				throw new System.ApplicationException("Please call OpenModel first.");
			}
			modelData.NotifyMessage += NotifyMessage;
			modelData.AddNewLine += OnAddNewLine;
			modelData.NotifyErrorAssistant += OnNotifyErrorAssistant;
		}
		private void UnregisterEventHandlers()
		{
			// Null after CloseModel, in which case the subscriptions stay on the dropped helper
			// and nothing is removed here.
			if (modelData != null)
			{
				modelData.NotifyMessage -= NotifyMessage;
				modelData.AddNewLine -= OnAddNewLine;
				modelData.NotifyErrorAssistant -= OnNotifyErrorAssistant;
			}
		}

		//  Cancels the currently running background task.
		public void CancelCurrentTask()
		{
			// Nothing to cancel when no step is registered or the last one has already
			// unregistered itself in its finally block.
			if (curCancelSource == null)
			{
				Trace.WriteLine("AOModelDataServer.CancelCurrentTask. current Cancel Source is null.");
				return;
			}
			// Only signals the token. The step stops when the helper or a client delegate observes
			// it and throws OperationCanceledException; the step then reports cancelled true with
			// the message "Task was cancelled.".
			curCancelSource.Cancel();
			Trace.WriteLine("AOModelDataServer.CancelCurrentTask set the cancellation token.");
		}
		
		public void OpenModel(string mdlName, string mdlFullPath)
		{
			// Recreated only when CloseModel dropped it; otherwise the existing helper opens the
			// new model.
			if (modelData == null)
			{
				modelData = new ModelDataHelper(userType);
			}
			modelData.OpenModel(mdlName, mdlFullPath);
		}

		public void CloseModel()
		{
			// Every later query then traces "Please call OpenModel first." and returns its empty
			// defaults, and a later async step throws from RegisterEventHandlers, until OpenModel
			// creates a new helper.
			modelData = null;
			System.GC.Collect();
		}

		public void LoadDataAsync(bool bReloadAll, bool bReport, bool bMatrixCompare)
		{
			// Cleared before the handlers are attached so the flag starts false for this run.
			bLoadError = false;
			RegisterEventHandlers();
			var cts = new CancellationTokenSource();
			var cancelToken = cts.Token;
			// Replaces any current source, so from here CancelCurrentTask targets this load.
			RegisterCurrentTask(cts);
			// The token is not passed to Task.Run, so the body runs even if cancellation lands
			// before the task starts, and the ended callback and finally block still run.
			Task t = Task.Run(() =>
			{

				// Value passed to the ended callback on the failure paths. LoadData may already
				// have assigned it through the out argument before throwing, and then the callback
				// receives that array instead.
				int[] number = new int[0];
				try
				{
					// bLoadError is passed as the out argument, so LoadData writes the shared
					// field itself and the value it leaves is what the success callback reports.
					modelData.LoadData(bReloadAll, bReport, bMatrixCompare, cancelToken, out number, out bLoadError);
					// The callback arguments are the number array, the error flag, the cancelled
					// flag and a message; success reports cancelled false and a null message.
					this.OnLoadDataEnded(number, bLoadError, false, null);
				}
				catch (OperationCanceledException)
				{
					System.Diagnostics.Trace.WriteLine("Cancelation detected for AOModelDataServer.LoadDataAsync background task.");
					// The helper is told of the cancellation before the ended callback runs, so
					// the client is notified last.
					modelData.OnLoadDataCancelled();
					this.OnLoadDataEnded(number, true, true, "Task was cancelled.");
				}
				catch (System.Exception Ex)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.LoadDataAsync background task.\n{0}", Ex));
					// Any other failure reports error true, cancelled false and the exception
					// message; the full exception goes only to the trace.
					this.OnLoadDataEnded(number, true, false, Ex.Message);
				}
				finally
				{
					// The source is released before the subscriptions are removed, and both run
					// whether the step succeeded, was cancelled or failed.
					UnregisterCurrentTask(cts);
					UnregisterEventHandlers();
				}
			});

		}

		public void GetBasicModelInfo(out string modelName, out string[] title, out int[] number, 
									  out int[] loadSol, out int[] loadXlp, out int[] saveSol, out int[] saveXlp, 
									  out int[] modifies, out string[] period, out int[] generate, 
									  out int[] generateKeyword, out int[] fbrKeyword, out int[] expertKeyword, 
									  out int[] settingOffset, out string[] settingName, out string[] settingText, 
									  out double[] settingValue, out string[] tableXML)

		{
			// Every out value gets an empty default first, so a missing helper or a failure yields
			// empty arrays, not nulls. The helper may still have assigned some outputs before
			// throwing, and those keep its values.
			modelName = string.Empty;
			title = new string[0];
			number = new int[0];
			loadSol = new int[0];
			loadXlp = new int[0];
			saveSol = new int[0];
			saveXlp = new int[0];
			modifies = new int[0];
			period = new string[0];
			generate = new int[0];
			generateKeyword = new int[0];
			fbrKeyword = new int[0];
			expertKeyword = new int[0];
			settingOffset = new int[0];
			settingName = new string[0];
			settingText = new string[0];
			settingValue = new double[0];
			tableXML = new string[0];
			try
			{
				if (modelData == null)
				{
					// Thrown only to reach the shared catch, which traces it; the caller sees just
					// the empty defaults. The query methods below follow the same pattern.
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetBasicModelInfo(out modelName, 
											out title, out number, out loadSol, out loadXlp, 
											out saveSol, out saveXlp, out modifies, out period, 
											out generate, out generateKeyword, out fbrKeyword, 
											out expertKeyword, out settingOffset, out settingName, 
											out settingText, out settingValue, out tableXML);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetBasicModelInfo.\n{0}", Ex));
			}
		}

		public void LoadCasesAsync(bool bReloadAll, bool settingMarkDuplicateRowsColsAsErrors, string strSetFile, string[] strCaseFiles, string[] strCaseSheets)
		{
			// clear the bLoadError variable, this must be done before registering events
			bLoadError = false;

			// must be done to put the "Error Assistant" button back on pricesetter
			RegisterEventHandlers();
			var cts = new CancellationTokenSource();
			var cancelToken = cts.Token;
			RegisterCurrentTask(cts);

			var dummy = Task.Run(() =>
			{
				int[] errors = new int[0];
				try
				{
					// data helper function that does the actual load.
					modelData.LoadCases(bReloadAll, settingMarkDuplicateRowsColsAsErrors,
										strSetFile, strCaseFiles, strCaseSheets, cancelToken,
										out errors, out bLoadError);

					this.OnLoadCasesEnded(errors, bLoadError, false, null);
				}
				catch (OperationCanceledException)
				{
					Trace.WriteLine("Cancelation detected for AOModelDataServer.LoadCasesAsync background task.");
					modelData.OnLoadCasesCancelled();
					this.OnLoadCasesEnded(errors, true, true, "Task was cancelled.");
				}
				catch (System.Exception Ex)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.LoadCasesAsync background task.\n{0}", Ex));
					this.OnLoadCasesEnded(errors, true, false, Ex.Message);
				}
				finally
				{
					UnregisterCurrentTask(cts);
					UnregisterEventHandlers();
				}
			});
		}

		public void ValidateModelAsync(bool bCreateLog, bool bShowLog, string strLogName)
		{
			// clear the bLoadError variable, this must be done before registering events
			bLoadError = false;
			// must be done to put the "Error Assistant" button back on pricesetter
			RegisterEventHandlers();
			var cts = new CancellationTokenSource();
			var cancelToken = cts.Token;
			RegisterCurrentTask(cts);

			var dummy = Task.Run(() =>
			{
				// Stays empty on cancellation or failure unless GetNewTablesFromValidateModel has
				// already run.
				string[] errors = new string[0];
				try
				{
					// make sure the model is specified and loaded
					if (modelData.Model == null)
					{
						// Loads the model first when none is in memory, with the same token, so a
						// cancel during the load also ends this step as cancelled.
						modelData.ModelLoadSequence(false, false, cancelToken);
					}
					// if the model has been validated before we must clear it before doing it again
					if (modelData.BeenValidated)
					{
						// ClearValidatedModel runs whenever BeenValidated is set, so each run
						// validates from the cleared state.
						modelData.ClearValidatedModel();
					}

					// set all the model settings
					PimsModel lModel = modelData.Model;
					// The report options are written onto the model that the client's validation
					// delegate receives next.
					lModel.ShowValidationReport = (bShowLog);
					lModel.DoValidationReport = (bCreateLog);
					lModel.ValidationReportName = strLogName;
					lModel.m_CurrentCase = 0;

					// The client delegate does the validation itself, and it must observe
					// cancelToken for CancelCurrentTask to stop it.
					OnValidateModelCase.Invoke(lModel,  cancelToken);

					// The errors reported to the client are the string array returned by
					// GetNewTablesFromValidateModel after the delegate returns.
					errors = modelData.GetNewTablesFromValidateModel();
					// bLoadError here comes only from status-2 messages raised during this run,
					// since the flag was cleared at the start.
					OnValidateModelEnded.Invoke(errors, bLoadError, false, null);
				}
                catch (OperationCanceledException)
                {
					Trace.WriteLine("Cancelation detected for AOModelDataServer.ValidateModelAsync background task.");
					modelData.OnValidateModelCancelled();
					OnValidateModelEnded.Invoke(errors, true, true, "Task was cancelled.");
				}
				catch (System.Exception Ex)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.ValidateModelAsync background task.\n{0}", Ex));
					OnValidateModelEnded.Invoke(errors, true, false, Ex.Message);
				}
				finally
				{
					UnregisterCurrentTask(cts);
					UnregisterEventHandlers();
				}
			});
		}

		public void GenerateModelAsync(string[] strModelGen, int nSolution)
		{
			// clear the bLoadError variable, this must be done before registering events
			bLoadError = false;
			// must be done to put the "Error Assistant" button back on pricesetter
			RegisterEventHandlers();
			var cts = new CancellationTokenSource();
			var cancelToken = cts.Token;
			RegisterCurrentTask(cts);

			Task myTask = Task.Run(() =>
			{
				try
				{
					// Checked before any work, so a cancel issued before the task starts ends the
					// step as cancelled without loading or validating.
					cancelToken.ThrowIfCancellationRequested();
					// make sure the model is specified and loaded
					if (modelData.Model == null)
					{
						modelData.ModelLoadSequence(false, false, cancelToken);
					}
					// make sure the model has been validated
					PimsModel lModel = modelData.Model;
					// Validation runs only when the helper reports no validated state.
					// BeenValidated is set only after the delegate returns normally, so a
					// cancelled or failed validation leaves it false for the next call.
					if (!modelData.BeenValidated)
					{
						OnValidateModelCase(lModel, cancelToken);
						modelData.BeenValidated = true;
					}

					// now generate the model
					OnGenerateModel(lModel, strModelGen, nSolution, cancelToken);
					modelData.BeenGenerated = true;
					// No result data is returned; the client gets the error flag, cancelled false
					// and a null message.
					OnGenerateModelEnded(bLoadError, false, null);
				}
				catch (OperationCanceledException)
				{
					Trace.WriteLine("Cancelation detected for AOModelDataServer.GenerateModelAsync background task.");
					modelData.OnGenerateModelCancelled();
					OnGenerateModelEnded(true, true, "Task was cancelled.");
				}
				catch (Exception Ex)
				{
					Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GenerateModelAsync background task.\n{0}", Ex));
					OnGenerateModelEnded(true, false, Ex.Message);
				}
				finally
				{
					UnregisterCurrentTask(cts);
					UnregisterEventHandlers();
				}
			});
		}

		public void ProcessCasesAsync(int[] nCases, string[] strModelGen, int nSolution, bool bValidateOnly, bool bGenerate, bool bSolve, bool bApplyPenalties)
		{
			// clear the bLoadError variable, this must be done before registering events
			bLoadError = false;
			// must be done to put the "Error Assistant" button back on pricesetter
			RegisterEventHandlers();
			var cts = new CancellationTokenSource();
			var cancelToken = cts.Token;
			RegisterCurrentTask(cts);

			Task processCasesTask = Task.Run(() =>
			{
				string[] strResults = new string[0];
				int[] nErrors = new int[0];
				try
				{
					// The helper receives the three client model delegates and the token and does
					// the per-case work itself; this method only reports the two arrays it
					// produces.
					modelData.ProcessCases (nCases, strModelGen, nSolution, bValidateOnly, bGenerate, bSolve,
											this.OnValidateModelCase, this.OnValidateCaseModifications, this.OnGenerateModel,
											cancelToken, out strResults, out nErrors, bApplyPenalties);

					OnProcessCasesEnded(strResults, nErrors, bLoadError, false, null);
				}
				catch (OperationCanceledException)
				{
					// strResults and nErrors hold whatever ProcessCases assigned through its out
					// arguments before the cancellation, or the empty arrays.
					modelData.OnProcessCasesCancelled();
					OnProcessCasesEnded(strResults, nErrors, true, true, "Task was cancelled.");
				}
				catch (System.Exception Ex)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.ProcessCasesAsync background task.\n{0}", Ex));
					// Only this step also hands the exception to the helper's WriteExceptionLog
					// before reporting it.
					modelData.WriteExceptionLog(2, Ex);
					this.OnProcessCasesEnded(strResults, nErrors, true, false, Ex.Message);
				}
				finally
				{
					UnregisterCurrentTask(cts);
					UnregisterEventHandlers();
				}
			});
		}

		public void GetTableData(string strTableName, int nCase, out string[][] strArray, out int nRow, out int nCol)
		{
			// Defaults here are null and zero, not empty arrays, so callers must check strArray
			// for null when no model is open or the read fails.
			strArray = null;
			nRow = 0;
			nCol = 0;
			try
			{
				if (modelData == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}

				modelData.GetTableData(strTableName, nCase, out strArray, out nRow, out nCol);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetTableData.\n{0}", Ex));
			}
		}

		public void GetModelListData(string strData, out string[] strList, out int nData)
		{
			// strList is null, not empty, on the same failure cases.
			strList = null;
			nData = 0;
			try
			{
				if (modelData == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}

				modelData.GetModelListData(strData, out strList, out nData);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetModelListData.\n{0}", Ex));
			}
		}
		
		public void DestroyXLPObject()
		{
			try
			{
				if (modelData == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				// Forwards to the helper only; the manager created in InitializeXLP was already
				// destroyed during construction.
				modelData.DestroyXLPObject();
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.DestroyXLPObject.\n{0}", Ex));
			}
		}

		/// <summary>
		/// Selection setters swallow failures like the queries. A missing helper leaves the
		/// selection unchanged and only writes a trace line.
		/// </summary>
		public void SetSelectedModel(string modelName)
		{
			try
			{
				if (modelData == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.SetSelectedModel(modelName);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.SetSelectedModel.\n{0}", Ex));
			}
		}

		public void SetSelectedCase(int caseNumber)
		{
			try
			{
				if (modelData == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.SetSelectedCase(caseNumber);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.SetSelectedCase.\n{0}", Ex));
			}
		}

		public void GetRowTableReferences(string rowName, 
			                              out string[] tableReferences,
			                              out bool extendedTags)
		{
			tableReferences = new string[0];
			extendedTags = false;
			try
			{
				if (modelData == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetRowTableReferences(rowName, out tableReferences, out extendedTags);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetRowTableReferences.\n{0}", Ex));
			}
		}

		public void GetModelCasesInfo(out int[] caseNumbers, out string[] caseNames)
		{
			caseNumbers = new int[0];
			caseNames = new string[0];
			try
			{
				// When the helper exists but has no Model or no Cases, the same "Please call
				// OpenModel first." message is traced and both arrays stay empty.
				if (modelData == null || modelData.Model == null || modelData.Model.Cases == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetModelCasesInfo(out caseNumbers, out caseNames);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetModelCasesInfo.\n{0}", Ex));
			}		
		}

		public void GetModelTablesInfo(out string[] tableNames)
		{
			tableNames = new string[0];
			try
			{
				// The table queries share this guard, which also requires the model's Tables
				// collection.
				if (modelData == null || modelData.Model == null || modelData.Model.Tables == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetModelTablesInfo(out tableNames);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetModelTablesInfo.\n{0}", Ex));
			}
		}

		public void GetModelTableColumnsInfo(string tableName, out string[] columnNames, out int[] columnElementCounts)
		{
			columnNames = new string[0];
			columnElementCounts = new int[0];
			try
			{
				if (modelData == null || modelData.Model == null || modelData.Model.Tables == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetModelTableColumnsInfo(tableName, out columnNames, out columnElementCounts);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetModelTableColumnsInfo.\n{0}", Ex));
			}
		}

		public void GetModelTableData(string tableName, out System.Data.DataTable dataTable)
		{
			// dataTable stays null on any failure, so callers must check it.
			dataTable = null;
			try
			{
				if (modelData == null || modelData.Model == null || modelData.Model.Tables == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetModelTableData(tableName, out dataTable);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetModelTableColumnsInfo.\n{0}", Ex));
			}
		}

		
		public void GetMaterialsTableReferences(out string[] materialNames,
												out string[][] matlTableRefs)
		{
			materialNames = new string[0];
			// The outer array is empty, so a failure yields zero names and zero reference rows
			// rather than null. The other reference queries below use the same defaults.
			matlTableRefs = new string[0][];

			try
			{
				if (modelData == null || modelData.Model == null || modelData.Model.Tables == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetMaterialsTableReferences(out materialNames, out matlTableRefs);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetMaterialsTableReferences.\n{0}", Ex));
			}
		}

		public void GetQualitiesTableReferences(out string[] qualityNames,
												out string[][] qualTableRefs)
		{
			qualityNames = new string[0];
			qualTableRefs = new string[0][];
			try
			{
				if (modelData == null || modelData.Model == null || modelData.Model.Tables == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetQualitiesTableReferences(out qualityNames, out qualTableRefs);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetQualitiesTableReferences.\n{0}", Ex));
			}
		}

		public void GetSubModelsTableReferences(out string[] subModelNames,
												out string[][] submdlTableRefs)
		{
			subModelNames = new string[0];
			submdlTableRefs = new string[0][];
			try
			{
				if (modelData == null || modelData.Model == null || modelData.Model.Tables == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetSubModelsTableReferences(out subModelNames, out submdlTableRefs);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetSubModelsTableReferences.\n{0}", Ex));
			}
		}

		public void GetUtilitiesTableReferences(out string[] utilityNames,
												out string[][] utilTableRefs)
		{
			utilityNames = new string[0];
			utilTableRefs = new string[0][];
			try
			{
				if (modelData == null || modelData.Model == null || modelData.Model.Tables == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetUtilitiesTableReferences(out utilityNames, out utilTableRefs);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetUtilitiesTableReferences.\n{0}", Ex));
			}
		}

		public void GetCapacitiesTableReferences(out string[] capacityNames,
												 out string[][] capacityTableRefs)
		{
			capacityNames = new string[0];
			capacityTableRefs = new string[0][];
			try
			{
				if (modelData == null || modelData.Model == null || modelData.Model.Tables == null)
				{
					throw new System.ApplicationException("Please call OpenModel first.");
				}
				modelData.GetCapacitiesTableReferences(out capacityNames, out capacityTableRefs);
			}
			catch (System.Exception Ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception caught in AOModelDataServer.GetCapacitiesTableReferences.\n{0}", Ex));
			}
		}
		
		//  Gets the PimsModel object from the model data helper.
		public PimsModel GetPimsModelObject()
		{
			// Returns null without tracing when the helper is gone or holds no model. Unlike the
			// queries, an exception from the helper call is not caught here.
			if ((modelData != null) && (modelData.Model != null))
			{
				return modelData.GetPimsModelObject();
			}
			return null;
		}
		
		//  Sets the PimsModel object in the model data helper.
		public void SetPimsModelObject(PimsModel model)
		{
			// Ignored without any trace after CloseModel, so OpenModel must run first for the
			// model to be stored.
			if (modelData != null)
			{
				modelData.SetPimsModelObject(model);
			}
		}


	}
}
