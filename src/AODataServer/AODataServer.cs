/*
 * Connects a client to a duplex WCF service over a named pipe and turns the service's callbacks
 * into .NET events. AOModelDataProxy.Create builds a named-pipe channel factory with raised size
 * quotas and timeouts derived from one argument. The proxy constructor then opens a channel whose
 * callback context is an AOModelDataCallback and calls Connect on the server with the host guid;
 * any failure aborts the channel, and Create returns null. Once connected, each IAOModelData
 * member forwards straight to the channel, while server calls on the callback are wrapped in a
 * NotifyEventArgs tagged by NotifyType and raised through Notify. Dispose disconnects, closes or
 * aborts the channel, then closes the factory that Create handed over. Defining TRACE here
 * compiles every Trace.WriteLine call in this file, whatever the project settings are.
 */
#define TRACE

namespace Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer {
    using System;
    using System.Data;                 // DataTable
    using System.Diagnostics;
    using System.ServiceModel;                         // CallbackBehaviorAttribute, ConcurrencyMode, InstanceContext
    using System.ServiceModel.Channels;                // NamedPipeTransportBindingElement
    using System.ServiceModel.Description;             // OperationDescription, DataContractSerializerOperationBehavior

    using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer.Callback;   // NotifyEventArgs

    /// <summary>
    /// ConcurrencyMode.Single makes WCF hand this instance one callback at a time, so Notify
    /// handlers for it never overlap. Each method copies the event to a local before the null
    /// check, so a handler that unsubscribes in between cannot cause a null invocation. Each method
    /// fills only the args property that matches its NotifyType; the other properties keep their
    /// defaults.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Single)]
    public class AOModelDataCallback : IAOModelDataCallback {
        /// <summary>
        /// One event carries every kind of notification, and subscribers switch on NotifyType. It
        /// is raised synchronously with this instance as sender, so under Single concurrency a slow
        /// handler delays later callbacks. Callbacks that arrive while nobody is subscribed are
        /// dropped by the null check.
        /// </summary>
        public event EventHandler<NotifyEventArgs> Notify;

        /// <summary>
        /// Carries no data: subscribers get an empty KeepAliveEventArgs, which only shows that the
        /// server is still calling back.
        /// </summary>
        public void KeepAlive() {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.KeepAlive,
                    KeepAliveArgs = new KeepAliveEventArgs()
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }

        /// <summary>
        /// The arrays and strings pass through exactly as received, so a null nCases or
        /// errorMessage reaches the handler as null.
        /// </summary>
        public void LoadDataEnded(int[] nCases, bool bLoadError, bool bCanceled, string errorMessage) {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.LoadDataEnded,
                    LoadDataArgs = new LoadDataEndedEventArgs() {
                        CasesToGenerate = nCases,
                        LoadError       = bLoadError,
                        Canceled        = bCanceled,
                        ErrorMessage    = errorMessage
                    }
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }

        /// <summary>
        /// Same shape as LoadDataEnded, but it fills LoadCasesArgs, so handlers must read the
        /// property that matches NotifyType.LoadCasesEnded.
        /// </summary>
        public void LoadCasesEnded(int[] nCases, bool bLoadError, bool bCanceled, string errorMessage) {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.LoadCasesEnded,
                    LoadCasesArgs = new LoadCasesEndedEventArgs() {
                        CasesToGenerate = nCases,
                        LoadError = bLoadError,
                        Canceled = bCanceled,
                        ErrorMessage = errorMessage
                    }
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }

        /// <summary>
        /// newTables is handed over unchanged; ValidateError and Canceled are separate flags, so a
        /// handler can see either one, both or neither.
        /// </summary>
        public void ValidateModelEnded(string[] newTables, bool bValidateError, bool bCanceled, string errorMessage) {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.ValidateModelEnded,
                    ValidateModelArgs = new ValidateModelEndedEventArgs() {
                        NewTables       = newTables,
                        ValidateError   = bValidateError,
                        Canceled        = bCanceled,
                        ErrorMessage    = errorMessage
                    }
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }

