/*
 * Fills the MVT standard Excel template for the label screen through exAgent, which the screen
 * replaces with the agent of a fresh MVLABELData. GetReport writes one label from the ARTICLE
 * table of dsSource into fixed cells. It then either shows the workbook or prints, saves and
 * closes it. WriteExcelReport instead writes the WASTAMM listing as a table into a new sheet. The
 * constructor requires DocType, Company and ExcelFile in the dictionary, but both fill paths
 * replace the ExcelFile value with a fixed template path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ReflectionStudio.Core.Events;
using System.Collections;
using ReflectionStudio.Core.Helpers;
using System.Windows.Controls;

#region INTEX BASE DLL Version 1.0

using ReflectionStudio.Components.UserControls;


using System.Windows;
using Labs.Filtering;

#endregion
using System.CodeDom.Compiler;

  


namespace WPFExcelReport
{
    internal class MVLABELReport : BaseReport
    {
        public System.Data.OracleClient.OracleConnection OracleDB;

        public global::IntexReptServBLClient proxy;
      
        private Dictionary<string, object> dicParamater;
        public DataSet dsResult;
        public System.Data.OracleClient.OracleCommand orlReadCommand = new System.Data.OracleClient.OracleCommand();
        public DataSet setUI = new DataSet();

        private string ABPAUFFKRS;
        private string ABPAUFFLFD;
        private string ABPAUFFPOS;
        private string DocType;
        string CellName = "";
        string CellValue = "";
        private string strCompany;
        private string strExcelFile;
 
        public MVLABELReport() { }
        public MVLABELReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            DocType =  dicParamater["DocType"].ToString().Trim();
            strCompany =  dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
          
        }

        /// <summary>
        /// Writes to fixed coordinate pairs of the template: 2,5; 3,5; 4,3; 7,1; 10,4; 11,4; and
        /// 12,4 for today's date. Every row writes the same cells, so with several rows only the
        /// last remains.
        /// </summary>
        private void FillInARTICLE( DataTable dtSource)
        {
            try
            {
                // CellName is set but never read.
                string date = "";
                foreach( DataRow dw in dtSource.Rows)
                {
                    CellName = "VAAART";
                    CellValue = dw["VAAART"].ToString();
      
                    this.exAgent.SetCellValue(2, 5, CellValue, false);

                    CellName = "VAAKURZBEZ";
                    CellValue =  dw["VAAKURZBEZ"].ToString().Trim() ;
                  
                    this.exAgent.SetCellValue(3, 5, CellValue, false);

                    CellName = "VAABEZ";
                    CellValue = dw["VAABEZ"].ToString();
               
                    this.exAgent.SetCellValue(4, 3, CellValue, false);


                    CellName = "COMP";
                    CellValue = dw["COMP"].ToString().Trim();
                   
                    this.exAgent.SetCellValue(7, 1, CellValue, false);

                    CellName = "WIDTH";
                    CellValue = dw["WIDTH"].ToString();
                   
                    this.exAgent.SetCellValue(10, 4, CellValue, false);

                    CellName = "WEIGHT";
                    CellValue = dw["WEIGHT"].ToString();
                   
                    this.exAgent.SetCellValue(11, 4, CellValue, false);

                    // Month and day are not zero-padded, so the ninth day of the third month
                    // appears as 3-9 after the year.
                    date = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString();
                

                    this.exAgent.SetCellValue(12, 4, date, false);
                }
            }

            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

        }

        /// <summary>
        /// The columns argument is ignored; the table is written from row xStart, column yStart.
        /// </summary>
        public  void FillInExcelData(ArrayList columns, DataSet setSoruce, int xStart = 2, int yStart = 1)
        {
            try
            {
                DataTable dtSource = setSoruce.Tables["WASTAMM"];


                // The clone fixes the thirteen output columns and their order, all as strings;
                // merging with MissingSchemaAction.Ignore drops any other source column instead of
                // adding it.
                DataTable dtClone = new DataTable();
                dtClone.Columns.Add("VAAART", typeof(string));
                dtClone.Columns.Add("DES", typeof(string));
                dtClone.Columns.Add("TOTWIDTH", typeof(string));
                dtClone.Columns.Add("VALWIDTH", typeof(string));
                dtClone.Columns.Add("WAFGRQM", typeof(string));
                dtClone.Columns.Add("WAFGRLFD", typeof(string));
                dtClone.Columns.Add("YARN", typeof(string));
                dtClone.Columns.Add("WABIND", typeof(string));
                dtClone.Columns.Add("WALOHNA", typeof(string));
                dtClone.Columns.Add("SUPP", typeof(string));
                dtClone.Columns.Add("COMP", typeof(string));
                dtClone.Columns.Add("WANEUD", typeof(string));
                dtClone.Columns.Add("REMARK", typeof(string));

                dtClone.Merge(dtSource, false, MissingSchemaAction.Ignore);


                this.exAgent.DataTableToExcel(dtClone, xStart, yStart);
            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        #region For Excel
        public void GetReport(string  fileType, string  ART, string type , int copies = 1, bool chooseprinter = false)
        {
            string excelSheetName = "";
            string tabName = "LABEL";
            string date = "";

            // The template path is fixed here and replaces the ExcelFile value read in the
            // constructor.
            strExcelFile = @"MVT\MVTStandard.xls";
            string fileSource = "C:\\intex.w\\Report\\" + strExcelFile;
            this.exAgent.Open(fileSource);
            this.exAgent.Company = strCompany;
            this.exAgent.strExcelFile = strExcelFile;


            excelSheetName = ART + ".xls";

            date = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString();


            this.exAgent.CreateNewSheet(excelSheetName, tabName, date, "", "");

       

            // Requires an ARTICLE table in dsSource, as GetLableContent produces; a missing table
            // arrives as null, and the resulting error is logged in FillInARTICLE.
            FillInARTICLE(this.dsSource.Tables["ARTICLE"]); 


            #region if
            // Calls the base WriteExcelReport, not the override below, which would reopen the
            // template and write the listing instead of the label.
            if (type == "OpenExcel")
                base.WriteExcelReport(type);


            // Any other type fills the sheet but neither shows nor prints it.
            if (type == "DirectPrint")
            {
                exAgent.PrintOut(type, 1, copies, chooseprinter);
                this.exAgent.Save("");
                this.exAgent.Close();
            }
            #endregion

        }

        public override void WriteExcelReport(string fileType)
        {
            string excelSheetName = "";
            string tabName = "ARTICLE";
       
            string date = "";

            strExcelFile = @"MVT\MVTStandard.xls";
            string fileSource = "C:\\intex.w\\Report\\" + strExcelFile;
            this.exAgent.Open(fileSource);
            this.exAgent.Company = strCompany;
            this.exAgent.strExcelFile = strExcelFile;
            
           
            date = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString();
            excelSheetName = "品种资料"+ date + ".xls";
            // The current short time, with colons removed, is passed where GetReport passes the
            // date.
            string time = DateTime.Now.ToShortTimeString().Replace(":", "");
           
            this.exAgent.CreateNewSheet(excelSheetName, tabName, time, "", "");

            // The listing starts at row 3, column 1 of the new sheet; the inherited columns
            // argument is passed through but not used.
            FillInExcelData(columns, dsSource, 3, 1);
            base.WriteExcelReport("OpenExcel");

        }

        #endregion
    }
}
