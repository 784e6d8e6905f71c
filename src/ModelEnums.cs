/*
 * Declares the enumerations shared by the model data types, each member with an explicit integer
 * value so its number stays fixed whatever order members are listed in. Two are marked as flags
 * and their members combine bitwise, while the rest hold one member at a time.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Values are negative and skip -2 and -3, so casting either of those to this type gives an
    /// unnamed value rather than a member.
    /// </summary>
    public enum ABMLCorrelationType
    {
        None = -1,
        Forward = -4,
        Backward = -5,
        BV = -6,
        SecondOrder = -7,
    }

    public enum BlendType
    {
        None = 0,
        Specification = 1,
        Formula = 2,
    }

    /// <summary>
    /// Zero is the uninitialized member, so a default field of this type reads as SQL_UNITIALIZED.
    /// </summary>
    public enum DatabaseSQL
    {
        SQL_UNITIALIZED = 0,
        SQL_NONE = 1,
        SQL_ACCESS = 2,
        SQL_SQL_SERVER = 3,
        SQL_ORACLE = 4,
        SQL_UNKNOWN = 5,
    }

    public enum DatabaseType
    {
        ADO_NOT = 0,
        ADO_Access = 1,
        ADO_UserDSN = 2,
        ADO_SystemDSN = 3,
        ADO_FileDSN = 4,
        ADO_SQLServer = 5,
        ADO_Oracle = 6,
        ADO_PimsEE = 7,
        ADO_SQLServerOleDriver = 8,
        ADO_Oracle_OracleDrv = 9,
    }

    public enum GroupType
    {
        Unknown = 0,
        Material = 1,
        Utility = 2,
    }

    public enum GroupUsage
    {
        Unknown = 0,
        Buy = 1,
        Sell = 2,
        UtilBuy = 3,
        UtilSel = 4,
        PInv = 5,
        BlnSpec = 6,
        DInv = 7,
        Supply = 8,
        GSupply = 9,
        Demand = 10,
    }

    public enum MaterialArea
    {
        BuySell = 0,
        Blending = 1,
        Submodels = 2,
        Check = 3,
    }

    /// <summary>
    /// Each member is a distinct power of two, so purchased and blended together is 1 | 4 = 5, and
    /// each bit can be tested with HasFlag.
    /// </summary>
    [Flags]
    public enum MaterialType
    {
        Purchased = 1,
        Sold = 2,
        Blended = 4,
        Crude = 8,
        Submodel = 16,
        Inventoried = 32,
        TransferredIn = 64,
    }

    /// <summary>
    /// Produced | Consumed gives 3, with both bits set.
    /// </summary>
    [Flags]
    public enum MaterialUsage
    {
        Produced = 1,
        Consumed = 2,
    }

    public enum PimsModelTableType
    {
        Null = 0,
        General = 1,
        Assay = 2,
        Blending = 3,
        Distillation = 4,
        Miscellaneous = 5,
        Recursion = 6,
        SXXX = 7,
        SupplyDemand = 8,
        Submodel = 9,
        PPIMS = 10,
        MPIMS = 11,
        SX = 12,
        MBO = 13,
        ShorcutDistillation = 14,
    }

    public enum PimsModelType
    {
        PIMS = 0,
        PPIMS = 1,
        MPIMS = 2,
        XPIMS = 3,
    }
}
