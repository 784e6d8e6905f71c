/*
 * Builds a display message from a resource string: it formats the text with the arguments, picks a
 * colour from its first letter, moves the four-character ID after the fuzzy error or warning
 * prefix, and pulls '@'-prefixed table names out of the text into MessageTable. Other code later
 * marks it suppressed or deleted, changes its colour, or attaches an extended text that ToString
 * prefers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Reflection;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public class PimsMessage
	{
		private ResourceManager rmMessages;
		private string messageID, resourceID;
		private string[] messageTable;
		private string[] messageArgs;
		private string messageRow;
		private string messageCol;
		private string messageText;
		private string messageWithExtendedTags;
		private int messageColor;  //1 for warning, 2 for error
		private int messageLevel;	//always 0 - not currently used
		private bool isSuppressed;
		private bool isDeleted;

		/// <summary>
		/// Colours given to a message whose level was changed by the WarnDown or WarnUp commands;
		/// they are the warning (1) and error (2) colours.
		/// </summary>
		public enum MessageType
		{
			ERROR_TO_WARNING = 1,
			WARNING_TO_ERROR = 2,
		}

		/// <summary>
		/// A message that names no table, row or column and takes no arguments.
		/// </summary>
		public PimsMessage(string msID)
			: this(msID, new string[0], "", "")
		{
		}

		/// <summary>
		/// A message that names only its tables and takes no arguments.
		/// </summary>
		public PimsMessage(string msID, string[] msTable)
			: this(msID, msTable, "", "")
		{
		}

		public PimsMessage(string msID, string[] msTable,
			string msRow, string msCol, params string[] msArgs)
		{
			// Makes resource lookups on this thread use the current formatting culture; the change
			// stays on the thread after the constructor returns.
			System.Threading.Thread.CurrentThread.CurrentUICulture =
			System.Threading.Thread.CurrentThread.CurrentCulture;
			List<string> msgTableList = new List<string>(10);
			
			this.resourceID = msID;
			// msID must be at least eight characters long; characters 4 to 7 become the ID, e.g.
			// 'xxxxW753' gives 'W753', whose first letter IsError tests.
			this.messageID = msID.Substring(4, 4);
			rmMessages = new ResourceManager(
			"Belnelia.SupplyChain.PIMS.PimsModelData.MessageHandling.Messages",
				Assembly.GetExecutingAssembly());

			msgTableList.AddRange(msTable);

			this.messageRow = msRow;
			this.messageCol = msCol;
			// The resource must exist, or GetString returns null and string.Format throws
			// ArgumentNullException.
			this.messageText = string.Format(rmMessages.GetString(msID), msArgs);

			//now find which color to display it in.
			if (messageText.Substring(0, 1) == "W")
			{
				//Warning
				this.messageColor = 1;
			}
			else
			{
				//Error
				this.messageColor = 2;
			}

			// The formatted text's first four characters are split off as idStr; the colour test
			// above has already read the first of them.
			string idStr = this.messageText.Substring(0, 4);
			this.messageText = this.messageText.Substring(4);

			
			// When the rest starts with the fuzzy error or fuzzy warning text, a space and idStr
			// are inserted at character 9 or 11 respectively.
			if (this.messageText.StartsWith(rmMessages.GetString("FuzzyError")))
				this.messageText = this.messageText.Substring(0, 9) + " " + idStr + this.messageText.Substring(9);
			else if (this.messageText.StartsWith(rmMessages.GetString("FuzzyWarning")))
					this.messageText = this.messageText.Substring(0, 11) + " " + idStr + this.messageText.Substring(11);

			
			// firstAt stays -1 until an '@' turns up that does not follow a space or slash; after
			// that each pass looks at the second '@' instead, and the loop stops at the next such
			// miss or when none remains.
			int firstAt = -1;
			if (this.messageText.Contains("@"))
			{
				while (true)
				{
					int curStart = this.messageText.IndexOf("@");
					if (firstAt > -1)
						curStart = curStart + this.messageText.Substring(curStart + 1)
							.IndexOf("@") + 1;
					if ((curStart >= 0) &&
						(this.messageText.Substring(curStart - 1, 1) == " " ||
						this.messageText.Substring(curStart - 1, 1) == "/"))
					{
						// The token ends just before the next space, or before a slash that comes
						// ahead of that space; with no space after it, it runs to the end of the
						// text. Example: in 'see @TABLE1 now' the '@' is at 4 and the space at 11,
						// so strTemp is 'TABLE1' and the text becomes 'see TABLE1 now'.
						int nextSpace = this.messageText.IndexOf(" ", curStart);
						int nextSlash = this.messageText.IndexOf("/", curStart);
						if (nextSlash > 0 && nextSpace > 0 && nextSlash < nextSpace)
							nextSpace = nextSlash - 1;
						else if (nextSpace > 0)
							nextSpace = nextSpace - 1;
						if (nextSpace < 0)
							nextSpace = this.messageText.Length - 1;
						string strTemp;
						if (nextSpace < 0)
							strTemp = this.messageText.Substring(curStart + 1);
						else
							strTemp = this.messageText.Substring(curStart + 1, nextSpace - curStart);

						msgTableList.Add(strTemp);
						this.messageText = this.messageText.Substring(0, curStart) +
											this.messageText.Substring(curStart + 1);
					}
					else
					{
						if (curStart < 0 || firstAt != -1)
							break;
						firstAt = curStart;
					}
					}
				}
			
			
			// Holds the tables passed in followed by those extracted above, in the order found.
			this.messageTable = new string[msgTableList.Count];
			msgTableList.CopyTo(this.messageTable);
			this.messageArgs = new string[msArgs.Length];
			msArgs.CopyTo(this.messageArgs, 0);
		}

		#region INTERFACE

		public override string ToString()
		{
			if (!String.IsNullOrEmpty(messageWithExtendedTags)) return messageWithExtendedTags;
			return messageText;
		}
		
		public string[] MessageTable
		{
			get
			{
				return (this.messageTable);
			}
		}
		
		public string[] MessageArgs
		{
			get
			{
				return (this.messageArgs);
			}
		}
	
		public string MessageID
		{
			get
			{
				return (this.messageID);
			}
		}
	
		public string ResourceID
		{
			get
			{
				return (this.resourceID);
			}
		}
	
		public int MessageColor
		{
			get
			{
				return(this.messageColor);
			}
			set
			{
				this.messageColor = value;
			}
		}
		
		public int MessageLevel
		{
			get
			{
				return(this.messageLevel);
			}
		}
		
		public bool IsError
		{
			get
			{
				if (this.messageID.Substring(0,1) == "E")
					return(true);
				else 
					return (false);
			}
		}

		public bool IsSuppressed
		{
			get
			{
				return(this.isSuppressed);
			}
			set
			{
				this.isSuppressed = value;
			}
		}

		public bool IsDeleted
		{
			get
			{
				return(this.isDeleted);
			}
			set
			{
				this.isDeleted = value;
			}
		}
		
		public string MessageRow 
		{
			get
			{
				return(this.messageRow);
			}
			set
			{
				this.messageRow = value;
			}
		}

		public string MessageCol
		{
			get
			{
				return (this.messageCol);
			}
			set
			{
				this.messageCol = value;
			}
		}

		public string MessageWithExtendedTags
		{
			get
			{
				return
					(this.messageWithExtendedTags);
			}
			set
			{
				this.messageWithExtendedTags = value;
			}
		}
		
		#endregion

		
	
    }
}
