using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer.Callback;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer
{
    /// <summary>
    /// Builds the names and pipe address that the client and the server process both derive from
    /// the same PID and host Guid, so both sides must format them identically.
    /// </summary>
    public static class ServerHelper
    {
        public static string StopEventName(Int32 pimswinPid, Guid instanceGuid)
        {
            // The "Global\" prefix puts the event in the machine-wide kernel namespace rather than
            // the session one.
            return string.Format("Global\\Belnelia.PIMS.AOModel/{0}/Host{1}.Stop", instanceGuid, pimswinPid);
        }
        public static string StartedEventName(Int32 pimswinPid, Guid instanceGuid)
        {
            return string.Format("Global\\Belnelia.PIMS.AOModel/{0}/Host{1}.Started", instanceGuid, pimswinPid);
        }
        public static string ContinueEventName(Int32 pimswinPid, Guid instanceGuid)
        {
            return string.Format("Global\\Belnelia.PIMS.AOModel/{0}/Host{1}.Continue", instanceGuid, pimswinPid);
        }
        public static string CancelEventName(Int32 pimswinPid, Guid instanceGuid)
        {
            return string.Format("Global\\Belnelia.PIMS.AOModel/{0}/Host{1}.Cancel", instanceGuid, pimswinPid);
        }
        public static string BaseAddressURL(Int32 pimswinPid, Guid instanceGuid)
        {
            // Example: PID 4120 gives ".../AO/{guid}/Server_4120"; the Guid keeps two clients in
            // one PimsWin process from colliding.
            return string.Format("net.pipe://localhost/belnelia/pims/modeldata/AO/{0}/Server_{1}", instanceGuid, pimswinPid);
        }

        /// <summary>
        /// Gets the folder part from the running executable.
        /// </summary>
        /// <returns>Returns the folder part from the running executable.</returns>
        public static string GetExeDir()
        {
            // CodeBase is a file URI, so it goes through Uri.LocalPath to become a plain path
            // before taking the directory.
            return Path.GetDirectoryName(new Uri(typeof(ServerHelper).Assembly.CodeBase).LocalPath);
        }

    }

    /// <summary>
    /// Owns the launched server process, its four named events and the proxy. StartAODataAsync must
    /// run before GetProxy, and Dispose stops the server only once a proxy has been handed out.
    /// </summary>
    public class AOModelDataClient : IDisposable
    {
        /// <summary>
        /// PimsAO model data WCF server process we launch/connect.
        /// </summary>
        Process exeProcess = null;

        /// <summary>
        /// Event signaled by PimsAO model data WCF server process to indicate that its WCF service host is ready.
        /// </summary>
        EventWaitHandle startedEvent = null;

        /// <summary>
        /// Event signaled by the client to tell the PimsAO model data WCF server process to continue.
        /// </summary>
        EventWaitHandle continueEvent = null;

        /// <summary>
        /// Event signaled by the process to tell the client to close.
        /// </summary>
        EventWaitHandle stopEvent = null;

        /// <summary>
        /// Event used to cancel currently running task.
        /// </summary>
        EventWaitHandle cancelEvent = null;

        /// <summary>
        /// True, if successfully connected to the PimsAO model data WCF server process.
        /// </summary>
        bool isConnected = false;

        /// <summary>
        /// True, if failed to connect to the PimsAO model data WCF server process.
        /// </summary>
        bool isFailed = false;

        /// <summary>
        /// True, if Dispose has been called on this object.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// Task that creates proxy object (that implements IAOModelData WCF interface) to the PimsAO server process.
        /// </summary>
        Task<bool> createProxyTask = null;

        /// <summary>
        /// Timeout for each WCF operation.
        /// </summary>
        int timeoutInSeconds;

        /// <summary>
        /// PID of this instance of PimsWin.exe process.
        /// </summary>
        int pimswinPID;

        /// <summary>
        /// PimsAO ModelData WCF proxy object that implements IAOModelData WCF interface.
        /// </summary>
        AOModelDataProxy proxy = null;

        /// <summary>
        /// Exception cached in case of failure when processing create proxy task.
        /// </summary>
        Exception failedException = null;

        /// <summary>
        /// Guid supplied to the PimsAO ModelData WCF server process.
        /// </summary>
        Guid hostGuid = Guid.NewGuid();

        /// <summary>
        /// Constructor.
        /// </summary>
        public AOModelDataClient()
        {
            this.timeoutInSeconds = GetOperationTimeoutInSeconds();
            this.pimswinPID = GetPimsWinPID();
        }

        /// <summary>
        /// Start PimsAO Model Data WCF server process and obtain proxy in an asynchronous task.
        /// </summary>
        public void StartAODataAsync()
        {
            // A TaskCompletionSource is used so that cancellation can be reported as a canceled
            // task and not as a fault.
            var tcs = new TaskCompletionSource<bool>();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    LaunchAOModelDataProcess();

                    bool canceled;
                    ConnectToAOModelDataServer(out canceled);

                    // Canceled means the stop event fired before the server reported started;
                    // GetProxy treats this as a failure.
                    if (canceled)
                    {
                        tcs.SetCanceled();
                        return;
                    }

                    tcs.SetResult(this.proxy != null);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            this.createProxyTask = tcs.Task;
        }

        /// <summary>
        /// Get PimsAO ModelData WCF proxy object that implements IAOModelData WCF interface.
        /// </summary>
        /// <returns>Returns the PimsAO ModelData WCF proxy object implementing IAOModelData WCF interface.</returns>
        public AOModelDataProxy GetProxy()
        {
            // Every failure below is caught at the end, traced and turned into a null return, so
            // callers must check for null and not rely on an exception.
            try
            {
                if (this.disposed) throw new ObjectDisposedException("AOModelDataClient is already disposed.");
                // Once a failure is recorded, every later call fails the same way and returns
                // null; a new client is needed to retry.
                if (this.isFailed) throw new ApplicationException("Failed to connect to AO Model Data WCF Server.", failedException);

                if (this.createProxyTask != null)
                {
                    if (this.createProxyTask.IsCanceled)
                    {
                        this.isFailed = true;
                        failedException = new ApplicationException("AOModelDataClient task to create proxy was canceled.");

                        this.createProxyTask.Dispose();
                        this.createProxyTask = null;

                        TerminateAOModelDataServer();

                        throw failedException;
                    }

                    if (this.createProxyTask.IsFaulted)
                    {
                        this.isFailed = true;
                        failedException = this.createProxyTask.Exception;

                        this.createProxyTask.Dispose();
                        this.createProxyTask = null;

                        TerminateAOModelDataServer();

                        throw failedException;
                    }

                    bool isProxyCreated = false;

                    Trace.WriteLine(string.Format("AOModelDataClient createProxy task status is: {0}", this.createProxyTask.Status));

                    switch (this.createProxyTask.Status)
                    {
                        // The start task is still pending, so wait up to five operation timeouts;
                        // with the 120 s default that is 600 s, shown as 10 minutes.
                        case TaskStatus.Running:
                        case TaskStatus.WaitingForActivation:
                        case TaskStatus.WaitingToRun:
                            try
                            {
                                Trace.WriteLine(string.Format("AOModelDataClient waiting for create proxy task to complete in {0} minutes.", (timeoutInSeconds * 5) / 60));
                                if (!this.createProxyTask.Wait(timeoutInSeconds * 5 * 1000))
                                {
                                    Trace.WriteLine(string.Format("AOModelDataClient create proxy task failed to complete in {0} minutes.", (timeoutInSeconds * 5) / 60));
                                    this.isFailed = true;
                                    failedException = new ApplicationException(string.Format("Create proxy task failed to complete in {0} minutes.", (timeoutInSeconds * 5) / 60));

                                    this.createProxyTask = null;

                                    TerminateAOModelDataServer();

                                    throw failedException;
                                }

                                // Result is read only after Wait has succeeded, so it does not
                                // block here; a faulted task throws AggregateException, which the
                                // catch below handles.
                                isProxyCreated = this.createProxyTask.Result;

                                this.createProxyTask.Dispose();
                                this.createProxyTask = null;
                            }
                            catch (AggregateException ex)
                            {
                                Trace.WriteLine(string.Format("Aggregate Exception caught in create proxy task. {0}", ex));
                                this.isFailed = true;
                                failedException = ex;

                                this.createProxyTask.Dispose();
                                this.createProxyTask = null;

                                TerminateAOModelDataServer();

                                throw failedException;
                            }

                            break;

                        case TaskStatus.RanToCompletion:
                            isProxyCreated = this.createProxyTask.Result;

                            this.createProxyTask.Dispose();
                            this.createProxyTask = null;
                            break;

                        default:
                            this.isFailed = true;
                            failedException = new ApplicationException(string.Format("Unexpected create proxy task status: {0}", this.createProxyTask.Status));

                            this.createProxyTask = null;

                            TerminateAOModelDataServer();

                            throw failedException;
                    }

                    // From here on createProxyTask can already be null, hence the null-conditional
                    // when taking its exception.
                    if (!isProxyCreated)
                    {
                        this.isFailed = true;
                        failedException = new ApplicationException("Create proxy task returned false.", this.createProxyTask?.Exception);

                        this.createProxyTask = null;

                        TerminateAOModelDataServer();

                        throw failedException;
                    }

                    if (this.proxy == null)
                    {
                        this.isFailed = true;
                        failedException = new ApplicationException("Create proxy task returned a null proxy.", this.createProxyTask?.Exception);

                        this.createProxyTask = null;

                        TerminateAOModelDataServer();

                        throw failedException;
                    }

                    // The keep-alive loop starts only on the first successful call, which is the
                    // one that finds the task; later calls skip this block and return the cached
                    // proxy.
                    this.isConnected = true;

                    ThreadPool.QueueUserWorkItem(_ => SendKeepAlive());

                    return proxy;
                }

                // Reached when StartAODataAsync was never called, or on a later call after the
                // task was cleared.
                if (proxy == null)
                    throw new InvalidOperationException("Please call StartAODataAsync first.");

                return proxy;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to obtain proxy for AOModelData server. {0}", ex));
                return null;
            }
        }

        /// <summary>
        /// Cancel current running task, if any, in the PimsAO Model Data WCF server process.
        /// </summary>
        public void CancelCurrentTask()
        {
            // The cancel event is auto-reset, so one Set releases a single waiter in the server
            // and then clears itself.
            if (this.cancelEvent != null)
                this.cancelEvent.Set();
        }

        /// <summary>
        /// Get the PID of the instance of PimsWin.exe process.
        /// </summary>
        /// <returns>Returns PID of this PimsWin.exe process.</returns>
        private static int GetPimsWinPID()
        {
            try
            {
                return Process.GetCurrentProcess().Id;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to get PID of PimsWin process.", ex);
            }
        }

        /// <summary>
        /// Get the operation timeout value for PimsAO ModelData WCF service, in seconds.
        /// </summary>
        /// <returns>Returns the operation timeout value for PimsAO ModelData WCF service in seconds.</returns>
        static int GetOperationTimeoutInSeconds()
        {
            int timeoutInSeconds = 120;

            var timeoutInSecondsStr = Environment.GetEnvironmentVariable("PIMSAOMODELDATA_TIMEOUTINSECONDS");
            int defaultTimeout;
            // Values of 60 or below, or values that do not parse, fall back to 120 s; for example
            // "90" is used, while "45" gives 120.
            if (!string.IsNullOrEmpty(timeoutInSecondsStr) && int.TryParse(timeoutInSecondsStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out defaultTimeout) && defaultTimeout > 60)
                timeoutInSeconds = defaultTimeout;

            return timeoutInSeconds;
        }

        /// <summary>
        /// Create a named event shared with the PimsAO model data WCF server process.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="mode">Event reset mode.</param>
        static EventWaitHandle MyCreateEvent(string eventName, EventResetMode mode = EventResetMode.ManualReset)
        {
            bool eventCreated = false;
            // The name must not exist yet. An existing event would mean another client is using
            // the same PID and Guid, so reusing it is refused.
            var evt = new EventWaitHandle(eventCreated, mode, eventName, out eventCreated);
            if (evt == null)
                throw new ApplicationException(string.Format("Failed to create event named: {0}", eventName));
            if (!eventCreated)
                throw new ApplicationException(string.Format("Event named: {0} already exists.", eventName));

            return evt;
        }

        /// <summary>
        /// Get the command line arguments to be passed to PimsAO excutable during process start.
        /// </summary>
        string GetExeArgs()
        {
            // The server reads these positionally: host Guid, PimsWin PID, timeout in seconds.
            // Changing the order breaks the server side.
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0} {1} {2}",
                this.hostGuid.ToString(),
                this.pimswinPID,
                this.timeoutInSeconds);
        }

        /// <summary>
        /// Launch the PimsAO ModelData WCF server process.
        /// </summary>
        void LaunchAOModelDataProcess()
        {
            var startedEventName = ServerHelper.StartedEventName(this.pimswinPID, this.hostGuid);
            var continueEventName = ServerHelper.ContinueEventName(this.pimswinPID, this.hostGuid);
            var stopEventName = ServerHelper.StopEventName(this.pimswinPID, this.hostGuid);
            var cancelEventName = ServerHelper.CancelEventName(this.pimswinPID, this.hostGuid);

            // The events must exist before the process starts so the server can open them by name;
            // cancel is auto-reset so each Set cancels only one task.
            this.startedEvent = MyCreateEvent(startedEventName, EventResetMode.ManualReset);
            this.continueEvent = MyCreateEvent(continueEventName, EventResetMode.ManualReset);
            this.stopEvent = MyCreateEvent(stopEventName, EventResetMode.ManualReset);
            this.cancelEvent = MyCreateEvent(cancelEventName, EventResetMode.AutoReset);

            var exeDir = ServerHelper.GetExeDir();
            var exePath = Path.Combine(exeDir, "PimsAOModelDataServer.exe");

            if (!File.Exists(exePath))
                throw new ApplicationException(string.Format("File not found: {0}", exePath));

            var exeArgs = GetExeArgs();

            try
            {
                var startInfo = new ProcessStartInfo();
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = exeArgs;
                startInfo.UseShellExecute = false;
                startInfo.FileName = exePath;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                this.exeProcess = Process.Start(startInfo);
                if (this.exeProcess == null)
                    throw new ApplicationException(string.Format("Failed to start process using exePath: {0}", exePath));
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Failed to start process using exePath: {0}", exePath), ex);
            }
        }

        /// <summary>
        /// Terminate the PimsAO ModelData WCF server process.
        /// </summary>
        void TerminateAOModelDataServer()
        {
            if (this.exeProcess == null)
            {
                Trace.WriteLine("AOModelDataClient.TerminateAOModelDataServer called with exeProcess null.");
                return;
            }

            if (this.stopEvent == null)
            {
                Trace.WriteLine("AOModelDataClient.TerminateAOModelDataServer called with stopEvent null.");
                return;
            }

            try
            {
                this.exeProcess.Refresh();
                if (!this.exeProcess.HasExited)
                {
                    this.stopEvent.Set();

                    // A graceful stop through the stop event is given five operation timeouts
                    // before the process is killed.
                    if (!this.exeProcess.WaitForExit(timeoutInSeconds * 5 * 1000))
                    {
                        Trace.WriteLine(string.Format("AOModelDataClient.TerminateAOModelDataServer timed out waiting for server process to exit. (timeout: {0} minutes)", (timeoutInSeconds * 5) / 60));
                        this.exeProcess.Kill();
                    }
                }

                // The handle is released and the field cleared only when no exception occurs, so a
                // failed termination can be attempted again.
                this.exeProcess.Dispose();
                this.exeProcess = null;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Exception caught terminating AO Model Data server process.\n{0}", ex));
            }
        }

        /// <summary>
        /// Connect to the PimsAO model data WCF server process.
        /// </summary>
        /// <param name="canceled">Whether the process was canceled.</param>
        void ConnectToAOModelDataServer(out bool canceled)
        {
            canceled = false;

            // The array order matters: index 0 is started and index 1 is stop, which the checks
            // below depend on.
            var waitHandles = new EventWaitHandle[] { this.startedEvent, this.stopEvent };
            var signalIndex = WaitHandle.WaitAny(waitHandles, timeoutInSeconds * 5 * 1000);
            if (signalIndex == 1)
            {
                Trace.WriteLine("Signal to close AOModelData received while connecting to the server.");
                TerminateAOModelDataServer();
                canceled = true;
                return;
            }
            else if (signalIndex == WaitHandle.WaitTimeout)
            {
                Trace.WriteLine(string.Format("Timed out after {0} minutes waiting for started event from AOModelData server.", (timeoutInSeconds * 5) / 60));
                TerminateAOModelDataServer();
                throw new ApplicationException(string.Format("Timed out after {0} minutes waiting for started event from AOModelData server.", (timeoutInSeconds * 5) / 60));
            }

            // The server waits on continue after it signals started; the proxy is created only
            // after this release.
            this.continueEvent.Set();

            this.proxy = AOModelDataProxy.Create(this.pimswinPID, this.hostGuid, this.timeoutInSeconds);
        }

        /// <summary>
        /// Process keep alive messages until signaled to exit.
        /// </summary>
        void SendKeepAlive()
        {
            // Pings at half the operation timeout, for example every 60 s with the 120 s default,
            // so the session stays alive. The loop ends when the stop event fires or the proxy is
            // cleared.
            int sleepTimeoutInSeconds = this.timeoutInSeconds / 2;
            try
            {
                while (this.proxy != null && !this.stopEvent.WaitOne(sleepTimeoutInSeconds * 1000))
                {
                    this.proxy.KeepAlive();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Exception caught in AOModelDataClient.SendKeepAlive. {0}", ex));
            }
        }

        #region Dispose methods

        private void Dispose(bool disposing)
        {
            Trace.WriteLine("AOModelDataClient.Dispose() called.");

            if (this.disposed) return;

            // The double check under the lock lets only one caller go on to release resources.
            lock (this)
            {
                if (this.disposed) return;
                this.disposed = true;
            }

            // On the finalizer path nothing is touched, because the handles and the proxy may
            // already be finalized.
            if (!disposing) return;

            try
            {
                // The proxy is disposed before the server is told to stop, so its session closes
                // while the pipe still exists.
                if (this.proxy != null)
                {
                    this.proxy.Dispose();
                    this.proxy = null;
                }

                if (this.isConnected)
                {
                    Trace.WriteLine("AOModelDataClient.Dispose() waiting to terminate process.");
                    TerminateAOModelDataServer();
                }

                if (this.startedEvent != null)
                {
                    this.startedEvent.Dispose();
                    this.startedEvent = null;
                }

                if (this.continueEvent != null)
                {
                    this.continueEvent.Dispose();
                    this.continueEvent = null;
                }

                if (this.stopEvent != null)
                {
                    this.stopEvent.Dispose();
                    this.stopEvent = null;
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Exception caught in AOModelDataClient.Dispose. {0}", ex));
            }
            finally
            {
                this.disposed = true;
            }
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            if (this.disposed) return;

            Dispose(true);
        }

        #endregion
    }
}
