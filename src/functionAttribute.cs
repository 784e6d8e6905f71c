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
        public functionAttribute(string reading, string parsing, string error, string done, string performanceName)
        {
            Reading = reading;
            Parsing = parsing;
            Error = error;
            Done = done;
            PerformanceName = performanceName;
        }

        public string Reading { get; }
        public string Parsing { get; }
        public string Error { get; }
        public string Done { get; }
        public string PerformanceName { get; }
    }
}
