/*
 * Gives typed access to table submodels kept in the inherited list and hash, by position or by
 * name; each setter swaps the entry in both stores together.
 */
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsSubmodelCollection : PimsTableCollection
    {
        public PimsTableSubmodel this[int index]
        {
            get { return (PimsTableSubmodel)list[index]; }
            set
            {
                PimsTableSubmodel subModel = (PimsTableSubmodel)list[index];
                hash.Remove(subModel.TableName);
                hash.Add(value.TableName, value);
                list[index] = value;
            }
        }

        public PimsTableSubmodel this[string tableName]
        {
            get { return (PimsTableSubmodel)hash[tableName]; }
            set
            {
                PimsTableSubmodel subModel = (PimsTableSubmodel)hash[tableName];
                int index = list.IndexOf(subModel);

				// The replacement is keyed by the name passed in, not by its own TableName.
				hash[tableName] = value;
				list[index] = value;
            }
        }

        public override bool Validate()
        {
            // No checks are made, so validation always succeeds.
            return true;
        }
    }
}
