/*
 * Holds the state of one external model variable. Name, PimsName and IsIndependent are fixed when
 * the object is made. Min, Max, Value and Initial have setters, so later code can change them in
 * place on the same instance.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// A variable of an external model: its call name, the PIMS (matrix) name and its bounds,
    /// value and initial value, which BOUNDS may override.
    /// </summary>
    [Serializable()]
    public class PimsExternalModelVariables
    {
        private string m_Name;
        private string m_PimsName;
        private double m_Min;
        private double m_Max;
        private double m_Initial;
        private bool m_IsIndependent;
        private double m_Value;

        /// <summary>
        /// Stores the two names, both bounds, the initial value, the independence flag and the
        /// current value in their fields. Min and max are stored as given, with no check that min
        /// is not above max.
        /// </summary>
        public PimsExternalModelVariables(string type, string name, string pimsName, double min, double max,
                                          double objfn, double initial, bool isIndependent, bool isFixed,
                                          bool isExpanded, double value, bool displayInternalName, int index, int spec)
        {
            m_Name = name;
            m_PimsName = pimsName;
            m_Min = min;
            m_Max = max;
            m_Initial = initial;
            m_IsIndependent = isIndependent;
            m_Value = value;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public string PimsName
        {
            get { return m_PimsName; }
        }

        public bool IsIndependent
        {
            get { return m_IsIndependent; }
        }

        /// <summary>
        /// Min and Max are set one at a time, so a caller changing both can briefly leave Min above
        /// Max.
        /// </summary>
        public double Min
        {
            get { return m_Min; }
            set { m_Min = value; }
        }

        public double Max
        {
            get { return m_Max; }
            set { m_Max = value; }
        }

        /// <summary>
        /// Value is kept apart from Initial, so setting one never changes the other.
        /// </summary>
        public double Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public double Initial
        {
            get { return m_Initial; }
            set { m_Initial = value; }
        }
    }
}
