namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// How the data of an imported table is taken over: Default for tables read from the model
    /// file, FULL for a table that is imported as a whole (the value a new PimsTable starts with).
    /// </summary>
    public enum DataImportAction
    {
        Default = 0,
        FULL = 1,
    }
}