        /// <summary>
        /// Carries only flags and a message, with no case or table data.
        /// </summary>
        public void GenerateModelEnded(bool bGenerateError, bool bCanceled, string errorMessage) {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.GenerateModelEnded,
                    GenerateModelArgs = new GenerateModelEndedEventArgs() {
                        GenerateError = bGenerateError,
                        Canceled = bCanceled,
                        ErrorMessage = errorMessage
                    }
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }

        /// <summary>
        /// nGeneratedCases is stored under CasesToGenerate, the same property name the load events
        /// use.
        /// </summary>
        public void ProcessCasesEnded(string[] newTables, int[] nGeneratedCases, bool bProcessError, bool bCanceled, string errorMessage) {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.ProcessCasesEnded,
                    ProcessCasesArgs = new ProcessCasesEndedEventArgs() {
                        NewTables           = newTables,
                        CasesToGenerate     = nGeneratedCases,
                        ProcessError        = bProcessError,
                        Canceled            = bCanceled,
                        ErrorMessage        = errorMessage
                    }
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }

        /// <summary>
        /// The status integer is passed through without interpretation.
        /// </summary>
        public void NotifyMessage(int status, string strMessage) {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.NotifyMessage,
                    MessageArgs = new NotifyMessageEventArgs() {
                        Status = status,
                        Message = strMessage
                    }
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }

        /// <summary>
        /// Raises NotifyType.NotifyError rather than a type named after this method. TableArray is
        /// a single string, passed as is, next to the numeric nTableCount.
        /// </summary>
        public void NotifyErrorAssistant(string strErrorCode, string strErrorMsg, int nTableCount, 
                                         string strTableArray, string strErrorRow, string strErrorCol,
                                         string strCurModel, int nCurModelType) {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.NotifyError,
                    ErrorArgs = new NotifyErrorEventArgs() {
                        ErrorCode        = strErrorCode,
                        ErrorMessage     = strErrorMsg,
                        TableCount       = nTableCount,
                        TableArray       = strTableArray,
                        ErrorRow         = strErrorRow,
                        ErrorColumn      = strErrorCol,
                        CurrentModel     = strCurModel,
                        CurrentModelType = nCurModelType
                    }
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }

        /// <summary>
        /// Like KeepAlive, this sends an empty args object, and subscribers react to the type
        /// alone.
        /// </summary>
        public void AddNewLine() {
            EventHandler<NotifyEventArgs> lclNotify = Notify;

            if (lclNotify != null) {
                NotifyEventArgs lclNotifyEventArgs = new NotifyEventArgs() {
                    NotifyType = NotifyType.AddNewLine,
                    NewLineArgs = new AddNewLineEventArgs()
                };

                lclNotify(this, lclNotifyEventArgs);
            }
        }
    }


    /// <summary>
    /// Wraps one duplex channel for the lifetime of the object. It owns and closes the factory only
    /// when it was built through Create. A constructed instance has always finished opening and
    /// connecting, because the constructor throws otherwise.
    /// </summary>
    public class AOModelDataProxy : IAOModelData, IDisposable {
        /// <summary>
        /// Stays null until Create assigns it after construction; Dispose closes the factory only
        /// when this is set.
        /// </summary>
        private DuplexChannelFactory<IAOModelData> ownedFactory;
        /// <summary>
        /// Set to null when opening or connecting fails, just before the constructor throws. After
        /// Dispose it still points at the closed or aborted channel, so later calls fail inside
        /// WCF.
        /// </summary>
        private IAOModelData                       clientChannel;
        private Boolean                            disposed;
        /// <summary>
        /// Becomes true only as the last step of a successful constructor, and Dispose sends
        /// Disconnect only when it is set.
        /// </summary>
        private Boolean                            successfullyConnected;
        /// <summary>
        /// The string form of the host guid. The same value goes to Connect and Disconnect so that
        /// both calls name this client alike.
        /// </summary>
        private String                             myGuid;
        private AOModelDataCallback                callback;

