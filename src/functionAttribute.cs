using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Describes the processing of a table class: the texts for reading, parsing, an error and
    /// completion, and the name of its performance counter (empty when none). Nothing reads them
    /// back; they stay in the class's metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class functionAttribute : Attribute
    {
        public functionAttribute(string reading, string parsing, string error, string done, string performanceName)
        {
        }
    }
}
