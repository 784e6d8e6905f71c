namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Options of the ExternalModels section of the model file.
    /// </summary>
    public class PimsExternalModel
    {
        public bool Expanded { get; set; }
        public bool InputOutputMap { get; set; }
        public string PerturbationSize { get; set; }
        public string DataType { get; set; }
    }
}