        /// <summary>
        /// Open and close are fixed at 5 seconds, send uses timeoutInSeconds, and receive is 2.5
        /// times that; for 20 this gives 20 s and 50 s. If the constructor throws, the factory is
        /// closed and null is returned. Exceptions from CreateFactory itself are not caught here.
        /// </summary>
        public static AOModelDataProxy Create(int pimswinPID, Guid hostGuid, int timeoutInSeconds) {
            TimeSpan openTimeout  = TimeSpan.FromSeconds(5);
            TimeSpan closeTimeout = TimeSpan.FromSeconds(5);
            TimeSpan sendTimeout = TimeSpan.FromSeconds(timeoutInSeconds);
            // The multiplication is done in double, so odd inputs keep their fraction: 3 seconds
            // gives a 7.5-second receive timeout.
            TimeSpan receiveTimeout = TimeSpan.FromSeconds(timeoutInSeconds * 2.5);

            DuplexChannelFactory<IAOModelData> factory = CreateFactory(pimswinPID, hostGuid, openTimeout, closeTimeout, sendTimeout, receiveTimeout);

            // There is one callback per proxy. Callers reach it through the Callback property to
            // subscribe to Notify, which can only happen after construction, so callbacks sent
            // during Connect find no subscriber.
            AOModelDataCallback callback = new AOModelDataCallback();

            AOModelDataProxy retVal = null;

            try {
                retVal = new AOModelDataProxy(hostGuid, callback, factory);
            }
            catch (System.Exception ex) {
                Trace.WriteLine(String.Format("AOModelDataProxy.Create caught exception creating proxy object. {0}", ex));

                // The proxy was never created, so nothing else would close this factory.
                factory.Close();
                return null;
            }

            // Ownership passes only here, after construction succeeds, because the constructor
            // itself leaves ownedFactory null.
            retVal.ownedFactory = factory;

            return retVal;
        }

        /// <summary>
        /// Builds a duplex factory for the address made from the process id and host guid, with the
        /// given timeouts on both the base and the wrapping binding. Message size, string, array
        /// and object-graph limits are raised to Int32.MaxValue.
        /// </summary>
        private static DuplexChannelFactory<IAOModelData> CreateFactory(int pimswinPID, Guid hostGuid, TimeSpan openTimeout, TimeSpan closeTimeout, TimeSpan sendTimeout, TimeSpan receiveTimeout) {
            string baseAddress = ServerHelper.BaseAddressURL(pimswinPID, hostGuid);

            NetNamedPipeBinding binding = new NetNamedPipeBinding();

            binding.CloseTimeout   = closeTimeout;
            binding.OpenTimeout    = openTimeout;
            binding.SendTimeout    = sendTimeout;
            binding.ReceiveTimeout = receiveTimeout;

            // Find returns null when the collection has no element of that type, hence the check.
            NamedPipeTransportBindingElement conn = binding.CreateBindingElements().Find<NamedPipeTransportBindingElement>();

            if (conn != null) {
                conn.ConnectionPoolSettings.IdleTimeout = TimeSpan.FromMinutes(30);
            }

            // MaxBufferPoolSize and MaxReceivedMessageSize are long, while the other quotas are
            // int. Both take Int32.MaxValue, so the sizes stay consistent.
            // code below is (more or less) copied from settings in WCF Type Converter TestHost
            binding.ReaderQuotas.MaxArrayLength        = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead       = Int32.MaxValue;
            // Depth is the one reader quota kept below Int32.MaxValue; it limits how deeply nested
            // an incoming XML message may be.
            binding.ReaderQuotas.MaxDepth              = 32768;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.MaxReceivedMessageSize = Int32.MaxValue;

            // The named-pipe binding is wrapped in a CustomBinding, and the four timeouts are set
            // again on the wrapper so the endpoint uses the values passed in.
            CustomBinding customBinding = new CustomBinding(binding);

            customBinding.CloseTimeout   = closeTimeout;
            customBinding.OpenTimeout    = openTimeout;
            customBinding.SendTimeout    = sendTimeout;
            customBinding.ReceiveTimeout = receiveTimeout;

            // new Uri throws UriFormatException if the built address is not an absolute URI, and
            // the factory is then never created.
            Uri           baseAddressUri = new Uri(baseAddress);
            EndpointAddress endpointAddress = new EndpointAddress(baseAddressUri);

            // Only the callback type is given here; the callback instance itself is supplied per
            // channel through an InstanceContext in the constructor.
            DuplexChannelFactory<IAOModelData> factory = new DuplexChannelFactory<IAOModelData>(typeof(AOModelDataCallback), customBinding, endpointAddress);

            // Raises the serializer's object count limit on every operation that carries a
            // DataContractSerializerOperationBehavior, so replies with large arrays or a DataTable
            // are not refused for size. Operations without that behavior are left unchanged.
            foreach (OperationDescription op in factory.Endpoint.Contract.Operations) {
                DataContractSerializerOperationBehavior dataContractBehavior = op.Behaviors[typeof(DataContractSerializerOperationBehavior)] as DataContractSerializerOperationBehavior;

                if (dataContractBehavior != null) {
                    dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                }
            }

            return factory;
        }

