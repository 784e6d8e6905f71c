/*
 * Hosts one AOModelDataService instance over a named-pipe endpoint and steps through a handshake
 * on four named events the client has created. After the host opens, it sets Started and waits for
 * Continue or Stop. It then starts a background thread that turns every Cancel signal into
 * CancelCurrentTask, and runs until Stop is set. Any exception, from bad arguments to a failed
 * open, is logged, signals Stop when that event is already open, and ends the process with 1.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer;

namespace Belnelia.SupplyChain.PIMS.PimsAOModelDataServer
{
    /// <summary>
    /// PimsAOModelDataServer.exe, started by AOModelDataClient with "hostGuid pimswinPid timeoutInSeconds".
    /// It hosts AOModelDataService for that one client and runs until the client sets the Stop event.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            EventWaitHandle stopEvent = null;
            try
            {
                // Arguments are hostGuid, process id and timeout in seconds; a missing or
                // malformed one throws into the catch before any event is open, so Stop cannot be
                // signalled then.
                Guid hostGuid = Guid.Parse(args[0]);
                int pid = int.Parse(args[1], CultureInfo.InvariantCulture);
                int timeoutInSeconds = int.Parse(args[2], CultureInfo.InvariantCulture);

                // The client has created the four events; opening them is all the server may do.
                stopEvent = EventWaitHandle.OpenExisting(ServerHelper.StopEventName(pid, hostGuid));
                // Stop is opened before the other three, so a failure opening them can still be
                // reported through it in the catch.
                EventWaitHandle startedEvent = EventWaitHandle.OpenExisting(ServerHelper.StartedEventName(pid, hostGuid));
                EventWaitHandle continueEvent = EventWaitHandle.OpenExisting(ServerHelper.ContinueEventName(pid, hostGuid));
                EventWaitHandle cancelEvent = EventWaitHandle.OpenExisting(ServerHelper.CancelEventName(pid, hostGuid));

                // Built without a callback, so Connect takes the callback channel from the
                // operation context of the client's call.
                AOModelDataService service = new AOModelDataService();
                // The address is built from the same pid and host GUID as the event names.
                using (ServiceHost host = new ServiceHost(service, new Uri(ServerHelper.BaseAddressURL(pid, hostGuid))))
                {
                    ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAOModelData), CreateBinding(timeoutInSeconds), string.Empty);
                    // Lets every operation's data contract serializer read any number of objects,
                    // in line with the binding's raised quotas, so large results such as table
                    // data are not rejected.
                    foreach (OperationDescription op in endpoint.Contract.Operations)
                    {
                        DataContractSerializerOperationBehavior serializer = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                        if (serializer != null)
                        {
                            serializer.MaxItemsInObjectGraph = int.MaxValue;
                        }
                    }
                    host.Open();

                    // Started is set only after Open, so the endpoint is listening by the time the
                    // client sees it.
                    startedEvent.Set();
                    WaitHandle.WaitAny(new WaitHandle[] { continueEvent, stopEvent });

                    // The Cancel event is auto-reset: each Set cancels the task running at that time.
                    Thread cancelThread = new Thread(() =>
                    {
                        while (true)
                        {
                            cancelEvent.WaitOne();
                            service.CancelCurrentTask();
                        }
                    });
                    // Background, so the endless loop does not keep the process alive after Main
                    // returns.
                    cancelThread.IsBackground = true;
                    cancelThread.Start();

                    stopEvent.WaitOne();
                    host.Close();
                }
                return 0;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("PimsAOModelDataServer failed. {0}", ex));
                Console.Error.WriteLine(ex);
                // Tells a waiting client to give up now rather than after five timeouts.
                if (stopEvent != null)
                {
                    stopEvent.Set();
                }
                return 1;
            }
        }

        /// <summary>
        /// The binding of AOModelDataProxy.CreateFactory: same security, timeouts and quotas.
        /// </summary>
        private static NetNamedPipeBinding CreateBinding(int timeoutInSeconds)
        {
            // SendTimeout is timeoutInSeconds and ReceiveTimeout 2.5 times that; for example, 60
            // gives 60 and 150 seconds. Open and close are fixed at 5 seconds, and size quotas are
            // raised to int.MaxValue with a depth of 32768.
            NetNamedPipeBinding binding = new NetNamedPipeBinding();
            binding.OpenTimeout = TimeSpan.FromSeconds(5);
            binding.CloseTimeout = TimeSpan.FromSeconds(5);
            binding.SendTimeout = TimeSpan.FromSeconds(timeoutInSeconds);
            binding.ReceiveTimeout = TimeSpan.FromSeconds(timeoutInSeconds * 2.5);
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = 32768;
            binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            return binding;
        }
    }
}
