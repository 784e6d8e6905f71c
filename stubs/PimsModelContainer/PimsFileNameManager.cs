// Stand-in for the model container's file-name builder (PimsModelContainer assembly): the names of
// the per-case files a model writes beside itself. Callers put the model folder in front
// (PimsModel.PropertyCalc.cs ReadSolutionFilFile, PimsModel.ScdClosedForm.cs WriteExceptionLog). Case 0, the base
// case, has the plain name; any other case has its number after the base name.
namespace BelneLia.Psc.PimsModelContainer
{
    public static class PimsFileNameManager
    {
        /// <summary>The binary marginals (solution .FIL) file of a case.</summary>
        public static string GetMarginalSolutionFilFileName(int caseNumber)
        {
            return CaseFileName("MARGINALS", caseNumber, ".FIL");
        }

        /// <summary>The log that matrix-generation exceptions of a case are written to.</summary>
        public static string GetXLPMGErrorsFileName(int caseNumber)
        {
            return CaseFileName("XLPMGERRORS", caseNumber, ".LOG");
        }

        private static string CaseFileName(string baseName, int caseNumber, string extension)
        {
            return caseNumber == 0 ? baseName + extension : baseName + caseNumber + extension;
        }
    }
}