        /// <summary>
        /// Runs in this order: create the channel, hook the events, open, Connect, then set the
        /// connected flag. On any failure the channel is aborted and the exception rethrown. Called
        /// directly rather than through Create, the proxy does not own the factory and Dispose
        /// leaves it open.
        /// </summary>
        public AOModelDataProxy(Guid hostGuid, AOModelDataCallback callbackInstance, DuplexChannelFactory<IAOModelData> factory) {
            this.myGuid           = hostGuid.ToString();
            this.disposed         = false;
            this.successfullyConnected = false;
            this.ownedFactory     = null;
            this.callback         = callbackInstance;

            // The InstanceContext binds this particular callback object, so server-side callback
            // calls on this channel land on it.
            this.clientChannel = factory.CreateChannel(new InstanceContext(callbackInstance));

            IClientChannel myChannel = this.clientChannel as IClientChannel;

            // description of CommunictionState.Closing isn't clear.  Closing event isn't reliable.

            myChannel.Closing += this.OnChannelClosing;
            // Both handlers are attached before Open, so a fault while opening is traced as well.
            myChannel.Faulted += this.OnChannelFaulted;

            Trace.WriteLine(String.Format("AOModelDataProxy.Constructor() opening channel (timeout: {0} seconds) ...", myChannel.OperationTimeout.TotalSeconds));

            // the try..catch is so we can call this.clientChannel.Abort() if it was opened

            Exception myException = null;

            try {
                // Bounded by the binding's 5-second OpenTimeout.
                myChannel.Open();
            }
            catch (System.TimeoutException tex) {
                myException = tex;
                Trace.WriteLine(String.Format("AOModelDataProxy.Constructor() caught TimeoutException while opening channel (timeout: {0} seconds) ...\n{1}",
                                              myChannel.OperationTimeout.TotalSeconds,
                                              tex));
            }
            catch (System.ServiceModel.CommunicationException cex) {
                myException = cex;
                Trace.WriteLine(String.Format("AOModelDataProxy.Constructor() caught CommunicationException while opening channel (timeout: {0} seconds) ...\n{1}",
                                              myChannel.OperationTimeout.TotalSeconds,
                                              cex));
            }
            catch (System.Exception ex) {
                myException = ex;
                Trace.WriteLine(String.Format("AOModelDataProxy.Constructor() caught Exception while opening channel (timeout: {0} seconds) ...\n{1}",
                                              myChannel.OperationTimeout.TotalSeconds,
                                              ex));
            }

            // Abort is used rather than Close because a channel that failed to open may be
            // faulted, and Close on a faulted channel throws. The rethrow reaches Create, which
            // closes the factory and returns null.
            if (myException != null) {
                myChannel.Abort();
                this.clientChannel = null;
                throw myException;
            }
            else {
                myException = null;
            }

            // have permanent connection to server's AO

            try {
                string serverGuid;
                Trace.WriteLine(String.Format("AOModelDataProxy.Constructor() calling server Connect (hostGuid: {0}) ...",
                                              myGuid));
                // A false result is turned into an exception so that it takes the same
                // abort-and-rethrow path as a transport failure. The returned serverGuid is not
                // kept.
                if (!Connect(myGuid, out serverGuid)) {
                    throw new System.ApplicationException("Connect method returned false.");
                }
            }
            catch (System.Exception ex) {
                myException = ex;
                Trace.WriteLine(String.Format("AOModelDataProxy.Constructor() caught Exception while opening channel (timeout: {0} seconds) ...\n{1}",
                                              myChannel.OperationTimeout.TotalSeconds,
                                              ex));
            }

            // Same cleanup as for a failed open: the channel is already open here, so it must be
            // aborted before the exception leaves.
            if (myException != null) {
                myChannel.Abort();
                this.clientChannel = null;
                throw myException;
            }

            // Reached only after both Open and Connect have succeeded.
            this.successfullyConnected = true;

            Trace.WriteLine("AOModelDataProxy.Constructor() channel opened successfully.");
        }

