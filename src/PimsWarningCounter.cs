/*
 * Counts warnings of one message ID against a limit. The limit is 99999 for W753 and W000 and
 * otherwise the session default read at construction; callers raise the current count and use
 * CheckCounter to spot where it first passes the limit, with a second counter for messages not
 * suppressed.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public class PimsWarningCounter
	{
		private string messageID;
		private int defaultCounter;
		private int currentCounter; //increment for each warning inserted
		private int notSuppressedCounter; //number of messages NOT suppressed	

		public PimsWarningCounter(string msgID)
		{
			this.messageID = msgID;
			this.currentCounter = 0;
			this.notSuppressedCounter = 0;
			if (msgID == "W753" || msgID == "W000")
			{
				//Dollar Based Roundoffs  & PIM Engine Messages : set to very large # (let every message through)
				this.defaultCounter = 99999;
			}
			else
			{
				// Reads PimsSession.Singleton once, so a later change to its DefaultCounter does
				// not reach this counter; only SetDefaultCount changes it.
				this.defaultCounter = PimsSession.Singleton.DefaultCounter;
			}

		}

		#region INTERFACE

		public string MsgID
		{
			get
			{
				return (this.messageID);
			}
		}

		public int DefaultCount
		{
			get
			{
				return (this.defaultCounter);
			}
		}
		public int CurrentCount
		{
			get
			{
				return (this.currentCounter);
			}
		}
		public int NotSuppressedCounter
		{
			get
			{
				return (this.notSuppressedCounter);
			}
		}

		public int IncCount()
		{
			this.currentCounter++;
			return (this.currentCounter);
		}
		public int DecCount()
		{
			this.currentCounter--;
			return (this.currentCounter);
		}

		public void SetDefaultCount(int defCount)
		{
			this.defaultCounter = defCount;
		}

		public void ResetCurrentCount()
		{
			this.currentCounter = 0;
		}

		/// <summary>
		/// True only on exact equality, e.g. with a limit of 10 at a count of 11 but not at 12, so
		/// callers must check after each single increment.
		/// </summary>
		public bool CheckCounter(int currentCount)
		{
			//if == default + 1 we stop
			if (currentCount == (this.defaultCounter + 1))
			{
				return (true);
			}
			return (false);
		}

		public void ResetNotSuppressedCounter()
		{
			this.notSuppressedCounter = 0;
		}

		public int IncNotSuppressedCounter()
		{
			this.notSuppressedCounter++;
			return (this.notSuppressedCounter);
		}

		public int DecNotSuppressedCounter()
		{
			this.notSuppressedCounter--;
			return (this.notSuppressedCounter);
		}

		public override string ToString()
		{
			return (this.messageID);
		}
		#endregion

	}
}
