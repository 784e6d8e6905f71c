using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer.Callback
{
	/// <summary>
	/// Holds no data; the notification type alone carries the meaning.
	/// </summary>
	public class KeepAliveEventArgs : EventArgs
	{
	}

	public class NotifyMessageEventArgs : EventArgs
	{
		public Int32 Status { get; set;  }
		public string Message { get; set;  }
	}

	public class NotifyErrorEventArgs : EventArgs
	{
		public string ErrorCode { get; set; }
		public string ErrorMessage { get; set; }

		/// <summary>
		/// TableArray, ErrorRow and ErrorColumn are strings set by the server; CurrentModelType is
		/// an Int32 field, not the PimsModelType enum.
		/// </summary>
		public Int32 TableCount { get; set; }
		public string TableArray { get; set; }
		public string ErrorRow { get; set; }
		public string ErrorColumn { get; set; }
		public string CurrentModel { get; set; }
		public Int32 CurrentModelType { get; set; }
	}

	public class AddNewLineEventArgs : EventArgs
	{
	}

	public class LoadDataEndedEventArgs : EventArgs
	{
		/// <summary>
		/// Case numbers still to be generated after the load; read them only when LoadError and
		/// Canceled are both false.
		/// </summary>
		public Int32[] CasesToGenerate { get; set; }
		public bool LoadError { get; set; }
		public bool Canceled { get; set; }
		public string ErrorMessage { get; set; }
	}

	public class LoadCasesEndedEventArgs : EventArgs
	{
		public Int32[] CasesToGenerate { get; set; }
		public bool LoadError { get; set; }
		public bool Canceled { get; set; }
		public string ErrorMessage { get; set; }
	}

	public class ValidateModelEndedEventArgs : EventArgs
	{
		public string[] NewTables { get; set; }
        public bool ValidateError { get; set; }
        public bool Canceled { get; set; }
        public string ErrorMessage { get; set; }
    }

	public class GenerateModelEndedEventArgs : EventArgs
	{
        public bool GenerateError { get; set; }
        public bool Canceled { get; set; }
        public string ErrorMessage { get; set; }
    }

	public class ProcessCasesEndedEventArgs : EventArgs
	{
		public string[] NewTables { get; set; }
		public Int32[] CasesToGenerate { get; set; }
        public bool ProcessError { get; set; }
        public bool Canceled { get; set; }
        public string ErrorMessage { get; set; }
    }

	/// <summary>
	/// Acts as a union. NotifyType selects which one of the args properties is filled; the others
	/// stay unset.
	/// </summary>
	public class NotifyEventArgs : EventArgs
    {
        /// <summary>
        /// Notification message type.
        /// </summary>
        public NotifyType NotifyType { get; set; }

		/// <summary>
		/// Event args for keep alive notifications from PimsAO model data server.
		/// </summary>
		public KeepAliveEventArgs KeepAliveArgs { get; set; }

        /// <summary>
        /// Event args for message notifications from PimsAO model data server.
        /// </summary>
        public NotifyMessageEventArgs MessageArgs { get; set; }

        /// <summary>
        /// Event args for error notifications from PimsAO model data server.
        /// </summary>
        public NotifyErrorEventArgs ErrorArgs { get; set; }

		/// <summary>
		/// Event args for add new line notifications from PimsAO model data server.
		/// </summary>
		public AddNewLineEventArgs NewLineArgs { get; set; }

		/// <summary>
		/// Event args for load data ended notifications from PimsAO model data server.
		/// </summary>
		public LoadDataEndedEventArgs LoadDataArgs { get; set; }

		/// <summary>
		/// Event args for load cases ended notifications from PimsAO model data server.
		/// </summary>
		public LoadCasesEndedEventArgs LoadCasesArgs { get; set; }

		/// <summary>
		/// Event args for validate model ended notifications from PimsAO model data server.
		/// </summary>
		public ValidateModelEndedEventArgs ValidateModelArgs { get; set; }

		/// <summary>
		/// Event args for Generate model ended notifications from PimsAO model data server.
		/// </summary>
		public GenerateModelEndedEventArgs GenerateModelArgs { get; set; }

		/// <summary>
		/// Event args for process cases ended notifications from PimsAO model data server.
		/// </summary>
		public ProcessCasesEndedEventArgs ProcessCasesArgs { get; set; }
    }
}