        /// <summary>
        /// Cleans up in three steps, each guarded separately so a timeout or communication failure
        /// in one does not stop the next: Disconnect on the server, close or abort the channel,
        /// then close the owned factory. Other exception types escape and skip the steps that
        /// remain.
        /// </summary>
        private void Dispose(bool disposing) {
            Trace.WriteLine("AOModelDataProxy.Dispose called.");

            // The unlocked check gives a fast exit. The check inside the lock makes sure that when
            // two threads race here, only one sets disposed and goes on with cleanup.
            if (this.disposed) return;

            lock (this) {

                if (this.disposed) return;

                this.disposed = true;
            }
            // With disposing false nothing is released; the public Dispose always passes true.
            if (disposing) {
                if (this.clientChannel != null) {
                    // need to identify this AOModelData instance before closing the pipe
                    try {
                        Trace.WriteLine(String.Format("AOModelDataProxy.Dispose() before clientChannel.Disconnect() ..."));

                        // The server is told to drop this host guid only if Connect succeeded
                        // earlier.
                        if (this.successfullyConnected) {
                            Disconnect(this.myGuid);
                        }

                        Trace.WriteLine("AOModelDataProxy.Dispose() ... after clientChannel.Disconnect().");
                    }
                    catch (System.TimeoutException) {
                        Trace.WriteLine("AOModelDataProxy.Dispose() ... TimeoutException after clientChannel.Disconnect().");
                    }
                    catch (System.ServiceModel.CommunicationException) {
                        Trace.WriteLine("AOModelDataProxy.Dispose() ... CommunicationException after clientChannel.Disconnect().");
                    }

                    try {
                        // Unhooking before Close keeps this proxy's own shutdown from being traced
                        // as a closing or faulted event.
                        IClientChannel myChannel = this.clientChannel as IClientChannel;

                        myChannel.Closing -= this.OnChannelClosing;
                        myChannel.Faulted -= this.OnChannelFaulted;


                        // close the client
                        if ((myChannel.State == CommunicationState.Opened) ||
                            (myChannel.State == CommunicationState.Opening) ||
                            (myChannel.State == CommunicationState.Created)) {
                            
                            Trace.WriteLine(String.Format("AOModelDataProxy.Dispose() before channel.Close() ..."));

                            myChannel.Close();

                            Trace.WriteLine("AOModelDataProxy.Dispose() ... after channel.Close().");

                        }
                        else if (myChannel.State == CommunicationState.Faulted) {

                            Trace.WriteLine(String.Format("AOModelDataProxy.Dispose() before channel.Abort() ..."));

                            myChannel.Abort();

                            Trace.WriteLine("AOModelDataProxy.Dispose() ... after channel.Abort().");
                        }
                    }
                    catch (System.TimeoutException) {
                        Trace.WriteLine("AOModelDataProxy.Dispose() ... TimeoutException after clientChannel.Close().");
                    }
                    catch (System.ServiceModel.CommunicationException) {
                        Trace.WriteLine("AOModelDataProxy.Dispose() ... CommunicationException after clientChannel.Close().");
                    }

                    try {
                        // The factory is closed only after its channel, and only when this proxy
                        // owns it.
                        if (this.ownedFactory != null) {
                            Trace.WriteLine(String.Format("AOModelDataProxy.Dispose() before ownedFactory.Close() ..."));

                            this.ownedFactory.Close();
                            this.ownedFactory = null;
                        }
                    }
                    catch (System.TimeoutException) {
                        Trace.WriteLine("AOModelDataProxy.Dispose() ... TimeoutException after ownedFactory.Dispose().");
                    }
                    catch (System.ServiceModel.CommunicationException) {
                        Trace.WriteLine("Dispose.Dispose() ... CommunicationException after ownedFactory.Dispose().");
                    }
                }
            }
        }

        /// <summary>
        /// Only traces; no state changes, so IsConnected stays true after a fault.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e) {
            Trace.WriteLine("AOModelDataProxy.OnChannelFaulted() entering ...");
        }

