using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    /// <summary>Base of the Excel reports: the agent that fills the workbook and the data it is filled from.</summary>
    public class BaseReport
    {
        public ExcelAgent exAgent;
        public DataSet dsSource;

        public BaseReport() { }

        public BaseReport(Dictionary<string, object> dicParamater) { }

        /// <summary>The last length characters of str, or all of it when it is shorter.</summary>
        public string Right(string str, int length)
        {
            return str.Length <= length ? str : str.Substring(str.Length - length);
        }
    }
}
