// Stand-in for the utility library's string helper (DotNetUtil assembly) that encrypts model files
// and connection settings (PimsModelFile.cs SaveEncryptFile / LoadDecryptFile,
// PimsModelSettings.cs). The cipher is not part of this build: EcryptString returns the text
// unchanged, so saved model files stay plain XML (LoadDecryptFile passes text starting with '<'
// through), and DcryptString refuses encrypted input.
// The class sits in Belnelia.SupplyChain.PIMS, a parent of the project's namespace: the global
// namespace DotNetUtil (SystemColumnPosition, BooleanYN) would otherwise hide the type name from
// PimsModelFile.cs and PimsModelSettings.cs.
using System;

namespace Belnelia.SupplyChain.PIMS
{
    public class DotNetUtil
    {
        /// <summary>Returns the text as it is: no encryption is done here.</summary>
        public string EcryptString(string text, string key)
        {
            return text;
        }

        /// <summary>Encrypted model files cannot be read here.</summary>
        public string DcryptString(string text, string key)
        {
            throw new NotSupportedException("Encrypted model files are not supported here; save the model file as plain XML.");
        }
    }
}