        private void OnChannelClosing(object sender, EventArgs e) {
            Trace.WriteLine("AOModelDataProxy.OnChannelClosing() entering ...");
        }

        /// <summary>
        /// Set once by the constructor and never cleared by faults or Dispose, so it does not show
        /// whether the channel still works.
        /// </summary>
        public Boolean IsConnected {
            get {
                return this.successfullyConnected;
            }
        }

        /// <summary>
        /// The object whose Notify event carries every server callback for this proxy.
        /// </summary>
        public AOModelDataCallback Callback {
            get {
                return this.callback;
            }
        }

        /// <summary>
        /// Forwards to the channel. The constructor has already called it once, so a further call
        /// sends another Connect with whatever guid is passed in.
        /// </summary>
        public Boolean Connect(string hostGuid, out string serverGuid) {
            bool retVal = this.clientChannel.Connect(hostGuid, out serverGuid);

            return retVal;
        }

        /// <summary>
        /// Dispose calls this with the stored guid; calling it directly does not clear IsConnected.
        /// </summary>
        public void Disconnect(string hostGuid) {
            this.clientChannel.Disconnect(hostGuid);
        }

        /// <summary>
        /// A blocking request on the channel, subject to the send timeout; it is separate from the
        /// callback's KeepAlive notification.
        /// </summary>
        public void KeepAlive() {
            this.clientChannel.KeepAlive();
        }

        /// <summary>
        /// Forwarded unchanged; it blocks until the reply arrives or the send timeout expires.
        /// </summary>
        public void OpenModel(string inModelName, string inFullModelPath) {
            this.clientChannel.OpenModel(inModelName, inFullModelPath);
        }

        public void CloseModel() {
            this.clientChannel.CloseModel();
        }

        /// <summary>
        /// Pairs by name with the callback's LoadDataEnded, which reports the case array and the
        /// error and cancel flags through Notify.
        /// </summary>
        public void LoadDataAsync(Boolean bReloadAll, Boolean bReport, Boolean bMatrixCompare) {
            this.clientChannel.LoadDataAsync(bReloadAll, bReport,bMatrixCompare);
        }

        /// <summary>
        /// Pairs by name with LoadCasesEnded. The file and sheet arrays are sent as given, with no
        /// check that their lengths match.
        /// </summary>
        public void LoadCasesAsync(Boolean bReloadAll, Boolean settingMarkDuplicateRowsColsAsErrors, string strSetFile, 
            string[] strCaseFiles, string[] strCaseSheets) {
            this.clientChannel.LoadCasesAsync(bReloadAll, settingMarkDuplicateRowsColsAsErrors, strSetFile, strCaseFiles, strCaseSheets);
        }

        /// <summary>
        /// All eighteen out values come from a single reply, which is one reason the message size
        /// and object-graph limits were raised.
        /// </summary>
        public void GetBasicModelInfo(out string modelName,
                       out string[] title, 
                       out int[] number,
                       out int[] loadSol,
                       out int[] loadXlp,
                       out int[] saveSol,
                       out int[] saveXlp,
                       out int[] modifies, 
                       out string[] period,
                       out int[] generate,
                       out int[] generateKeyword,
                       out int[] fbrKeyword,
                       out int[] expertKeyword,
                       out int[] settingOffset,
                       out string[] settingName,
                       out string[] settingText,
                       out double[] settingValue,
                       out string[] tableXML) {
            // The out parameters are assigned in the same order as declared, straight from the
            // channel call.
            this.clientChannel.GetBasicModelInfo(out modelName, 
                                                 out title,
                                                 out number,
                                                 out loadSol,
                                                 out loadXlp,
                                                 out saveSol,
                                                 out saveXlp,
                                                 out modifies,
                                                 out period,
                                                 out generate,
                                                 out generateKeyword,
                                                 out fbrKeyword,
                                                 out expertKeyword,
                                                 out settingOffset,
                                                 out settingName,
                                                 out settingText,
                                                 out settingValue,
                                                 out tableXML);
        }

        /// <summary>
        /// Pairs by name with ValidateModelEnded, whose NewTables lists tables reported by the
        /// server.
        /// </summary>
        public void ValidateModelAsync(Boolean bCreateLog, Boolean bShowLog, string strLogName) {
            this.clientChannel.ValidateModelAsync(bCreateLog, bShowLog, strLogName);
        }

