/*
 * Builds a production-order report DataSet from Oracle tables, starting from a row that carries
 * the order keys ABPAUFKRS, ABPAUFLFD and ABPAUFPOS. BuildAB50Data loads the order header (ABKOPF)
 * and then every open position of the order (ABPOS). For each position it calls GetABFOLGE and
 * GetABAUFM, which write the supplier name and the traced yarn usage and fabric text back into
 * that position's row. Every query runs through Connect2Proxy using the shared orlReadCommand and
 * dsResult fields, which each new query replaces. Most tables are then re-decoded from ISO-8859-1
 * bytes as GB2312 text. Errors are sent to Tracer.Error, and the DataSet is returned as it stood
 * when the error happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;

using System.Data;
using System.Data.OracleClient;
using System.Diagnostics;
using System.Collections;

using System.Xml.Xsl;
using Microsoft.Win32;

using ReflectionStudio.Core.Events;
using WPFExcelReport;


namespace WPFExcelReport {
   /// <summary>
   /// Query helpers for one production order. They rely on OracleDB, orlReadCommand, dsResult,
   /// Connect2Proxy, ImportDataTable, DivideBy100 and GetCommentsFromTXTIND from BaseFunction.
   /// </summary>
   public class AB50Data : BaseFunction {

       public AB50Data()
           : base() {
       }
       /// <summary>
       /// Passes the global parameter dictionary straight through to the BaseFunction constructor.
       /// </summary>
       public AB50Data(Dictionary<string, object> DicGlobalPara) : base(DicGlobalPara) { }

        #region 制单信息
        /// <summary>
        /// Loads the GAAUF rows with GASA '713' for one position and stores them as the GAAUF table
        /// of dsTarget. Any rows already in that table are replaced.
        /// </summary>
        public DataSet GetGAAUF(DataSet dsTarget,DataRow dwABPOS) 
        {
            string TableName = "GAAUF";
            try {
                // GAAUF
                orlReadCommand = OracleDB.CreateCommand();
                // The three keys are bound as NVarChar parameters taken from the row's ABP
                // columns. A row that lacks any of these columns throws, and the catch below logs
                // it.
                orlReadCommand.CommandText = @"SELECT  GAART, GAVAR,GAFARBE,GAKG1,GAKG3   FROM INTEX.GAAUF  WHERE GASA = '713' AND GAAUFKRS = :GAAUFKRS AND GAAUFLFD=:GAAUFLFD AND GAAUFPOS=:GAAUFPOS";
                orlReadCommand.Parameters.Add("GAAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("GAAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("GAAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                // dsResult is a shared field, so this overwrites whatever the previous query left
                // in it.
                dsResult = Connect2Proxy(orlReadCommand);
                // If the proxy returns no tables, the rename and scaling are skipped, the loop
                // below imports nothing, and dsTarget comes back with its old contents.
                if (dsResult.Tables.Count > 0) {
                    dsResult.Tables[0].TableName = TableName;
                    Queue columns = new Queue();
                    columns.Enqueue("GAKG1");
                    columns.Enqueue("GAKG3");
                    // GAKG1 and GAKG3 are queued by name for DivideBy100, which works on the GAAUF
                    // table in place.
                    DivideBy100(dsResult.Tables[TableName], columns);

                    dsResult.AcceptChanges();
                }
                foreach (DataTable myTable in dsResult.Tables) {
                    // Clearing first means a second position's GAAUF rows replace the first
                    // position's rows instead of being appended to them.
                    if (dsTarget.Tables.Contains(TableName)) {
                        dsTarget.Tables[TableName].Clear();
                    }
                    dsTarget = ImportDataTable(dsTarget, myTable);
                }
                dsTarget.AcceptChanges();
            }
            catch (System.Exception e) {
                // The exception is only logged. The caller gets dsTarget back and cannot tell a
                // failed query from an empty result.
                ReflectionStudio.Core.Events.Tracer.Error(e.StackTrace, e);
            }
            return dsTarget;
        }
        #endregion
        #region 制单信息
        /// <summary>
        /// Looks up the distinct non-blank suppliers (ABFLIEFNR) of one position and their trimmed
        /// LIEFDAT names. The result goes into dwABPOS["FACTORY"]; dsTarget is returned unchanged.
        /// When several supplier rows come back, the last one written wins.
        /// </summary>
        public DataSet GetABFOLGE(DataSet dsTarget,DataRow dwABPOS) 
        {
            string TableName = "ABFOLGE";
            try {
                orlReadCommand = OracleDB.CreateCommand();
                // Only the constant table name is concatenated into the SQL text. The position
                // keys are bound as parameters.
                orlReadCommand.CommandText = @"SELECT distinct ABFAUFKRS,ABFAUFLFD,ABFAUFPOS,ABFLIEFNR,trim(LSNAME1) as LSNAME1   FROM INTEX." + TableName + " , INTEX.LIEFDAT WHERE  ABFMANDANT = LSMANDANT  AND ABFLIEFNR = LSLIEFNR AND TRIM(ABFLIEFNR) IS NOT NULL AND   ABFAUFKRS = :ABFAUFKRS AND ABFAUFLFD=:ABFAUFLFD AND ABFAUFPOS=:ABFAUFPOS";
                orlReadCommand.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();



                // If no tables come back, the rename is skipped and the Tables[TableName] lookup
                // below throws; the catch then logs it.
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0) {
                    dsResult.Tables[0].TableName = TableName;

                } foreach (DataRow dwFOLGE in dsResult.Tables[TableName].Rows) {
                    foreach (DataColumn dcell in dsResult.Tables[TableName].Columns) {
                        // Each trimmed value is turned back into one byte per character through
                        // ISO-8859-1, and the bytes are decoded as GB2312. This rebuilds Chinese
                        // text that arrived as Latin-1 characters, where two such characters
                        // usually become one Chinese character. Every column, numeric ones
                        // included, is written back as this string.
                        byte[] bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwFOLGE[dcell.ColumnName].ToString().Trim());
                        string strResult = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                        dwFOLGE[dcell.ColumnName] = strResult;
                        if (dcell.ColumnName == "LSNAME1") {
                            // dwABPOS must already have a FACTORY column. The ABPOS query provides
                            // one as an empty placeholder.
                            dwABPOS["FACTORY"] = dwFOLGE["LSNAME1"];
                            Tracer.Speak("染纱厂：" + strResult);
                        }
                    }
                }


            }
            catch (System.Exception e) {
                ReflectionStudio.Core.Events.Tracer.Error(e.StackTrace, e);
            }
            return dsTarget;
        }
        #endregion
        #region 制单信息
        /// <summary>
        /// Loads every position of the order: only AUFKRS and AUFLFD are bound, so all AUFPOS
        /// values come back. It keeps positions of type GP that are not marked 'J' in ABPERLKZ and
        /// whose AUFKRS starts with D. It joins article, colour, composition, GAAUF (GASA 713) and
        /// the ABPR price row with ARAFOLGE '000'. ZUTEI is outer-joined. Each position is then
        /// enriched and imported as dsTarget's ABPOS table.
        /// </summary>
        public DataSet GetABPOS(DataSet dsTarget, DataRow dwABPOS)
        {
            string TableName = "ABPOS";
            try {
                orlReadCommand = OracleDB.CreateCommand();
                // Worked numbers: ABPSOLLMENGE5 12345 gives WEI1 = ROUND(123.45) = 123, GAKG1 4500
                // gives WEI 45, and ARWERT 2500 gives PRICE 2.5. COMPONENT joins GSMRANT/10 with
                // '%' and the trimmed GSMRSPZ, so 600 becomes "60%" followed by the spec. "order
                // by 3" sorts on FPOS, the numeric position. The '' columns are placeholders that
                // later steps fill in.
                orlReadCommand.CommandText = @"SELECT Distinct ABPAUFKRS ,TO_NUMBER(ABPAUFLFD) AS FLFD,  TO_NUMBER(ABPAUFPOS) AS FPOS, ABPART,ABPVAR,GSGARNBEZ,GSCBEZ,ABPAUFLFD,ABPAUFPOS, ROUND(ABPSOLLMENGE5/100) AS WEI1,GAKG1/100 AS WEI,ABPFARBE,ABPSTARTDAT,ABPENDDAT,ABPNEUDAT,ABPLTVORL,  STRAGG(DISTINCT GSMRANT/10||'%'||trim(GSMRSPZ))OVER(PARTITION BY ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS,ABPART,  ABPVAR,GSGARNBEZ,GSCBEZ,ABPSOLLMENGE5,ABPFARBE,ABPSTARTDAT,ABPENDDAT,ABPNEUDAT,ABPLTVORL) AS COMPONENT, STRAGG(DISTINCT ZUSPPART)OVER(PARTITION BY ABPAUFKRS, ABPAUFLFD, ABPAUFPOS, ABPART, ABPVAR,   GSGARNBEZ, GSCBEZ, ABPSOLLMENGE5, ABPFARBE, ABPSTARTDAT, ABPENDDAT, ABPLTVORL) AS SPPART,  '' as COMMENTS,'' as FACTORY, '' as USAGE,'' as FABRIC ,'' AS REMARK,ARWERT*0.001 AS PRICE  FROM INTEX.ABPOS,GSDAT,GSCOLOR,GSMATK,GAAUF,ABPR,ZUTEI WHERE  ABPAUFART='GP' AND ABPERLKZ <>'J'  AND ABPMANDANT = ARMANDANT AND ABPAUFKRS = ARAUFKRS AND ABPAUFLFD = ARAUFLFD  AND ABPAUFPOS = ARAUFPOS AND ARAFOLGE = '000'   AND GASA = '713' AND ABPAUFKRS = GAAUFKRS AND ABPAUFLFD = GAAUFLFD AND ABPAUFPOS = GAAUFPOS  AND ABPMANDANT = GSMANDANT AND ABPART = GSART AND ABPVAR = GSVAR AND ABPMANDANT = GSCMANDANT  AND ABPART = GSCART AND ABPVAR = GSCVAR AND ABPFARBE = GSCFARBE AND ABPMANDANT = GSMMANDANT  AND ABPART = GSMART AND ABPVAR = GSMVAR  AND ABPAUFKRS LIKE 'D%'  AND GAMANDANT = ZUMANDANT(+) AND GAAUFKRS = ZUAUFKRS(+)  AND GAAUFLFD = ZUAUFLFD(+) AND GAAUFPOS = ZUAUFPOS(+) AND GAART = ZUART(+)   AND GAVAR = ZUVAR(+) AND GAFARBE = ZUFARBE(+)  AND ABPAUFKRS = :ABPAUFKRS AND ABPAUFLFD=:ABPAUFLFD  order by 3";
                orlReadCommand.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0) {
                    dsResult.Tables[0].TableName = TableName;
                } foreach (DataRow dwRow in dsResult.Tables[TableName].Rows) {
                    foreach (DataColumn dcell in dsResult.Tables[TableName].Columns) {
                        byte[] bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwRow[dcell.ColumnName].ToString().Trim());
                        string strResult = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                        dwRow[dcell.ColumnName] = strResult;
                    }
                } foreach (DataTable myTable in dsResult.Tables)
                {
                    // The position rows are copied into a fresh DataSet. The nested calls below
                    // write into those copied rows, not into dsResult, which they overwrite.
                    DataSet dsRow = new DataSet();
                    dsRow = ImportDataTable(dsRow, myTable);
                    
                    foreach (DataRow dwPOS in dsRow.Tables["ABPOS"].Rows)
                    {
                       // Call order: GetABFOLGE fills FACTORY and GetABAUFM fills USAGE and
                       // FABRIC. Both return dsRow unchanged and only change dwPOS.
                       dsRow = GetABFOLGE(dsRow, dwPOS);
                       dsRow = GetABAUFM(dsRow, dwPOS);
                       // The key joins the three trimmed keys with no separator. For example, "D1
                       // ", "000123" and "010" give "D1000123010", which is looked up with text
                       // type "ABP".
                       string strAUFKILFD = dwPOS["ABPAUFKRS"].ToString().Trim() + dwPOS["ABPAUFLFD"].ToString().Trim() + dwPOS["ABPAUFPOS"].ToString().Trim();
                        dwPOS["REMARK"]=GetCommentsFromTXTIND("ABP", strAUFKILFD);
                        Tracer.Speak("生产单：" + strAUFKILFD + "注意：" + dwPOS["REMARK"].ToString());
                    }
                
                    // Replacing rather than appending keeps repeated calls for different orders
                    // from mixing their positions.
                    if (dsTarget.Tables.Contains(TableName))
                    {
                        dsTarget.Tables[TableName].Clear();
                    }
                    dsTarget = ImportDataTable(dsTarget, dsRow.Tables["ABPOS"]);
                }
                dsTarget.AcceptChanges();
            }
            catch (System.Exception e) {
                ReflectionStudio.Core.Events.Tracer.Error(e.StackTrace, e);
            }
            return dsTarget;
        }
        #endregion

        #region 制单信息
        /// <summary>
        /// Follows the ABAUFM links from one position to the positions that feed it (matched by
        /// ABAVK keys, where ABAAPOS is greater than '0001'). It builds USAGE and FABRIC text from
        /// each fed position's ABPWAKZ code and stores the text in the ABAUFM rows and in dwABPOS.
        /// dsTarget is returned unchanged.
        /// </summary>
        public DataSet GetABAUFM(DataSet dsTarget, DataRow dwABPOS) {
            string TableName = "ABAUFM";
            try {
                orlReadCommand = OracleDB.CreateCommand();
                // The table name is given only on the next rename, and the row loop below looks it
                // up as "ABAUFM".
                orlReadCommand.CommandText = @"select a.abaaufkrs,a.abaauflfd,a.abaaufpos,ABPAUFKRS,ABPAUFLFD,ABPAUFPOS,  b.abpwakz,b.ABPART,b.ABPVAR,b.ABPFARBE,'' as USAGE,'' as FABRIC  from abaufm a,abpos b where a.abamandant = b.abpmandant  AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS  and ABAAPOS>'0001' AND  ABAAUFKRS = :ABAAUFKRS AND ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS";
                orlReadCommand.Parameters.Add("ABAAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("ABAAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("ABAAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();


                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = TableName;
                    string strUSAGE="";
                    string strFABRIC = "";
                    
                  
                    // strUSAGE and strFABRIC build up across all rows with no separator, so each row
                    // gets the text collected so far and the position gets the whole of it. For
                    // example, a row with ABPART "X", colour "01" and variant "1" adds "X-01-1",
                    // and the next entry is appended straight after it.
                    foreach (DataRow dwABAUFM in dsResult.Tables["ABAUFM"].Rows)
                    {

                        // Code R adds "纬纱" (weft yarn) and this row's own article-colour-variant.
                        if (dwABAUFM["ABPWAKZ"].ToString() == "R")
                        {
                            strUSAGE += "纬纱";

                            strFABRIC = strFABRIC + dwABAUFM["ABPART"].ToString().Trim() + "-" + dwABAUFM["ABPFARBE"].ToString().Trim() + "-" + dwABAUFM["ABPVAR"].ToString().Trim();
                            Tracer.Speak(strFABRIC + "：" + strUSAGE);

                        }
                        else if (dwABAUFM["ABPWAKZ"].ToString() == "K")
                        {
                            // Code K goes one level further down, using this row's ABP keys as the
                            // new ABAAUF keys. Every row found there counts as "经纱" (warp yarn),
                            // whatever its own code is. The query replaces dsResult, but the outer
                            // loop keeps reading the original ABAUFM table's rows.
                            orlReadCommand = OracleDB.CreateCommand();
                            orlReadCommand.CommandText = @"select a.abaaufkrs,a.abaauflfd,a.abaaufpos,b.abpaufkrs,b.abpauflfd,b.abpaufpos,  b.abpwakz,b.ABPART,b.ABPVAR,b.ABPFARBE,'' as usage,'' as fabric  from abaufm a,abpos b where a.abamandant = b.abpmandant  AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS  and ABAAPOS>'0001' AND  ABAAUFKRS = :ABAAUFKRS AND ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS";
                            orlReadCommand.Parameters.Add("ABAAUFKRS", OracleType.NVarChar).Value = dwABAUFM["ABPAUFKRS"].ToString();
                            orlReadCommand.Parameters.Add("ABAAUFLFD", OracleType.NVarChar).Value = dwABAUFM["ABPAUFLFD"].ToString();
                            orlReadCommand.Parameters.Add("ABAAUFPOS", OracleType.NVarChar).Value = dwABAUFM["ABPAUFPOS"].ToString();

                            dsResult = Connect2Proxy(orlReadCommand);
                            if (dsResult.Tables.Count > 0)
                            {
                                foreach (DataRow dwBreak in dsResult.Tables[0].Rows)
                                {
                                    strUSAGE += "经纱"; strFABRIC = strFABRIC + dwBreak["ABPART"].ToString().Trim() + "-" + dwBreak["ABPFARBE"].ToString().Trim() + "-" + dwBreak["ABPVAR"].ToString().Trim();
                                    Tracer.Speak(strFABRIC + "：" + strUSAGE);
                                }
                            }
                            else
                            {
                                strUSAGE = strUSAGE ?? "";
                                strFABRIC = strFABRIC ?? "";
                            }

                        }
                        else if (dwABAUFM["ABPWAKZ"].ToString() == "G")
                        {
                            // Code G goes one level down and sorts each child by its own code: R
                            // children are added as weft, K children go one more level down as
                            // warp, and any other code adds nothing. The search stops at this
                            // depth.
                            orlReadCommand = OracleDB.CreateCommand();
                            orlReadCommand.CommandText = @"select a.abaaufkrs,a.abaauflfd,a.abaaufpos,b.abpaufkrs,b.abpauflfd,b.abpaufpos,  b.abpwakz,b.ABPART,b.ABPVAR,b.ABPFARBE,'' as usage,'' as fabric  from abaufm a,abpos b where a.abamandant = b.abpmandant  AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS  and ABAAPOS>'0001' AND  ABAAUFKRS = :ABAAUFKRS AND ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS";
                            orlReadCommand.Parameters.Add("ABAAUFKRS", OracleType.NVarChar).Value = dwABAUFM["ABPAUFKRS"].ToString();
                            orlReadCommand.Parameters.Add("ABAAUFLFD", OracleType.NVarChar).Value = dwABAUFM["ABPAUFLFD"].ToString();
                            orlReadCommand.Parameters.Add("ABAAUFPOS", OracleType.NVarChar).Value = dwABAUFM["ABPAUFPOS"].ToString();
                            dsResult = Connect2Proxy(orlReadCommand);
                            if (dsResult.Tables.Count > 0)
                            {
                                foreach (DataRow dwBreak in dsResult.Tables[0].Rows)
                                {
                                    if (dwBreak["ABPWAKZ"].ToString() == "R")
                                    {
                                        strUSAGE += "纬纱";
                                        strFABRIC = strFABRIC + dwBreak["ABPART"].ToString().Trim() + "-" + dwBreak["ABPFARBE"].ToString().Trim() + "-" + dwBreak["ABPVAR"].ToString().Trim();
                                        Tracer.Speak(strFABRIC + "：" + strUSAGE); 
                                    }
                                    else if (dwBreak["ABPWAKZ"].ToString() == "K")
                                    {
                                        // This third lookup is the deepest level searched. Each
                                        // row it finds is added as warp with no further check.
                                        orlReadCommand = OracleDB.CreateCommand();
                                        orlReadCommand.CommandText = @"select a.abaaufkrs,a.abaauflfd,a.abaaufpos,b.abpaufkrs,b.abpauflfd,b.abpaufpos,  b.abpwakz,b.ABPART,b.ABPVAR,b.ABPFARBE,'' as usage,'' as fabric  from abaufm a,abpos b where a.abamandant = b.abpmandant  AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS  and ABAAPOS>'0001' AND  ABAAUFKRS = :ABAAUFKRS AND ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS";
                                        orlReadCommand.Parameters.Add("ABAAUFKRS", OracleType.NVarChar).Value = dwBreak["ABPAUFKRS"].ToString();
                                        orlReadCommand.Parameters.Add("ABAAUFLFD", OracleType.NVarChar).Value = dwBreak["ABPAUFLFD"].ToString();
                                        orlReadCommand.Parameters.Add("ABAAUFPOS", OracleType.NVarChar).Value = dwBreak["ABPAUFPOS"].ToString();
                                        dsResult = Connect2Proxy(orlReadCommand);
                                        if (dsResult.Tables.Count > 0)
                                        {
                                            foreach (DataRow dwBreak1 in dsResult.Tables[0].Rows)
                                            {
                                                strUSAGE += "经纱"; strFABRIC = strFABRIC + dwBreak1["ABPART"].ToString().Trim() + "-" + dwBreak1["ABPFARBE"].ToString().Trim() + "-" + dwBreak1["ABPVAR"].ToString().Trim();
                                                Tracer.Speak(strFABRIC + "：" + strUSAGE);
                                            }
                                        }
                                        else
                                        {
                                            strUSAGE = strUSAGE ?? "";
                                            strFABRIC = strFABRIC ?? "";
                                        }

                                    }
                                }
                            }
                            else
                            {
                                strUSAGE = strUSAGE ?? "";
                                strFABRIC = strFABRIC ?? "";
                            }
                        }
                        else
                        {
                            // Codes other than R, K and G add nothing. The row still gets the
                            // running text.
                            strUSAGE = strUSAGE ?? "";
                            strFABRIC = strFABRIC ?? "";
                        }
                        // Each ABAUFM row receives the text collected so far, not only its own
                        // part.
                        dwABAUFM["USAGE"] = strUSAGE;
                        dwABAUFM["FABRIC"] = strFABRIC;
                        
                    }
                    // These writes are inside the table check. When no tables come back, dwABPOS
                    // keeps its USAGE and FABRIC unchanged, which is the empty placeholder from
                    // the ABPOS query.
                    dwABPOS["USAGE"] = strUSAGE;
                    dwABPOS["FABRIC"] = strFABRIC;
                }


            }
            catch (System.Exception e) {
                ReflectionStudio.Core.Events.Tracer.Error(e.StackTrace, e);
            }
            return dsTarget;
        }
        #endregion

        #region 制单信息
        /// <summary>
        /// Loads the order header for AUFKRS and AUFLFD, joined to HRSTAMM through ABKARTSB for the
        /// staff member's name, phone and fax, plus ABKAEDAT. Each row's COMMENTS comes from text
        /// type "AB3". The result replaces dsTarget's ABKOPF table.
        /// </summary>
        public DataSet GetABKOPF(DataSet dsTarget,DataRow dwABPOS) {
             string TableName = "ABKOPF";
             try
             {
                 orlReadCommand = OracleDB.CreateCommand();
                 orlReadCommand.CommandText = @"SELECT DISTINCT ABKAUFKRS,ABKAUFLFD,HRNNAME,HRDTELH,HRDFAX,ABKAEDAT,'' as COMMENTS  FROM INTEX.HRSTAMM, INTEX." + TableName + " WHERE  HRBENID=ABKARTSB  AND ABKAUFKRS = :ABKAUFKRS AND ABKAUFLFD=:ABKAUFLFD";
                 orlReadCommand.Parameters.Add("ABKAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                 orlReadCommand.Parameters.Add("ABKAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();

                 dsResult = Connect2Proxy(orlReadCommand);
                 // If no tables come back, the lookup below throws and the catch logs it. dsTarget
                 // is then returned without an ABKOPF table.
                 if (dsResult.Tables.Count > 0)
                 {
                     dsResult.Tables[0].TableName = TableName;

                     dsResult.AcceptChanges();
                 }
                 foreach (DataRow dwKOPF in dsResult.Tables[TableName].Rows)
                 {
                     foreach (DataColumn dcell in dsResult.Tables[TableName].Columns)
                     {
                         // Same ISO-8859-1 to GB2312 re-decoding as for the positions, done before
                         // the keys below are read.
                         byte[] bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwKOPF[dcell.ColumnName].ToString().Trim());
                         string strResult = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                         dwKOPF[dcell.ColumnName] = strResult;
                     }
                 }
                 foreach (DataTable myTable in dsResult.Tables)
                 {
                     foreach (DataRow dwKOPF in myTable.Rows)
                     {
                         // The header key has only AUFKRS and AUFLFD. For example, "D1" and
                         // "000123" give "D1000123".
                         string strAUFKILFD = dwKOPF["ABKAUFKRS"].ToString().Trim() + dwKOPF["ABKAUFLFD"].ToString().Trim();
                         dwKOPF["COMMENTS"] = GetCommentsFromTXTIND("AB3", strAUFKILFD);
                     }
                     if (dsTarget.Tables.Contains(TableName))
                     {
                         dsTarget.Tables[TableName].Clear();
                     }
                     dsTarget = ImportDataTable(dsTarget, myTable);

                 }
                 dsTarget.AcceptChanges();
             }
             catch (System.Exception e)
             {
                 ReflectionStudio.Core.Events.Tracer.Error(e.StackTrace, e);
             }
             return dsTarget;
        }
        #endregion

        #region 制单信息
        /// <summary>
        /// Fills the header first and then the positions. Each step replaces only its own table in
        /// dsTarget, and both catch and log their own errors, so this method always returns a
        /// DataSet holding whatever succeeded.
        /// </summary>
        public DataSet BuildAB50Data(DataSet dsTarget, DataRow dwABPOS) {
            try
            {
                dsTarget = GetABKOPF(dsTarget, dwABPOS);
                dsTarget = GetABPOS(dsTarget, dwABPOS);

            }
            catch (System.Exception e) {
                ReflectionStudio.Core.Events.Tracer.Error(e.StackTrace, e);
            }
            return dsTarget;
        }
        #endregion
       
    }
}
