using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer.Callback;
using Xunit;

// The model code keeps session state in singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Tests
{
    /// <summary>
    /// One client session as the server runs it: the service class with the callback object WCF
    /// would hand it, connected and (by default) opened on its own copy of tests/TestModel (or of
    /// the model folder named).
    /// </summary>
    internal sealed class ServiceSession : IDisposable
    {
        public readonly string ModelFolder = Path.Combine(Path.GetTempPath(), "PimsModelData.Tests", Guid.NewGuid().ToString("N"));
        public readonly AOModelDataService Service;
        public readonly List<NotifyEventArgs> Events = new List<NotifyEventArgs>();

        /// <summary>Called on the task thread for each NotifyMessage.</summary>
        public Action<NotifyMessageEventArgs> OnMessage;

        private readonly AutoResetEvent m_Ended = new AutoResetEvent(false);
        private NotifyEventArgs m_LastEnded;

        public ServiceSession(bool open = true, string model = "TestModel")
        {
            Directory.CreateDirectory(ModelFolder);
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, model)))
            {
                File.Copy(file, Path.Combine(ModelFolder, Path.GetFileName(file)));
            }
            AOModelDataCallback callback = new AOModelDataCallback();
            callback.Notify += OnNotify;
            Service = new AOModelDataService(callback);
            string serverGuid;
            Assert.True(Service.Connect(Guid.NewGuid().ToString(), out serverGuid));
            if (open)
            {
                Service.OpenModel("PimsModel", Path.Combine(ModelFolder, "PimsModel.pimx"));
            }
        }

        /// <summary>The loaded model, as the service's helper hands it to in-process callers.</summary>
        public PimsModel Model
        {
            get
            {
                FieldInfo helper = typeof(AOModelDataService).GetField("m_Helper", BindingFlags.NonPublic | BindingFlags.Instance);
                return ((AOModelAsyncHelper)helper.GetValue(Service)).GetPimsModelObject();
            }
        }

        /// <summary>Texts of the status 2 (error) messages received so far.</summary>
        public string[] Errors
        {
            get
            {
                lock (Events)
                {
                    return Events.Where(e => e.NotifyType == NotifyType.NotifyMessage && e.MessageArgs.Status == 2)
                                 .Select(e => e.MessageArgs.Message).ToArray();
                }
            }
        }

        /// <summary>Starts an async step and returns its Ended notification.</summary>
        public NotifyEventArgs Run(Action step)
        {
            step();
            Assert.True(m_Ended.WaitOne(TimeSpan.FromMinutes(2)), "no Ended callback");
            return m_LastEnded;
        }

        public LoadDataEndedEventArgs LoadData()
        {
            return Run(() => Service.LoadDataAsync(true, false, false)).LoadDataArgs;
        }

        /// <summary>Loads the model and fails on any load error.</summary>
        public ServiceSession Loaded()
        {
            LoadDataEndedEventArgs ended = LoadData();
            Assert.False(ended.LoadError, ended.ErrorMessage + " " + string.Join(" | ", Errors));
            return this;
        }

        public string[] Tables()
        {
            string[] tables;
            Service.GetModelTablesInfo(out tables);
            return tables;
        }

        /// <summary>The cell of a table of a case, by row name and column header.</summary>
        public string Cell(string table, int nCase, string row, string column)
        {
            string[][] cells;
            int nRow, nCol;
            Service.GetTableData(table, nCase, out cells, out nRow, out nCol);
            Assert.NotNull(cells);
            return cells.Single(r => r[0] == row)[Array.IndexOf(cells[0], column)];
        }

        private void OnNotify(object sender, NotifyEventArgs e)
        {
            lock (Events)
            {
                Events.Add(e);
            }
            if (e.NotifyType == NotifyType.NotifyMessage && OnMessage != null)
            {
                OnMessage(e.MessageArgs);
            }
            if (e.NotifyType >= NotifyType.LoadDataEnded)
            {
                m_LastEnded = e;
                m_Ended.Set();
            }
        }

        public void Dispose()
        {
            Service.Disconnect(string.Empty);
            try
            {
                Directory.Delete(ModelFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
