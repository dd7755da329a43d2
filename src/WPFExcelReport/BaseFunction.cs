using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    /// <summary>
    /// Base of the data classes: the Oracle connection that builds their commands, the report-server proxy that
    /// runs them, and, when built with the settings dictionary, an Excel agent for the reports.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public global::IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet dsResult;
        public ExcelAgent exAgent;

        public BaseFunction() { }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        /// <summary>Sends the command's SQL and its parameters' values to the report server and returns its result.</summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in command.Parameters)
                parameters[parameter.ParameterName] = parameter.Value;
            return proxy.GetDataSet(command.CommandText, parameters);
        }
    }
}
