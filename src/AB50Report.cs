/*
 * Builds an Excel report for one order from an inherited data set through the inherited exAgent.
 * The constructor reads the order keys, company code and template file name from the parameter
 * dictionary. GetAB50Report opens the template, creates a sheet named after the order, and writes
 * the print date and page number. It then fills the header cells from table ABKOPF through
 * FillInOrderHead and the position cells from ABPOS through FillInOrderPos, and finally saves and
 * closes the workbook. Cells are addressed by name, and the shared CellName and CellValue fields
 * are overwritten before every single write.
 */
using System;
using System.Collections.Generic;
using ReflectionStudio.Core.Events;
using System.Data;
using System.Diagnostics;
using System.IO.Ports;
using System.Data.OracleClient;
using System.Collections;

namespace WPFExcelReport
{
    /// <summary>
    /// Report class whose cell writes go through the exAgent and dsSource members inherited from
    /// BaseReport.
    /// </summary>
    class AB50Report : BaseReport
    {
        public OracleCommand orlReadCommand = new OracleCommand();
        public OracleConnection OracleDB;
        public DataSet setUI = new DataSet();
        public ObvezoReptServBLClient proxy;
        private Dictionary<string, object> dicParamater;
        public DataSet dsResult;

        /// <summary>
        /// Scratch fields reused for every SetCellValue call, so after a fill they hold only the
        /// last cell written.
        /// </summary>
        private string CellName = "";
        private string CellValue = "";
        private string ABPAUFKRS;
        private string ABPAUFLFD;
        private string DocType;
        private string strCompany;
        private string strExcelFile;

        #region "%= .ctor .普通的构造函数 =%"
        //无参构造函数 
		public AB50Report(){}
		/// <summary>
		/// The same dictionary is handed to the base constructor before the fields below are read
		/// from it.
		/// </summary>
		public AB50Report(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            // Every key used here must be present, otherwise the indexer throws before any report
            // work starts.
            this.ABPAUFKRS = dicParamater["ABPAUFKRS"].ToString().Trim();
            this.ABPAUFLFD = dicParamater["ABPAUFLFD"].ToString().Trim();
            this.DocType = dicParamater["DocType"].ToString().Trim();
            this.strCompany = dicParamater["Company"].ToString().Trim();
            this.strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
        }
        #endregion

