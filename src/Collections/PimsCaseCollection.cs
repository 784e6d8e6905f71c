using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;



namespace Belnelia.SupplyChain.PIMS.PimsModelData.Collections
{
    /// <summary>
    /// Collection of PIMS Cases
    /// </summary>
    public class PimsCaseCollection : List<PimsCase>
    {
        /// <summary>
        /// Returns reference to the PimsCase with matching CaseNumber, null if not found.
        /// </summary>
        /// <param name="Number">CaseNumber to search for</param>
        /// <returns> PimsCase based on search criteria, null if not found</returns>
        public PimsCase GetCaseByNumber(int Number)
        {
            // The scan is linear and returns the first case with the number, even if later cases
            // share it.
            foreach (PimsCase pc in this)
            {
                if (pc.CaseNumber == Number)
                {
                    return pc;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines if PimsCase with specified case number exists in collection
        /// </summary>
        /// <param name="CaseNumber">Case Number to search for.</param>
        /// <returns>True if a case with specified number exists, false otherwise</returns>
        public bool Contains (int CaseNumber)
        {
            // This overload matches by case number only. The inherited Contains(PimsCase) still
            // compares whole objects.
            foreach (PimsCase pc in this)
            {
                if (pc.CaseNumber==CaseNumber)
                    return true;
            }
            return false;
        }
    }
}
