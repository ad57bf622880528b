/*
 * Lists open order positions in a grid and, when one is selected, loads its related data and
 * comment texts; a button then exports a report for the selected row to Excel. SetUp has to run
 * before Window_Loaded, because it supplies the Oracle connection, the proxy and the AB50Data
 * helper that every loading step uses. setUI is the shared DataSet behind all bindings:
 * InitDataBinding gives it empty ABPOS and GAAUF tables, Window_Loaded fills ABPOS, and each
 * selection replaces setUI with the DataSet that AB50Data returns.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Data;
using System.Data.OracleClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ReflectionStudio.Core.Interfaces;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Components.UserControls;

namespace WPFExcelReport
{
    public partial class AB50 : DocumentBase
    {
        #region "Fields"

        public OracleConnection OracleDB;
        public OracleCommand orlReadCommand = new OracleCommand();
        public IntexReptServBLClient proxy;
        /// <summary>
        /// Keeps the dictionary given to SetUp, so btnQuery_Click can add the selected order keys
        /// before passing it to AB50Data and AB50Report.
        /// </summary>
        private Dictionary<string, object> dicParamater ;
        public DataSet dsResult;
        public DataSet setUI = new DataSet();
        private AB50Data m_Data;
        private AB50Data m_DataX;
        public DataRow dwABPOS;
        public DataRow dwABKOPF;
        public DataSet dsParamaters;
        private string OrderNumber = "";
        #endregion

        #region "Constructors"

        public AB50()
        {
            InitializeComponent();
            this.Name = "纱线生产单";
        }

        #endregion

        #region "Methods"
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            // Set before base.SetUp so the base class already sees these entries.
            dicParamater["blBuildCellMastrix"] = true;
            dicParamater["DocType"] = "PRODYARN";

            base.SetUp(dicParamater);
          
            InitializeComponent();

            this.dicParamater = dicParamater;

            OracleDB = (OracleConnection)dicParamater["OracleDB"];

            dsParamaters = (DataSet)dicParamater["dsParamaters"];

            proxy = (IntexReptServBLClient)dicParamater["proxy"];

            orlReadCommand = OracleDB.CreateCommand();
            // Window_Loaded and InitDataBinding each replace orlReadCommand with a new command, so
            // this parameter is not carried into their queries.
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

            // All data loading goes through m_Data, so it needs the connection and proxy before
            // the window loads.
            m_Data = new AB50Data();
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitDataBinding();

                orlReadCommand = OracleDB.CreateCommand();
                // Keeps only GP positions not flagged J whose ABPAUFKRS starts with D. WEI is
                // ABPSOLLMENGE5 divided by 100, so a stored 12345 shows as 123.45. The empty
                // literal columns give the grid fields that are filled later, such as COMMENTS and
                // REMARK.
                orlReadCommand.CommandText = "SELECT Distinct ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS,ABPART,ABPVAR, ABPSOLLMENGE5/100 AS WEI,ABPFARBE,ABPSTARTDAT,ABPENDDAT,ABPNEUDAT,'' as COMMENTS,'' as FACTORY,ABPLTVORL,  '' as USAGE,'' as FABRIC ,'' AS REMARK FROM INTEX.ABPOS WHERE  ABPAUFART='GP' AND ABPERLKZ <>'J' AND ABPAUFKRS LIKE 'D%' ";
                dsResult = m_Data.Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "ABPOS";
                    //处理ABPLTVORL字段乱码的问题
                    DataColumn _dc = new DataColumn();
                    _dc.ColumnName = "ABPLTVORL";
                    foreach (DataRow dr in dsResult.Tables["ABPOS"].Rows)
                    {
                        if (_dc.ColumnName == "ABPLTVORL")//字段名
                        {
                            // Each character of the read text holds one raw byte, so ISO-8859-1
                            // returns the original bytes and gb2312 then decodes them as Chinese
                            // text.
                            byte[] bs = Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[_dc.ColumnName].ToString().Trim());//字段值
                            string str = Encoding.GetEncoding("gb2312").GetString(bs);
                            dr[_dc.ColumnName] = str;
                        }
                    }
                }
                // The rows land in the ABPOS table that InitDataBinding created, because the table
                // names match.
                setUI.Merge(dsResult);
                // Marks the loaded rows as unchanged, so the later merges and edits start from a
                // clean state.
                setUI.AcceptChanges();

                this.DataContext = setUI;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void InitDataBinding()
        {
            // The tables are added first, so the bindings have tables even if a query returns
            // nothing.
            setUI.Tables.Add("ABPOS");
            setUI.Tables.Add("GAAUF");

            orlReadCommand = OracleDB.CreateCommand();
            // RowNum<1 returns no rows, only the column schema that Merge adds to the ABPOS table.
            orlReadCommand.CommandText = "SELECT Distinct ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS,ABPART,ABPVAR, ABPSOLLMENGE5,ABPFARBE,ABPSTARTDAT,ABPENDDAT,'' as COMMENTS,'' as FACTORY,ABPLTVORL,  '' as USAGE,'' as FABRIC ,'' AS REMARK  FROM INTEX.ABPOS WHERE  RowNum<1";
            dsResult = m_Data.Connect2Proxy(orlReadCommand);
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "ABPOS";
                setUI.Merge(dsResult);
            }

            orlReadCommand.CommandText = "SELECT DISTINCT GAART, GAVAR,GAFARBE,GAKG1,GAKG3 FROM INTEX.GAAUF WHERE RowNum<1";
            dsResult = m_Data.Connect2Proxy(orlReadCommand);
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "GAAUF";
                setUI.Merge(dsResult);
            }
            setUI.AcceptChanges();

            ABPOSDataGrid.DataContext = setUI;

        }

        private void MainDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A pure deselection adds no items and leaves the current data as it is.
                if (e.AddedItems.Count == 0) return;

                DataRowView dr = e.AddedItems[0] as DataRowView;

                dwABPOS = dr.Row;

                // ABFOLGE and ABAUFM are reloaded first; LoadComments then reloads GAAUF, and each
                // step replaces setUI.
                ReloadABFOLGE(dwABPOS);

                ReloadABAUFM(dwABPOS);
                LoadComments(dwABPOS);
            }
            catch (Exception ex)
            {

                Tracer.Error(ex.StackTrace, ex);
            }

        }
        private void LoadComments(DataRow dwABPOS)
        {
            try
            {
                txtABPAUFKRS.Text = dwABPOS["ABPAUFKRS"].ToString();
                txtABPAUFLFD.Text = dwABPOS["ABPAUFLFD"].ToString();
                // The order key is the two fields joined, for example "D1" and "000123" give
                // "D1000123". The ABP lookup below also appends ABPAUFPOS.
                OrderNumber = dwABPOS["ABPAUFKRS"].ToString() + dwABPOS["ABPAUFLFD"].ToString();
                dwABPOS["COMMENTS"] = m_Data.GetCommentsFromTXTIND("AB3", OrderNumber);


                string str = dwABPOS["ABPAUFKRS"].ToString() + dwABPOS["ABPAUFLFD"].ToString() + dwABPOS["ABPAUFPOS"].ToString();
                dwABPOS["REMARK"] = m_Data.GetCommentsFromTXTIND("ABP", str);
                
                // Reports the position remark through Tracer.
                Tracer.Speak("注意：" + dwABPOS["REMARK"].ToString()); 
            

                ReloadGAAUF(dwABPOS);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void ReloadABFOLGE(DataRow dwABPOS)
        {
            // setUI becomes whatever DataSet GetABFOLGE returns.
            setUI = m_Data.GetABFOLGE(setUI, dwABPOS);
        }
        private void ReloadABAUFM(DataRow dwABPOS)
        {
            setUI = m_Data.GetABAUFM(setUI, dwABPOS);
        }
        private void ReloadGAAUF(DataRow dwABPOS)
        {
            setUI = m_Data.GetGAAUF(setUI, dwABPOS);
            // listGAAUF is bound again because setUI may now be a different object.
            listGAAUF.DataContext = setUI;
        }
        private void btnQuery_Click(object sender, EventArgs e)
        {
            // 生成报表并导出
            if (dwABPOS == null) return;

            //克隆数据，不然他会删除掉表里的数据
            DataRow ABPOSREC = dwABPOS.Table.Clone().Rows.Add();
            // Clone copies only the schema, and Rows.Add adds an empty row that ItemArray then
            // fills, so BuildAB50Data works on a copy and not on the grid's row.
            ABPOSREC.ItemArray = dwABPOS.ItemArray;

            DataSet dsResultLocal = new DataSet();

            dsResultLocal = m_Data.BuildAB50Data(dsResultLocal, ABPOSREC);  //查询
            dicParamater["ABPAUFKRS"] = dwABPOS["ABPAUFKRS"].ToString();
            dicParamater["ABPAUFLFD"] = dwABPOS["ABPAUFLFD"].ToString();

            // m_DataX is built from the dictionary that now holds the order keys, and its exAgent
            // is handed to the report.
            m_DataX = new AB50Data(dicParamater);
            m_DataX.OracleDB = OracleDB;
            m_DataX.proxy = proxy;
            AB50Report report = new AB50Report(dicParamater);
            report.dsSource = dsResultLocal;
            report.exAgent = m_DataX.exAgent;

            // The "EXCEL" argument selects export to Excel.
            report.GetAB50Report("EXCEL");   //导出


        }

    }
}
