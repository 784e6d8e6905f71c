/*
 * Groups the texts of suppressed messages under one message ID; MessageText returns the live list,
 * so callers add texts to it directly.
 */
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public class PimsSuppressedMessage
	{
		private string messageID;
		private List<string> messageTexts;

		public PimsSuppressedMessage(string msgID)
		{
			this.messageID = msgID;
			this.messageTexts = new List<string>();
		}

		#region INTERFACE

		public string MessageID 
		{
			get 
			{
				return(this.messageID);
			}
			set 
			{
				this.messageID = value;
			}

		}

		public List<string> MessageText
		{
			get
			{
				return (this.messageTexts);
			}
		}
		#endregion
	}
}
