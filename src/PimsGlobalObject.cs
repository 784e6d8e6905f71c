/*
 * Serves as the base for named model objects, giving each a name, description, plant tag, table
 * reference list and tag collection. Equality and hashing use only the name and the exact runtime
 * type, and Clone makes a deep copy by a binary serialization round trip.
 */
using System;
using System.Collections;
using System.IO;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsGlobalObject: ICloneable
	{
		protected string itemName;
		protected string description;
		protected string plantTag;
		protected ArrayList tableRefList;
		protected PimsTagCollections m_Tags;

		public PimsGlobalObject(string name)
		{
			this.description = "";
			this.itemName = name;
			this.tableRefList = new ArrayList();
			this.m_Tags = new PimsTagCollections();
		}

		#region INTERFACE

		/// <summary>
		/// Serializes the whole reachable object graph to memory and reads it back, so every
		/// referenced object must be marked Serializable or Serialize throws
		/// SerializationException.
		/// </summary>
		public object Clone()
		{
			MemoryStream mem = new MemoryStream();
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			bf.Serialize(mem, this);
			mem.Seek(0, SeekOrigin.Begin);
			PimsGlobalObject obj = (PimsGlobalObject)bf.Deserialize(mem);
			mem.Close();
			return (obj);
		}

		#endregion

		public override string ToString()
		{
			return (this.itemName);
		}

		public override bool Equals(object obj)
		{
			if (obj == null || this.GetType() != obj.GetType())
				return false;

			PimsGlobalObject p = (PimsGlobalObject)obj;
			return (this.itemName == p.itemName);
		}
		/// <summary>
		/// Hashes the name only, so Name must be non-null here, and renaming an object held in a
		/// hashed collection leaves it under its old hash.
		/// </summary>
		public override int GetHashCode()
		{
			return itemName.GetHashCode();
		}

		#region INTERFACE

		public string Name
		{
			get
			{
				return (this.itemName);
			}
			set
			{
				this.itemName = value;
			}
		}
	
		public string Description
		{
			get
			{
				return (this.description);
			}
			set
			{
				this.description = value;
			}
		}
	
		public ArrayList TableReferenceList
		{
			get
			{
				return (this.tableRefList);
			}
		}
	
		public string PlantTag
		{
			get
			{
				return (this.plantTag);
			}
			set
			{
				this.plantTag = value;
			}
		}
	
		public PimsTagCollections Tags
		{
			get
			{
				return (this.m_Tags);
			}
			set
			{
				this.m_Tags = value;
			}
		}
		#endregion
	}
}
