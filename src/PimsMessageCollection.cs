/*
 * Holds PimsMessage objects in insertion order in an ArrayList, with a Hashtable of
 * PimsWarningCounter objects keyed by message ID beside it. Add appends the message and bumps the
 * counter for its ID, creating the counter on first use. GetCounter creates counters the same way
 * without adding a message. The indexer, removal, insertion, clearing and enumeration work only on
 * the ordered list and leave the counters as they are.
 */
using System;
using System.Collections;


namespace Belnelia.SupplyChain.PIMS.PimsModelData {

	public class PimsMessageCollection : IEnumerable {

		/// <summary>
		/// Maps each MessageID to its PimsWarningCounter; within this class entries are added by
		/// Add and GetCounter and never removed.
		/// </summary>
		public Hashtable hash;

		private ArrayList list;

		public PimsMessageCollection() {
			list = new ArrayList();
			hash = new Hashtable();

		}
		public bool IsReadOnly {
			get {
				return this.list.IsReadOnly;
			}
		}

		public PimsMessage this[int index] {
			get {
					return (PimsMessage)list[index];
			}
			set {
				PimsMessage temp = (PimsMessage)list[index];

				list[index] = value;
			}
		}

		public void RemoveAt(int index) {
			PimsMessage temp = (PimsMessage)list[index];
			
			list.RemoveAt(index);
		}
		
		public void Insert(int index, PimsMessage message) {
			list.Insert(index, message);
		}
		
		public void Remove(PimsMessage message) {
			list.Remove(message);
		}
		
		public bool Contains(PimsMessage message) {
			return list.Contains(message);
		}

		/// <summary>
		/// True once a counter exists for the ID, which a GetCounter call alone can cause even when
		/// no such message is in the list.
		/// </summary>
		public bool Contains(string messageID) {
			return hash.ContainsKey(messageID);
		}
		
		public void Clear() {
			list.Clear();
		}
		
		public int IndexOf(PimsMessage message) {
			return list.IndexOf(message);
		}

		/// <summary>
		/// Two adds with the same MessageID find the same counter, so IncCount runs on it twice;
		/// the returned value is the new message's list index from ArrayList.Add.
		/// </summary>
		public int Add(PimsMessage message) {
			PimsWarningCounter counter = (PimsWarningCounter)hash[message.MessageID];
			if(counter==null) {
				counter=new PimsWarningCounter(message.MessageID);
				hash.Add(message.MessageID, counter);
			}
			counter.IncCount();
			return list.Add(message);
		}

		/// <summary>
		/// Same lookup-or-create step as Add but without incrementing, so asking for an unseen ID
		/// registers a fresh counter for it.
		/// </summary>
		public PimsWarningCounter GetCounter(string messageID) {
			PimsWarningCounter counter = (PimsWarningCounter)hash[messageID];
			if(counter==null) {
				counter=new PimsWarningCounter(messageID);
				hash.Add(messageID, counter);
			}
			return counter;
		}

		public bool IsFixedSize {
			get {
				return list.IsFixedSize;
			}
		}

		public bool IsSynchronized {
			get {
				return list.IsSynchronized;
			}
		}

		public int Count {
			get {
				return list.Count;
			}
		}
		
		public void CopyTo(Array array, int index) {
			list.CopyTo(array, index);
		}

		public object SyncRoot {
			get {
				return list.SyncRoot;
			}
		}

		public IEnumerator GetEnumerator() {
			return list.GetEnumerator();
		}

		public void RemoveDisabledTags() {
		}
	}
}
