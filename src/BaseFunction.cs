using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Text;

namespace WPFExcelReport
{
    /// <summary>
    /// Base of the report data classes: runs queries through the report service and merges their
    /// answers into the caller's DataSet.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet dsResult = new DataSet();
        public ExcelAgent exAgent;

        public BaseFunction() { }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        /// <summary>Hands the command's SQL and parameters to the report service and returns its answer.</summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in command.Parameters)
            {
                parameters[parameter.ParameterName] = parameter.Value;
            }
            return proxy.QueryDataSet(command.CommandText, parameters);
        }

        /// <summary>
        /// Merges the table's columns and rows into dsTarget's table of the same name, so tables
        /// that grids are bound to stay the same instances.
        /// </summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
        {
            dsTarget.Merge(dtSource, false, MissingSchemaAction.Add);
            return dsTarget;
        }

        public void DivideBy100(DataTable dtSource, Queue columns)
        {
            foreach (DataRow dr in dtSource.Rows)
            {
                foreach (string column in columns)
                {
                    if (dr[column] != DBNull.Value)
                    {
                        dr[column] = Convert.ToDecimal(dr[column]) / 100;
                    }
                }
            }
        }

        /// <summary>
        /// The text kept in TXTIND for a kind ("AB3" order comments, "ABP" position remarks) and a
        /// key, its lines joined by newlines; "" when there is none.
        /// </summary>
        public string GetCommentsFromTXTIND(string kind, string key)
        {
            OracleCommand command = OracleDB.CreateCommand();
            command.CommandText = "SELECT TXTITXT FROM INTEX.TXTIND WHERE TXTISIND = :TXTISIND AND TXTIIND = :TXTIIND ORDER BY TXTIPOS";
            command.Parameters.Add("TXTISIND", OracleType.NVarChar).Value = kind;
            command.Parameters.Add("TXTIIND", OracleType.NVarChar).Value = key;
            List<string> lines = new List<string>();
            DataSet dsText = Connect2Proxy(command);
            if (dsText.Tables.Count > 0)
            {
                foreach (DataRow dr in dsText.Tables[0].Rows)
                {
                    // The database hands GB2312 text back one Latin-1 character a byte.
                    byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["TXTITXT"].ToString().Trim());
                    lines.Add(Encoding.GetEncoding("gb2312").GetString(bytes));
                }
            }
            return string.Join("\n", lines);
        }
    }
}
