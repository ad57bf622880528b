// Stand-in for the client of the report service, which runs the project's Oracle SQL on the site's
// database; neither can be had here. It does not run the SQL: it answers from a DataSet of sample
// tables (stubs/IntexDB.xml), by the table the SQL names first and the SQL's parameters.
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        private readonly DataSet dsTables;

        public IntexReptServBLClient(DataSet dsTables)
        {
            this.dsTables = dsTables;
        }

        /// <summary>
        /// Answers with a copy of the rows of the first served table in the SQL's FROM list whose
        /// column that the SQL compares with each parameter equals its value (trimmed), or none
        /// for RowNum&lt;1.
        /// Text comes back as the site's Oracle client hands it over: GB2312 bytes, one Latin-1
        /// character a byte.
        /// </summary>
        public DataSet QueryDataSet(string sql, Dictionary<string, object> parameters)
        {
            DataSet dsAnswer = new DataSet();
            string fromList = Regex.Match(sql, @"\bFROM\b(.*?)(\bWHERE\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
            foreach (string item in fromList.Split(','))
            {
                string tableName = Regex.Replace(item.Trim().Split(' ')[0], @"^INTEX\.", "", RegexOptions.IgnoreCase);
                if (!dsTables.Tables.Contains(tableName)) continue;
                DataTable source = dsTables.Tables[tableName];
                DataTable answer = source.Clone();
                bool noRows = Regex.IsMatch(sql, @"RowNum\s*<\s*1", RegexOptions.IgnoreCase);
                foreach (DataRow dr in source.Rows)
                {
                    bool matches = !noRows;
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        string column = Regex.Match(sql, @"(\w+)\s*=\s*:" + parameter.Key + @"\b").Groups[1].Value;
                        matches = matches && dr[column].ToString().Trim() == parameter.Value.ToString().Trim();
                    }
                    if (matches) answer.ImportRow(dr);
                }
                foreach (DataRow dr in answer.Rows)
                {
                    foreach (DataColumn column in answer.Columns)
                    {
                        if (dr[column] is string text)
                        {
                            dr[column] = Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
                        }
                    }
                }
                answer.AcceptChanges();
                dsAnswer.Tables.Add(answer);
                break;
            }
            return dsAnswer;
        }
    }

    /// <summary>Stand-in for the report-service client that AB50Report declares and does not use.</summary>
    public class ObvezoReptServBLClient
    {
    }
}
