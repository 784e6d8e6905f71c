using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// An external model block (for example a hybrid model, type 110) registered in the tags.
    /// </summary>
    [Serializable()]
    public class PimsExternalModelBlocks
    {
        private string m_Name;
        private int m_Type;
        private bool m_IsSuppressed;

        public PimsExternalModelBlocks(string name, string path, int type, bool suppressed)
        {
            m_Name = name;
            m_Type = type;
            m_IsSuppressed = suppressed;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public int Type
        {
            get { return m_Type; }
        }

        public bool IsSuppressed
        {
            get { return m_IsSuppressed; }
        }
    }
}
