/*
 * Tests of the AB50 data steps and its Excel export, run against the sample tables that
 * IntexReptServBLClient serves from IntexDB.xml in the output folder. Each test gives a fresh
 * AB50Data the shared connection and proxy, picks an order-list row by its three keys, then
 * replays the screen's steps on it and checks the columns written into that row and the tables
 * returned. The export test then reads the written workbook back with NPOI and compares the cells
 * the template's defined names point to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class AB50Tests
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Never opened: it only creates commands, whose SQL and parameters Connect2Proxy hands to
        /// the proxy.
        /// </summary>
        private readonly OracleConnection oracleDB = new OracleConnection();
        private readonly IntexReptServBLClient proxy;

        public AB50Tests()
        {
            DataSet database = new DataSet();
            // The XML must be copied beside the test assembly, or every test fails here in the
            // constructor.
            database.ReadXml(Path.Combine(Folder, "IntexDB.xml"));
            proxy = new IntexReptServBLClient(database);
        }

        /// <summary>
        /// The test sets both fields on every instance it uses, including the one built from
        /// dicParamater.
        /// </summary>
        private AB50Data NewData(AB50Data data)
        {
            data.OracleDB = oracleDB;
            data.proxy = proxy;
            return data;
        }

        // A row of the order list, as AB50.Window_Loaded reads it through the report service.
        private DataRow OrderListRow(AB50Data data, string aufkrs, string auflfd, string aufpos)
        {
            OracleCommand command = oracleDB.CreateCommand();
            // The command has no parameters, so the stub filters nothing and returns every ABPOS
            // row; the literal ABPAUFART='GP' condition is not applied.
            command.CommandText = "SELECT ABPAUFKRS, ABPAUFLFD, ABPAUFPOS FROM INTEX.ABPOS WHERE ABPAUFART='GP'";
            // Single throws when the three keys match no row or more than one, so duplicate sample
            // rows fail the lookup.
            return data.Connect2Proxy(command).Tables[0].Rows.Cast<DataRow>()
                .Single(dr => dr["ABPAUFKRS"].ToString() == aufkrs && dr["ABPAUFLFD"].ToString() == auflfd && dr["ABPAUFPOS"].ToString() == aufpos);
        }

        // The steps of AB50.MainDataGrid_SelectionChanged and LoadComments.
        private DataSet Select(AB50Data data, DataSet setUI, DataRow dwABPOS)
        {
            // Each step takes the set and returns it, and the next step works on the returned set.
            setUI = data.GetABFOLGE(setUI, dwABPOS);
            setUI = data.GetABAUFM(setUI, dwABPOS);
            // For D1, 0001, 001 the order key is "D10001" (kind AB3) and the position key is
            // "D10001001" (kind ABP).
            string docNO = dwABPOS["ABPAUFKRS"].ToString() + dwABPOS["ABPAUFLFD"].ToString();
            dwABPOS["COMMENTS"] = data.GetCommentsFromTXTIND("AB3", docNO);
            dwABPOS["REMARK"] = data.GetCommentsFromTXTIND("ABP", docNO + dwABPOS["ABPAUFPOS"].ToString());
            return data.GetGAAUF(setUI, dwABPOS);
        }

        [Fact]
        public void SelectingAPositionShowsItsDyeHouseUsageCommentsAndAllocation()
        {
            // Its usage rows link to positions numbered other than 001 and are found by its own 001.
            AB50Data data = NewData(new AB50Data());
            DataRow row = OrderListRow(data, "D1", "0001", "001");

            DataSet setUI = Select(data, new DataSet(), row);

            Assert.Equal("华美染纱厂", row["FACTORY"]);
            Assert.Equal("纬纱经纱", row["USAGE"]);
            Assert.Equal("Y100-01-1Y200-05-2", row["FABRIC"]);
            // The two TXTIND lines come back trimmed, decoded and joined by "\n".
            Assert.Equal("请按期交货\n色牢度四级以上", row["COMMENTS"]);
            Assert.Equal("先染浅色", row["REMARK"]);
            DataTable gaauf = setUI.Tables["GAAUF"];
            Assert.Equal(new[] { "Y100", "Y200" }, gaauf.Rows.Cast<DataRow>().Select(dr => dr["GAART"].ToString()));
            // The expected values are decimals boxed as objects, so the columns must hold decimal
            // values; a double 80 would not be equal.
            Assert.Equal(80m, gaauf.Rows[0]["GAKG1"]);
            Assert.Equal(79.5m, gaauf.Rows[0]["GAKG3"]);
        }

        [Fact]
        public void FabricUsageTakesTheLinkedPositionsEntriesAndSkipsOtherCodes()
        {
            // 002 has a G row (its linked fabric has an R row and a K row with its own R row) and
            // an S row, which adds nothing; 001's R and K rows are checked in the test above.
            AB50Data data = NewData(new AB50Data());
            DataRow row = OrderListRow(data, "D1", "0001", "002");

            data.GetABAUFM(new DataSet(), row);

            Assert.Equal("纬纱经纱", row["USAGE"]);
            Assert.Equal("Y300-03-1Y400-04-3", row["FABRIC"]);
        }

        [Fact]
        public void AllocationHoldsOnlyTheSecondSelectedPositionInTheBoundTable()
        {
            AB50Data data = NewData(new AB50Data());
            DataSet setUI = data.GetGAAUF(new DataSet(), OrderListRow(data, "D1", "0001", "001"));
            DataTable bound = setUI.Tables["GAAUF"];

            // Passing the same set again checks that the table a grid would be bound to is reused
            // and that the first position's rows are replaced, not kept.
            setUI = data.GetGAAUF(setUI, OrderListRow(data, "D1", "0001", "002"));

            Assert.Same(bound, setUI.Tables["GAAUF"]);
            // Assert.Single fails unless exactly one row is left and returns that row.
            DataRow only = Assert.Single(bound.Rows.Cast<DataRow>());
            Assert.Equal("Y300", only["GAART"]);
            Assert.Equal(60m, only["GAKG1"]);
        }

        [Fact]
        public void ExportWritesTheOrderHeaderAndBothPositions()
        {
            // The steps of AB50.btnQuery_Click, with the keys AB50.SetUp and the host put in.
            Dictionary<string, object> dicParamater = new Dictionary<string, object>
            {
                ["OracleDB"] = oracleDB, ["proxy"] = proxy, ["DocType"] = "PRODYARN",
                ["Company"] = "HLT", ["ExcelFile"] = Path.Combine(Folder, "AB50.xls"),
            };
            AB50Data m_Data = NewData(new AB50Data());
            DataRow dwABPOS = OrderListRow(m_Data, "D1", "0001", "001");
            // The data is built from position 001 alone, yet the workbook is checked for both of
            // the order's positions.
            DataSet dsResultLocal = m_Data.BuildAB50Data(new DataSet(), dwABPOS);
            dicParamater["ABPAUFKRS"] = dwABPOS["ABPAUFKRS"].ToString();
            dicParamater["ABPAUFLFD"] = dwABPOS["ABPAUFLFD"].ToString();
            // The report writes through this instance's exAgent, built from dicParamater, not
            // through m_Data's.
            AB50Data m_DataX = NewData(new AB50Data(dicParamater));
            AB50Report report = new AB50Report(dicParamater);
            report.dsSource = dsResultLocal;
            report.exAgent = m_DataX.exAgent;

            report.GetAB50Report("EXCEL");

            HSSFWorkbook workbook;
            // The file is named after ABPAUFKRS and ABPAUFLFD, and the sheet copy after both
            // joined by an underscore.
            using (FileStream stream = File.OpenRead("C:\\obvezo.w\\Report\\D10001.xls"))
            {
                workbook = new HSSFWorkbook(stream);
            }
            Func<string, string> cell = name =>
            {
                // A defined name is resolved to its first cell, the same way SetCellValue finds
                // where it writes.
                CellReference reference = new AreaReference(workbook.GetName(name).RefersToFormula).FirstCell;
                return workbook.GetSheet("D1_0001").GetRow(reference.Row).GetCell(reference.Col).StringCellValue;
            };
            DateTime today = DateTime.Today;
            Assert.Equal(today.ToString("yyyyMMdd"), cell("PRINTDATE"));
            Assert.Equal("张伟", cell("STAFF"));
            Assert.Equal("0571-86001235", cell("FAX"));
            // The header REMARK holds the order comments with no separator between the lines,
            // unlike the "\n" that row["COMMENTS"] held in the first test.
            Assert.Equal("请按期交货色牢度四级以上", cell("REMARK"));
            // Every cell is read as a string, since SetCellValue only writes text; the price is
            // therefore "12.5".
            Assert.Equal(new[] { "D1-1-1", "华美染纱厂", "纬纱经纱", "Y100-01-1Y200-05-2", "先染浅色", "精梳棉纱40支", "12.5" },
                new[] { "ORDER01", "FACTORY01", "USED01", "GREIGE01", "COMMENTS01", "DESCRIPTION01", "PRICE01" }.Select(cell));
            Assert.Equal(new[] { "D1-1-2", "新丰染整厂", "纬纱经纱", "注意缸差", "缸号B07" },
                new[] { "ORDER02", "FACTORY02", "USED02", "COMMENTS02", "BATCH02" }.Select(cell));
        }
    }
}