        #region "%= Techniques .普通的构造函数 =%"
        #region "%= 幫單頭部分賦值 =%"
        /// <summary>
        /// Writes the fixed cells STAFF, TEL, FAX and REMARK. Every row writes the same four names,
        /// so with several rows the last row wins, and an empty table leaves the cells untouched.
        /// Any exception, such as a missing column, is logged and swallowed, so the header stops
        /// part way while the report still goes on.
        /// </summary>
        private void FillInOrderHead(DataTable dtSource)
        {
            try
            {
                foreach (DataRow dr in dtSource.Rows)
                {
                    this.CellName = "STAFF";
                    this.CellValue = dr["HRNNAME"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = "TEL";
                    this.CellValue = dr["HRDTELH"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = "FAX";
                    this.CellValue = dr["HRDFAX"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = "REMARK";
                    // All line feeds and all spaces are removed, not only the outer ones, so "Ship
                    // by sea" becomes "Shipbysea". Carriage returns are not removed.
                    this.CellValue = dr["COMMENTS"].ToString().Replace("\n", "").Replace(" ", "");
                    this.exAgent.SetCellValue(CellName, CellValue);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
        #endregion
        #region "%= 幫單身部分賦值 =%"
        /// <summary>
        /// Writes one block of named cells per position row, each name given a two-digit row
        /// suffix, for example ORDER01 and YARN01 for the first row. An exception on any row stops
        /// the remaining rows, while cells already written stay filled.
        /// </summary>
        private void FillInOrderPos(DataTable dtSource)
        {
            try
            {
                string orderName = "ORDER";
                string colorName = "YARN";
                string quantityName = "QUANTITY";
                string batchName = "BATCH";
                string descName = "DESCRIPTION";
                string compositionName = "COMPOSITION";
                string colorDescName = "COLOR";
                string factoryName = "FACTORY";
                string greigeName = "GREIGE";
                string usedName = "USED";
                string commentName = "COMMENTS";
                string priceName = "PRICE";
                string SPPARTName = "SPPART";

                int cnt = 0;
                string strRownum = "00";
                foreach (DataRow dr in dtSource.Rows)
                {
                    cnt += 1;
                    // Right cuts "00" plus the count to two characters. Keeping the last two, row
                    // 3 gives "003" -> "03" and row 12 gives "0012" -> "12", while row 100 gives
                    // "00100" -> "00".
                    strRownum = Right("00" + cnt.ToString(), 2);
                    this.CellName = orderName + strRownum;
                    // The order number joins ABPAUFKRS, FLFD and FPOS with hyphens, untrimmed, for
                    // example "AB-123-1".
                    this.CellValue = dr["ABPAUFKRS"].ToString() + "-" + dr["FLFD"].ToString() + "-" + dr["FPOS"].ToString();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = colorName + strRownum;
                    // Article, colour and variant are trimmed and joined with slashes.
                    this.CellValue = dr["ABPART"].ToString().Trim() + "/" + dr["ABPFARBE"].ToString().Trim() + "/" + dr["ABPVAR"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = quantityName + strRownum;
                    // Quantity, batch, composition and factory are written untrimmed, unlike most
                    // other cells.
                    this.CellValue = dr["WEI"].ToString();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = batchName + strRownum;
                    this.CellValue = dr["ABPLTVORL"].ToString();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = descName + strRownum;
                    this.CellValue = dr["GSGARNBEZ"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = compositionName + strRownum;
                    this.CellValue = dr["COMPONENT"].ToString();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = colorDescName + strRownum;
                    this.CellValue = dr["GSCBEZ"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = factoryName + strRownum;
                    this.CellValue = dr["FACTORY"].ToString();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = greigeName + strRownum;
                    this.CellValue = dr["FABRIC"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = usedName + strRownum;
                    this.CellValue = dr["USAGE"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = commentName + strRownum;
                    this.CellValue = dr["REMARK"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = priceName + strRownum;
                    this.CellValue = dr["PRICE"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = SPPARTName + strRownum;
                    this.CellValue = dr["SPPART"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    // The three date cells use their column name as the cell name prefix.
                    this.CellName = "ABPNEUDAT"+ strRownum;
                    this.CellValue = dr["ABPNEUDAT"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = "ABPSTARTDAT" + strRownum;
                    this.CellValue = dr["ABPSTARTDAT"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);

                    this.CellName = "ABPENDDAT" + strRownum;
                    this.CellValue = dr["ABPENDDAT"].ToString().Trim();
                    this.exAgent.SetCellValue(CellName, CellValue);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
        #endregion

        #region "%= Excel 輸出 =%"
        /// <summary>
        /// Only the "EXCEL" file type fills a report. Any other value skips the switch and goes
        /// straight to the save and close at the end.
        /// </summary>
        public void GetAB50Report(string fileType)
        {
            string strCellValue = "";
            string strReportFile = "";
            string strSheetName = "";
            string strArticle = "Yarn";
            string fileName = "";
            switch (fileType)
            {
                case "EXCEL":
                    fileName = "C:\\obvezo.w\\Report\\" + this.strExcelFile;
                    // This assignment replaces the path built on the line above, so Open receives
                    // strExcelFile exactly as passed in.
                    fileName = this.strExcelFile;
                    this.exAgent.Open(fileName);
                    this.exAgent.Company = this.strCompany;
                    this.exAgent.strExcelFile = this.strExcelFile;

                    // The output path is built from the order keys. ABPAUFKRS "AB" and ABPAUFLFD
                    // "123" give C:\obvezo.w\Report\AB123.xls and the sheet name "AB_123".
                    strReportFile = "C:\\obvezo.w\\Report\\" + this.ABPAUFKRS + this.ABPAUFLFD + ".xls";
                    strSheetName = this.ABPAUFKRS +"_"+ this.ABPAUFLFD;
                    this.exAgent.CreateNewSheet(strReportFile, strArticle, strSheetName, "", "");

                    #region "%= 項目分類單（單頭）=%"
                    #region "% 列印日期 %"
                    this.CellName = "PRINTDATE";
                    // Year, month and day are joined without separators, month and day padded to
                    // two digits, so 5 March 2024 becomes "20240305".
                    strCellValue = DateTime.Today.Year.ToString() + DateTime.Today.Month.ToString("00") + DateTime.Today.Day.ToString("00");
                    this.exAgent.SetCellValue(CellName, strCellValue);
                    #endregion

                    #region "% 自動換頁 %"
                    // The page number is always written as "1".
                    this.CellName = "PageNum";
                    strCellValue = "1";
                    this.exAgent.SetCellValue(CellName, strCellValue);
                    #endregion

                    //單頭
                    FillInOrderHead(this.dsSource.Tables["ABKOPF"]);

                    //單身
                    FillInOrderPos(this.dsSource.Tables["ABPOS"]);
                    #endregion
                    break;
            }

            #region "%= DataBase Close =%"
            // Runs after the switch for every fileType whenever exAgent is set.
            if (this.exAgent != null)
            {
                if (this.strCompany == "HLT")
                {

                }
                else
                {

                }
                // Save comes before Close so the filled sheet is written before the workbook is
                // released.
                this.exAgent.Save("");
                this.exAgent.Close();
            }
            #endregion
        }
        #endregion
        #endregion
    }
}
