/*
 * Provides two static lookups used around a PIMS model. GetPimsVersionFromPimx decrypts the
 * model's PimsModel.pimx file into an XML string and scans it for the first node named VERSION,
 * returning that node's text or an empty string. GetValidationreportTitle maps a five-digit
 * validation report group code to a fixed section title.
 */
using System;
using System.IO;
using System.Xml;
using Belnelia.SupplyChain.PIMS.PimsModelData;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Util
{
    public static class Helper
    {
        /// <summary>
        /// Gets the pims version.
        /// </summary>
        /// <param name="pimsModel">The pims model.</param>
        /// <returns></returns>
        public static string GetPimsVersionFromPimx(PimsModel pimsModel)
        {
            // The file name is appended with no separator, so FullModelPath must already end with
            // a directory separator for the path to point inside the model folder.
            var fullModelPath = pimsModel.FullModelPath;
            var pimxPath = fullModelPath + "PimsModel.pimx";
            if (File.Exists(pimxPath))
            {
                string line = string.Empty;
                PimsModelFile pimsModelFile = null;
                StringReader stringReader = null;
                XmlReader reader = null;
                try
                {
                    pimsModelFile = new PimsModelFile(pimxPath);
                    // The whole decrypted content comes back through the out parameter line, which
                    // is then parsed as XML from memory rather than from disk.
                    pimsModelFile.LoadDecryptFile(pimxPath, out line, "<PIMX_DECRYPTION_KEY>");
                    stringReader = new StringReader(line);
                    reader = XmlReader.Create(stringReader);

                    while (reader.Read())
                    {
                        //Version:
                        string nodeName = reader.Name;
                        // Names are compared after upper-casing, so Version, version and VERSION
                        // all match, and the first match in document order wins.
                        if (nodeName.ToUpper() == "VERSION")
                        {
                            // Advances from the element to its first child node, whose Value is
                            // the version text; for example, <Version>X</Version> gives X.
                            reader.Read();
                            return reader.Value;
                        }
                    }
                }
                finally
                {
                    // Runs on the early return and on exceptions alike; errors from decryption or
                    // XML parsing are not caught here and reach the caller.
                    if (stringReader != null)
                    {
                        stringReader.Close();
                    }
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            // Reached when the file does not exist or the XML holds no VERSION node.
            return string.Empty;
        }

        /// <summary>
        /// Gets the validationreport title.
        /// </summary>
        /// <param name="groupOrder">The group order.</param>
        /// <returns></returns>
        public static string GetValidationreportTitle(string groupOrder)
        {
            
            // Matching is exact: a code must be the five characters listed, so any other value,
            // including null, falls to the default empty title. For example, "95500" gives
            // "Bounds".
            switch (groupOrder)
            {
                case "00000":
                      return "Error Summary";
                case "10000":
                      return "Non-Default Setting Report";
                case "20000":
                      return "Table PERIODS";
                case "30000":
                      return "Table PINV";
                case "40000":
                      return "Recursion Report";
                case "50000":
                      return "Recursed Property Range Report";
                case "60000":
                      return "Material Purchases Report";
                case "70000":
                      return "Product Sales Report";
                case "80000":
                      return "Utility Purchase Report";
                case "90000":
                      return "Utility Sales Report";
                case "91000":
                      return "Stream Disposition Map";
                case "92000":
                      return "Utilities Disposition Map";
                case "93000":
                      return "Blend Component Inspection Tables";
                case "94000":
                      return "Product Specifications";
                case "95000":
                      return "Blend Component Bonuses";
                case "95500":
                      return "Bounds";
                case "96000":
                      return "Interaction Blending Table";
                case "97000":
                      return "Target Blending Table";
                case "98000":
                      return "Product Blend Options and Specifications";
                case "99000":
                      return "Formula Blends";
                case "99100":
                      return "Plant Capacities";
                case "99200":
                      return "Submodel Tables";
                case "99300":
                      return "Miscellaneous Tables";
                case "99400":
                      return "Error Summary Continuation";
                default:
                      return "";
            }
        }
    
    }

}
