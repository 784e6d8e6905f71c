using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Connection information of the input database, mirrored from the DbInfo* settings.
    /// </summary>
    [Serializable()]
    public class PimsDbInfoInputDatabase
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string DataSource { get; set; }
        public string Database { get; set; }
        public DatabaseType DatabaseType { get; set; }
        public bool TrustedConnection { get; set; }
    }
}
