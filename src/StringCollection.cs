/*
 * Keeps an ordered list of strings, read and written by index or through Value, which treats
 * element 0 as the single value returned by the implicit string conversion. Reads outside the
 * range give null, writes past the end grow the list, and LoadSet replaces all contents.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// This object creates a string vector.  The objects are passed by value rather than by reference.
	/// </summary>
	public class StringCollection : IEnumerable
	{
		private ArrayList stringList;

		public StringCollection()
		{
			stringList = new ArrayList(2);
		}

		public void Add(string s)
		{
			this.stringList.Add(s);
		}

		public void LoadSet(string[] flds)
		{
			stringList.Clear();
			foreach (string s in flds)
				stringList.Add(s);
		}

		public void LoadSet(ArrayList flds)
		{
			stringList.Clear();
			foreach (string s in flds)
				stringList.Add(s);
		}

		public int Count
		{
			get
			{
				return stringList.Count;
			}
		}

		public bool Contains(string s)
		{
			return stringList.Contains(s);
		}

		public string this[int ielem]
		{
			get
			{
				// Out-of-range reads, negative included, return null instead of throwing.
				if (ielem >= 0 && ielem < stringList.Count)
					return (string)stringList[ielem];
				else
					return null;
			}

			set
			{
				if (ielem >= stringList.Count)
				{
					// Pads with nulls up to the target slot: with Count 2, setting index 4 adds
					// null at 2 and 3, then the value at 4.
					for (int i = stringList.Count; i < ielem; i++)
						stringList.Add(null);
					stringList.Add(value);
				}
				else
                    stringList[ielem] = value;
			}
		}

		public string Value
		{
			get
			{
                if (stringList.Count > 0)
					return (string)stringList[0];
				else
					return null;
			}

			set
			{
                if (stringList.Count > 0)
					stringList[0] = value;
				else
					stringList.Add(value);
			}
		}

		static public implicit  operator string (StringCollection sc)
		{
			return sc.Value;
		}

		public void Clear()
		{
			stringList.Clear();
		}

		/// <summary>
		/// The new list shares the same immutable strings, so later changes to either collection
		/// don't reach the other.
		/// </summary>
		public StringCollection Copy()
		{
			StringCollection sCopy = new StringCollection();
			foreach (string s in stringList)
				sCopy.Add(s);

			return sCopy;
		}	
		
		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return this.stringList.GetEnumerator();
		}

		#endregion
	}
}
