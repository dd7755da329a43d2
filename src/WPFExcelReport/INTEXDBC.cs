using System.Data.OracleClient;

namespace INTEX.DataBase.Tools
{
    /// <summary>A module's database access: the Oracle connection and the report-server proxy that runs its SQL.</summary>
    public class INTEXDBC
    {
        public OracleConnection OracleDB;
        public global::IntexReptServBLClient proxy;

        public INTEXDBC(OracleConnection OracleDB, global::IntexReptServBLClient proxy)
        {
            this.OracleDB = OracleDB;
            this.proxy = proxy;
        }
    }
}
