using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Windows;
using WPFExcelReport;

namespace AB50Example
{
    /// <summary>Does the host shell's part: fills the keys AB50 reads, sets it up and shows it.</summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            DataSet database = new DataSet();
            database.ReadXml(Path.Combine(folder, "IntexDB.xml"));
            Dictionary<string, object> dicParamater = new Dictionary<string, object>
            {
                // The queries go through the proxy, so the connection is never opened.
                ["OracleDB"] = new OracleConnection(),
                ["dsParamaters"] = new DataSet(),
                ["proxy"] = new IntexReptServBLClient(database),
                ["Company"] = "HLT",
                ["ExcelFile"] = Path.Combine(folder, "AB50.xls"),
            };
            AB50 document = new AB50();
            document.SetUp(dicParamater);
            new Application().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
