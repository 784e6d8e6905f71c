using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Describes the processing of a table class: the texts for reading, parsing, an error and
    /// completion, and the name of its performance counter (empty when none).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class functionAttribute : Attribute
    {
        private readonly string m_Reading, m_Parsing, m_Error, m_Done, m_PerformanceName;

        public functionAttribute(string reading, string parsing, string error, string done, string performanceName)
        {
            m_Reading = reading;
            m_Parsing = parsing;
            m_Error = error;
            m_Done = done;
            m_PerformanceName = performanceName;
        }
    }
}
