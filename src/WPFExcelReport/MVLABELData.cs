/*
 * Runs the Oracle queries behind the label screen through Connect2Proxy and reshapes their results
 * into named DataSet tables. GetWASTAMM, wrapped by BuildMVLABELData, returns the WASTAMM listing
 * filtered by article prefix and by text contained in WALOHNA. GetLableContent returns ARTICLE
 * rows with weight, width, and a composition string that GetCOMP fills. GetREMARK joins an
 * article's WET text lines. After each query, text columns are re-decoded from ISO-8859-1 bytes as
 * GB2312. Each method creates a new command from OracleDB, so OracleDB must be set first, and a
 * caught exception is logged and yields an empty or partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using INTEX.DataBase.Tools;
#region INTEX BASE DLL Version 1.0
using System.Windows;
using ReflectionStudio.Core.Events;
#endregion

namespace WPFExcelReport
{
    public class MVLABELData : BaseFunction
    {
        #region System Function
        public MVLABELData() { }
        public MVLABELData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara) { }

        

        #endregion

        #region Get MVLABELData

        public DataSet GetWASTAMM(DataRow dwABPOS )
        {
            DataSet dsResult = new DataSet();
            DataSet dsTempResult = new DataSet();
            string tabName = "WASTAMM";
            // Both columns must exist in the row; MVLABEL's UI table defines exactly these two.
            string key = dwABPOS["ARTICLE"].ToString().Trim();
            string key2 = dwABPOS["SUPART"].ToString().Trim();
           
            try
            {
                this.orlReadCommand = this.OracleDB.CreateCommand();

         

                 // Width columns are scaled by 0.1. The comp column builds in SQL a composition
                 // from the same STUELI rows GetCOMP reads, and remark aggregates the article's
                 // WET texts. ARTICLE is matched as a prefix of WAART and SUPART as a substring of
                 // WALOHNA, and only articles with a joined LIEFDAT row appear.
                 this.orlReadCommand.CommandText = @" select trim(waart) as VAAART,wabez as des,wafbrtu*0.1 as totwidth, 
wafbrtl*0.1 as valwidth,wafgrqm,wafgrlfd,trim(wafbem) as yarn, 
wabind,walohna,b.lsname1 as supp, 
(SELECT AGG(DECODE(A,'XXX','',A)||B) FROM (   
SELECT DISTINCT C,A,MAX(B)OVER(PARTITION BY C,A) AS B FROM (  
SELECT DISTINCT C,A,STRAGG(B)OVER(PARTITION BY C,A ORDER BY A,D DESC) B FROM (  
SELECT DISTINCT TRIM(SUBSTR(STUELISAPD,15,20)) AS C,     
DECODE(TRIM(SUBSTR(STUELIDATEN,55,2)),'R','XXX','FL','FACE:','GS','GROUND:') AS A,    
TO_NUMBER(SUBSTR(STUELIDATEN,1,4))*0.1||'%'||TRIM(STUELISASB) AS B , SUBSTR(STUELIDATEN,1,4) AS D    
FROM STUELI WHERE SUBSTR(STUELIDATEN,55,2) IN ('R ','FL','GS')   
 )))WHERE C=TRIM(A.WAART)) AS comp ,waneud, 
 (SELECT AGG(TRIM(TXTKTEXT)) AS REMARK FROM TXTIND C,TXTKON D
   WHERE C.TXTIMANDANT = D.TXTKMANDANT AND C.TXTIPIND = D.TXTKPIND AND TXTITXTART = 'WET' 
   AND TRIM(SUBSTR(TXTISIND,15,12)) =TRIM(A.WAART)) AS remark 
 from wastamm a,liefdat b 
where a.wamandant = b.lsmandant and a.waliefnr = b.lsliefnr 
and waart like :ARTICLE || '%' AND A.WALOHNA LIKE '%' || :SUPART || '%' 
order by 1 ";
                this.orlReadCommand.Parameters.Add("ARTICLE", System.Data.OracleClient.OracleType.NVarChar).Value = key;
                this.orlReadCommand.Parameters.Add("SUPART", System.Data.OracleClient.OracleType.NVarChar).Value = key2;


                dsTempResult = Connect2Proxy(this.orlReadCommand);
                if (dsTempResult.Tables.Count > 0)
                {
                    dsTempResult.Tables[0].TableName = tabName;
                    // Each listed column is turned back into its ISO-8859-1 bytes, and those bytes
                    // are decoded as GB2312. This recovers text whose GB2312 bytes arrived one
                    // character per byte. Columns not listed here keep the value as returned.
                    foreach (DataRow CurrentRow in dsTempResult.Tables[tabName].Rows)
                    {
                        byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["des"].ToString().Trim());
                        string s = Encoding.GetEncoding("gb2312").GetString(bytes);
                        CurrentRow["des"] = s;

                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["yarn"].ToString().Trim());
                        s = Encoding.GetEncoding("gb2312").GetString(bytes);
                        CurrentRow["yarn"] = s;

                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["wabind"].ToString().Trim());
                        s = Encoding.GetEncoding("gb2312").GetString(bytes);
                        CurrentRow["wabind"] = s;

                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["walohna"].ToString().Trim());
                        s = Encoding.GetEncoding("gb2312").GetString(bytes);
                        CurrentRow["walohna"] = s;

                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["supp"].ToString().Trim());
                        s = Encoding.GetEncoding("gb2312").GetString(bytes);
                        CurrentRow["supp"] = s;

                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["remark"].ToString().Trim());
                        s = Encoding.GetEncoding("gb2312").GetString(bytes);
                        CurrentRow["remark"] = s;
                        
                    }
                }

                // Merging into a fresh DataSet keeps the WASTAMM table name; if the query threw,
                // the empty set is returned.
                dsResult.Merge(dsTempResult);

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsResult;

        }


        public DataSet GetLableContent(string art,string color)
        {
            DataSet dsResult = new DataSet();
            DataSet dsTempResult = new DataSet();
            string tabName = "ARTICLE";

            try
            {
                this.orlReadCommand = this.OracleDB.CreateCommand();


                // NVL takes the VAFARBEN description for this article and color and falls back to
                // VAAKURZBEZ when none matches. Widths are in hundredths: VAABRTVON 14500 and
                // VAABRTBIS 15000 give 145, the VAAMEBRT unit, (CUT)-150, and the unit again.
                // WEIGHT joins WAFGRLFD with G/M and WAFGRQM with G/M2 from the article's WASTAMM
                // row. COMP is selected empty and filled afterwards.
                this.orlReadCommand.CommandText = @" select VAAART,
NVL((SELECT TRIM(VAFDESS) FROM VAFARBEN 
WHERE TRIM(VAFART)=TRIM(VAAART) AND TRIM(VAFFARBE)= :FARBE )  ,VAAKURZBEZ) AS 
VAAKURZBEZ,VAABEZ,'' AS COMP, 
VAABRTVON*0.01||' '||VAAMEBRT||'(CUT)-'||VAABRTBIS*0.01||' '||VAAMEBRT AS WIDTH, 
(SELECT WAFGRLFD||' G/M' FROM WASTAMM 
WHERE TRIM(WAART)= TRIM(VAAART))||' '||(SELECT WAFGRQM||' G/M2'
FROM WASTAMM 
WHERE TRIM(WAART)= TRIM(VAAART))AS 
WEIGHT 
from vaart where trim(vaaart) = :article 
 ";
                this.orlReadCommand.Parameters.Add("article", System.Data.OracleClient.OracleType.NVarChar).Value = art;

                this.orlReadCommand.Parameters.Add("FARBE", System.Data.OracleClient.OracleType.NVarChar).Value = color;
                
                dsTempResult = Connect2Proxy(this.orlReadCommand);

                if (dsTempResult.Tables.Count > 0)
                {
                    dsTempResult.Tables[0].TableName = tabName;
                    foreach (DataRow CurrentRow in dsTempResult.Tables[tabName].Rows)
                    {
                         byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["VAAKURZBEZ"].ToString().Trim());
                         string s = Encoding.GetEncoding("gb2312").GetString(bytes);
                         CurrentRow["VAAKURZBEZ"] = s;

                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["VAABEZ"].ToString().Trim());
                        s = Encoding.GetEncoding("gb2312").GetString(bytes);
                        CurrentRow["VAABEZ"] = s;
                        
                    }
                }

                // GetCOMP runs one more query per row and writes the composition into the empty
                // COMP column, which FillInARTICLE later puts on the label.
                foreach (DataRow dw in dsTempResult.Tables[0].Rows)
                {
                    dw["COMP"] = GetCOMP(dw);
                }

                dsResult.Merge(dsTempResult);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            return dsResult;
        }

        /// <summary>
        /// Builds a composition text from the article's STUELI rows. Each row gives a heading A
        /// (FACE:, GROUND:, or XXX for R rows) and a share B, such as 60%X, made from the first
        /// four data digits times 0.1 and the material code. Rows arrive sorted by heading, then by
        /// those digits in descending order.
        /// </summary>
        public  string   GetCOMP(DataRow dwABPOS)
        {
            string returnString = "";

            string tabName = "COMP";

            try
            {

                this.orlReadCommand = this.OracleDB.CreateCommand();

                this.orlReadCommand.CommandText = "SELECT DISTINCT TRIM(SUBSTR(STUELISAPD,15,20)) AS C,   "
                   + "DECODE(TRIM(SUBSTR(STUELIDATEN,55,2)),'R','XXX','FL','FACE:','GS','GROUND:') AS A,  "
                    + "TO_NUMBER(SUBSTR(STUELIDATEN,1,4))*0.1||'%'||TRIM(STUELISASB) AS B ,SUBSTR(STUELIDATEN,1,4) AS D  "
                    + "FROM STUELI WHERE SUBSTR(STUELIDATEN,55,2) IN ('R ','FL','GS')  "
                   + "AND TRIM(SUBSTR(STUELISAPD,15,20)) = :ARTICLE "
                   + "ORDER BY C,A,D DESC  ";
                this.orlReadCommand.Parameters.Add("ARTICLE", System.Data.OracleClient.OracleType.NVarChar).Value = dwABPOS["VAAART"].ToString().Trim();


                // Overwrites the shared dsResult field, which GetREMARK also uses.
                this.dsResult = Connect2Proxy(this.orlReadCommand);

                if (this.dsResult.Tables.Count > 0)
                {
                    this.dsResult.Tables[0].TableName = tabName;

                    string strA = "";
                    string strB = "";
                    int iCount = 0;

                    foreach (DataRow CurrentRow in dsResult.Tables[tabName].Rows)
                    {
                        strA = CurrentRow["A"].ToString();
                        strB = CurrentRow["B"].ToString();
                        string s = "";
                        // A heading is written only when its text does not already occur anywhere
                        // in the result so far. After the first heading, the trailing comma is
                        // dropped and each new heading starts a new line. For example, FACE: 60%X,
                        // FACE: 40%Y and GROUND: 100%Z give FACE:60%X,40%Y, then a line break,
                        // then GROUND:100%Z.
                        if (!returnString.Contains(strA))
                        {
                            if (iCount == 0)
                            {
                                s = strA + strB;
                                iCount++;
                            }
                            else
                            {
                                returnString = returnString.Substring(0, returnString.Length - 1);
                                s = Environment.NewLine;
                                s = s + strA + strB;
                            }

                        }
                        else
                        {
                            s = strB;
                        }
                        returnString = returnString + s + ",";
                    }

                    // Drops the final comma and turns XXX headings into a single space. With no
                    // rows the string is empty, so Substring throws; the error is logged and an
                    // empty string is returned.
                    returnString = returnString.Substring(0, returnString.Length - 1);
                    returnString = returnString.Replace("XXX", " ");

                    EventDispatcher.Instance.RaiseStatus("Composition of " + dwABPOS["VAAART"].ToString().Trim()+" is "+returnString, StatusEventType.General);
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }

            return returnString;
        }


        /// <summary>
        /// Joins each WET text of the article, re-decoded like the other queries, with a line break
        /// after every line, the last one included.
        /// </summary>
        public string GetREMARK(DataRow dwABPOS)
        {
            string returnString = "";

            string tabName = "REMARK";

            try
            {

                this.orlReadCommand = this.OracleDB.CreateCommand();

                this.orlReadCommand.CommandText = " SELECT TRIM(TXTKTEXT) AS REMARK "
+ " FROM TXTIND A,TXTKON B "
+ " WHERE A.TXTIMANDANT = B.TXTKMANDANT AND A.TXTIPIND = B.TXTKPIND "
+ " AND TXTITXTART = 'WET'  "
+ " AND TRIM(SUBSTR(TXTISIND,15,12)) = :ARTICLE ";
                this.orlReadCommand.Parameters.Add("ARTICLE", System.Data.OracleClient.OracleType.NVarChar).Value = dwABPOS["VAAART"].ToString().Trim();


                this.dsResult = Connect2Proxy(this.orlReadCommand);

                if (this.dsResult.Tables.Count > 0)
                {
                    this.dsResult.Tables[0].TableName = tabName;

                    foreach (DataRow CurrentRow in dsResult.Tables[tabName].Rows)
                    {
                        byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(CurrentRow["REMARK"].ToString().Trim());
                        string s = Encoding.GetEncoding("gb2312").GetString(bytes);
                        returnString = returnString + s + Environment.NewLine;
                    }

                    EventDispatcher.Instance.RaiseStatus("remark of " + dwABPOS["VAAART"].ToString().Trim() + " is " + returnString, StatusEventType.General);
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }

            return returnString;
        }


        /// <summary>
        /// Only calls GetWASTAMM and copies its tables into a new DataSet, so the caller receives
        /// the WASTAMM table or an empty set.
        /// </summary>
        public DataSet BuildMVLABELData(DataRow dwUI)
        {
            DataSet dsTemp = new DataSet();
            DataSet dsResult = new DataSet();
            try
            {
                dsTemp =  GetWASTAMM(dwUI);
                dsResult.Merge(dsTemp);
            }

            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            return dsResult;
        }


        #endregion



    }
}
