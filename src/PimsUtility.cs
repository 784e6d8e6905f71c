/*
 * Represents a utility tag that owns one balance equation per planning period. GetBalanceEqn first
 * defers to a matching alternate utility tag. Otherwise it builds the per-period equations when
 * NeedGeneration is set and returns the one for the requested period. Clear drops that equation
 * list, and Clone copies the tag's descriptive data and string lists but not the equations.
 */
using System;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    [Serializable]
    public class PimsUtility : PimsTag
    {
        #region Constructors
        public PimsUtility(string name)
            : base(name)
        {

        }

        #endregion

        
        /// <summary>
        /// Empties the list and then releases it, so BalEqns is null afterwards; a later
        /// GetBalanceEqn works only if it rebuilds the list first, because it indexes BalEqns
        /// directly.
        /// </summary>
        public void Clear()
        {
            if (this.BalEqns != null)
            {
                this.BalEqns.Clear();
                this.BalEqns = null;
            }
        }

        #region Clone Functions
        public PimsUtility Clone()
        {
            // The copy gets new string instances for Description, PlantTag and every list entry,
            // while BalEqns is left unset, so the clone has no equations of its own.
            PimsUtility tag = new PimsUtility(this.Name);
            tag.MaterialBalanceType = this.MaterialBalanceType;
            tag.TagType = this.TagType;
            if (this.Description != null)
            {
                tag.Description = String.Copy(this.Description);
            }
            if (this.PlantTag != null)
            {
                tag.PlantTag = String.Copy(this.PlantTag);
            }

            if (this.AltTagList != null && this.AltTagList.Count > 0)
            {
                foreach (string altName in this.AltTagList)
                {
                    tag.AltTagList.Add(String.Copy(altName));
                }
            }

            if ((this.Consumed != null) && (this.Consumed.Count > 0))
            {
                foreach (string consumedName in this.Consumed)
                {
                    tag.Consumed.Add(String.Copy(consumedName));
                }
            }

            if ((this.Produced != null) && (this.Produced.Count > 0))
            {
                foreach (string producedName in this.Produced)
                {
                    tag.Produced.Add(String.Copy(producedName));
                }
            }

            if (this.TagMap != null)
            {
                // Copies exactly four TagMap slots, indexes 0 to 3, by plain assignment.
                tag.TagMap[1] = this.TagMap[1];
                tag.TagMap[0] = this.TagMap[0];
                tag.TagMap[3] = this.TagMap[3];
                tag.TagMap[2] = this.TagMap[2];
            }

            if (this.TableReferenceList != null && this.TableReferenceList.Count > 0)
            {
                foreach (string tableName in this.TableReferenceList)
                {
                    tag.TableReferenceList.Add(String.Copy(tableName));
                }
            }
            return tag;
        }
        #endregion

        #region Balance Equation Functions

        /// <summary>
        /// Lookup or define the blend variable balance constraint
        /// </summary>
        /// <param name="Model">The dataset object for data</param>
        /// <param name="nPer">The period index</param>
        /// <returns>The blend variable balance constraint</returns>
        public XLPEquation GetBalanceEqn(PimsModel Model, int nPer)
        {
            // When this name has an alternate utility tag, the request is forwarded to that tag's
            // utility, and this object's own BalEqns is neither built nor read.
            PimsAltUTag altUTag = Tags.AltUtlTags(Name);
            if (altUTag != null)
            {
                return altUTag.Utility.GetBalanceEqn(Model, nPer);
            }

            if (NeedGeneration)
            {
                // Builds one equation per period in PeriodTagList order, so BalEqns[i] belongs to
                // the i-th period. Each name joins the UTlALL key, this tag's name, the period
                // name and the model name through Model.nameConcat, and each equation takes
                // MaterialBalanceType as its type.
                BalEqns = new List<XLPEquation>(Model.MainModel.Tags.PeriodTagList.Count);
                foreach (PimsPeriod per in Model.MainModel.Tags.PeriodTagList)
                {
                    XLPEquation equn = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.Keys[(int)XLPKeys.UTlALL], Name, per.PeriodName, Model.Name));
                    BalEqns.Add(equn);
                    equn.Type = MaterialBalanceType;
                }
            }
            // An index at or past the period count falls back to the first period: with 3 periods,
            // nPer 5 returns BalEqns[0].
            if (nPer < Model.MainModel.Tags.PeriodTagList.Count)
            {
                return BalEqns[nPer];
            }

            return BalEqns[0];
        }
        #endregion

    }

}
