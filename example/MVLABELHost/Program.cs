using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Windows;

namespace MVLABELHost
{
    /// <summary>Does what the host shell does: fills the dictionary that SetUp reads, sets the screen up and shows it.</summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection() },
                { "proxy", new IntexReptServBLClient() },
                { "DocType", "MVLABEL" },
                { "Company", "00" },
                { "ExcelFile", @"MVT\MVTStandard.xls" },
            };
            MVLABEL.MVLABEL screen = new MVLABEL.MVLABEL();
            screen.SetUp(dicParamater);
            new Application().Run(new Window { Title = screen.Name, Content = screen });
        }
    }
}