        /// <summary>
        /// Pairs by name with GenerateModelEnded, which carries only error and cancel flags and a
        /// message.
        /// </summary>
        public void GenerateModelAsync(string[] strModelGen, int nSolution) {
            this.clientChannel.GenerateModelAsync(strModelGen, nSolution);
        }

        /// <summary>
        /// Pairs by name with ProcessCasesEnded, which reports new tables and the generated case
        /// numbers.
        /// </summary>
        public void ProcessCasesAsync(int[] nCases, string[] strModelGen, int nSolution, Boolean bValidateOnly, Boolean bGenerate, Boolean bSolve, Boolean bApplyPenalties) {
            this.clientChannel.ProcessCasesAsync(nCases, strModelGen, nSolution, bValidateOnly, bGenerate, bSolve, bApplyPenalties);
        }

        /// <summary>
        /// The jagged array comes back next to explicit row and column counts.
        /// </summary>
        public void GetTableData(string strTableName, int nCase, out string[][] strArray, out int nRow, out int nCol) {
            this.clientChannel.GetTableData(strTableName, nCase, out strArray, out nRow, out nCol);
        }

        public void GetModelListData(string strData, out string[] strList, out int nData) {
            this.clientChannel.GetModelListData(strData, out strList, out nData);
        }

        public void DestroyXLPObject() {
            this.clientChannel.DestroyXLPObject();
        }

        public void SetSelectedModel(string modelName) {
            this.clientChannel.SetSelectedModel(modelName);
        }

        public void SetSelectedCase(int caseNumber) {
            this.clientChannel.SetSelectedCase(caseNumber);
        }

        public void GetRowTableReferences(string rowName, out string[] tableReferences, out Boolean extendedTags) {
            this.clientChannel.GetRowTableReferences(rowName, out tableReferences, out extendedTags);
        }

        public void GetModelCasesInfo(out int[] caseNumbers, out string[] caseNames) {
            this.clientChannel.GetModelCasesInfo(out caseNumbers, out caseNames);
        }

        public void GetModelTablesInfo(out string[] tableNames) {
            this.clientChannel.GetModelTablesInfo(out tableNames);
        }

        public void GetModelTableColumnsInfo(string tableName, out string[] columnNames, out int[] columnElementCounts) {
            this.clientChannel.GetModelTableColumnsInfo(tableName, out columnNames, out columnElementCounts);
        }

        /// <summary>
        /// A whole DataTable is serialized in one reply and depends on the raised size quotas.
        /// </summary>
        public void GetModelTableData(string tableName, out DataTable dataTable) {
            this.clientChannel.GetModelTableData(tableName, out dataTable);
        }

        public void GetMaterialsTableReferences(out string[] materialNames, out string[][] matlTableRefs) {
            this.clientChannel.GetMaterialsTableReferences(out materialNames, out matlTableRefs);
        }

        public void GetQualitiesTableReferences(out string[] qualityNames, out string[][] qualTableRefs) {
            this.clientChannel.GetQualitiesTableReferences(out qualityNames, out qualTableRefs);
        }

        public void GetSubModelsTableReferences(out string[] subModelNames, out string[][] submdlTableRefs) {
            this.clientChannel.GetSubModelsTableReferences(out subModelNames, out submdlTableRefs);
        }

        public void GetUtilitiesTableReferences(out string[] utilityNames, out string[][] utilTableRefs) {
            this.clientChannel.GetUtilitiesTableReferences(out utilityNames, out utilTableRefs);
        }

        public void GetCapacitiesTableReferences(out string[] capacityNames, out string[][] capacityTableRefs) {
            this.clientChannel.GetCapacitiesTableReferences(out capacityNames, out capacityTableRefs);
        }

        /// <summary>
        /// The ended notifications each carry a Canceled flag, through which a cancelled task can
        /// be reported.
        /// </summary>
        public void CancelCurrentTask() {
            this.clientChannel.CancelCurrentTask();
        }

        #region IDisposable Members

        /// <summary>
        /// The only entry into cleanup; it passes true so channel and factory are released.
        /// </summary>
        public void Dispose() {
            Dispose(true);
        }

        #endregion
    }
}
