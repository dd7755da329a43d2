/*
 * Hosts a label-printing screen that reads article master data over an Oracle connection and a
 * report-service proxy, shows the results in a grid, and produces Excel labels or listings. SetUp
 * must run before any button: it takes the connection and proxy from the parameter dictionary,
 * creates the MVLABELData helper, and defines the UI row schema. Window_Loaded then creates the
 * detached row that carries the query filters. Queries go through MVLABELData, and their result is
 * merged into setUI for the grid and the Excel export. Printing builds a fresh MVLABELData on each
 * click only to obtain its Excel agent for MVLABELReport. Pressing Enter in the three text boxes
 * runs the matching button handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ReflectionStudio.Components.UserControls;
using System.Data;

using INTEX.DataBase.Tools;

using WPFExcelReport;
using System.Diagnostics;
using Labs.Filtering;

using System.Data.OracleClient;




using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Helpers;










namespace MVLABEL
{
    /// <summary>
    /// MVLABEL.xaml 的交互逻辑 
    /// </summary>
    public partial class MVLABEL : DocumentBase
    {
        public System.Data.OracleClient.OracleConnection OracleDB;
        public global::IntexReptServBLClient proxy;
       
        /// <summary>
        /// SetUp replaces this with a new command from OracleDB, and each max-number query replaces
        /// it again, so parameters never pile up across queries.
        /// </summary>
        public OracleCommand orlReadCommand = new OracleCommand();

        private Dictionary<string, object> dicParamater;
        public System.Data.DataSet dsResult;
       
        private MVLABELData m_Data;
        private MVLABELData m_DataX;

        public System.Data.DataSet dsParamaters;
        /// <summary>
        /// Holds the latest query result; it is cleared and refilled on each query and handed whole
        /// to the Excel export.
        /// </summary>
        public DataSet setUI = new DataSet();
        public DataRow dwABPOS;
        public INTEXDBC INTEXDBC;
 

        /// <summary>
        /// Row of tableUI that is never added to it; it only carries ARTICLE and SUPART to
        /// MVLABELData.BuildMVLABELData.
        /// </summary>
        private DataRow dwUI;
        private DataTable tableUI;

        public MVLABEL()
        {
            InitializeComponent();
            // Wired here: the XAML root's Loaded attribute makes the markup compiler name the type as
            // MVLABEL.MVLABEL, which inside namespace MVLABEL does not resolve.
            this.Loaded += Window_Loaded;
            this.Name = "打印标签";

        }

        public override void SetUp(Dictionary<string, object> dicParamater)
        {

            base.SetUp(dicParamater);
            InitializeComponent();
            this.dicParamater = dicParamater;

            // Both values are read by key, so a missing key throws before m_Data or the UI table
            // are created.
            this.OracleDB = (System.Data.OracleClient.OracleConnection)dicParamater["OracleDB"];
            this.proxy = (global::IntexReptServBLClient)dicParamater["proxy"];
            this.orlReadCommand = this.OracleDB.CreateCommand();
            this.orlReadCommand.Parameters.Add("OrdNum", System.Data.OracleClient.OracleType.NVarChar).Value = "";

            m_Data = new MVLABELData();
            m_Data.OracleDB = this.OracleDB;
            m_Data.proxy = this.proxy;

            INTEXDBC = new INTEX.DataBase.Tools.INTEXDBC(this.OracleDB, this.proxy);

            //set UI DataTable First
            tableUI = new DataTable("UIData");
            // These two column names are the keys GetWASTAMM reads from the filter row.
            tableUI.Columns.Add("ARTICLE", typeof(string));
            tableUI.Columns.Add("SUPART", typeof(string));

        }

        private void InitDataBinding()
        {
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The row is created here rather than in SetUp, so a query run before the window
                // has loaded finds dwUI null; that exception is caught and logged by the query
                // handler.
                this.dwUI = this.tableUI.NewRow();

                InitDataBinding();
                txtARTTYPE.Focus();
            }
            catch (Exception ex1)
            {
                Tracer.Error(ex1.StackTrace, ex1);

            }
        }


        private void btnQuery_Click(object sender, EventArgs e)
        {
            try
            {
                using (LongOperation l = new LongOperation(this, "读取符合条件的记录"))
                {
                    DataSet dsResult = new DataSet();
                    // Clearing and accepting before the merge makes each query replace the
                    // previous rows instead of adding to them.
                    setUI.Clear();
                    setUI.AcceptChanges();


                    string strART = txtART.Text.Trim();
                    string strSUPART = txtSUPART.Text.Trim();
                   
                    dwUI["ARTICLE"] = strART;
                    dwUI["SUPART"] = strSUPART;

                    dsResult = m_Data.BuildMVLABELData(this.dwUI);
                    setUI.Merge(dsResult);


                    // Binds the grid to the WASTAMM table that GetWASTAMM names; if that query
                    // failed, the table is absent and the grid gets null.
                    MasterDg.DataContext = setUI.Tables["WASTAMM"];
                }

            }
            catch (Exception ex1)
            {
                Tracer.Error(ex1.StackTrace, ex1);
            }


        }

        private void btnQueryMaxNO_Click(object sender, RoutedEventArgs e)
        {
            DataSet dsResult = new DataSet();
            DataTable dsTemp;
            string strARTTYPE = this.txtARTTYPE.Text.Trim();

            try
            {
                this.orlReadCommand = this.OracleDB.CreateCommand();

                // Treats the first two characters of VAAART as the type and the rest as a number,
                // so AB123 gives type AB and number 123. The group by on the single filtered
                // prefix returns at most one row. A non-numeric suffix makes Oracle raise an
                // error, which is logged.
                this.orlReadCommand.CommandText = "select substr(vaaart,1,2) as arttype, "
                                                    + "max(to_number(substr(vaaart,3,length(trim(vaaart))-2))) as maxnum "
                                                    + "from vaart where substr(vaaart,1,2) = :ARTTYPE " 
                                                    + "group by substr(vaaart,1,2) ";
                this.orlReadCommand.Parameters.Add("ARTTYPE", System.Data.OracleClient.OracleType.NVarChar).Value = strARTTYPE;
                dsResult = m_Data.Connect2Proxy(this.orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsTemp = dsResult.Tables[0];
                    
                    foreach (DataRow CurrentRow in dsTemp.Rows)
                    {
                        // There is at most one row, so this copies the maximum when one exists; no
                        // match leaves the box unchanged.
                        txtMaxNO.Text = CurrentRow["maxnum"].ToString().Trim();
                    }
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            string strART = txtARTICLE.Text.Trim();
            string strColor = txtCOLOR.Text.Trim();

            // Label content is looked up by the exact trimmed article; the color selects a
            // color-specific short description when one exists.
            DataSet dsTemp = m_Data.GetLableContent(strART, strColor);


            

            // A separate MVLABELData built from the dictionary supplies the Excel agent; m_Data
            // from SetUp is used only for queries.
            m_DataX = new MVLABELData(dicParamater);
            m_DataX.OracleDB = this.OracleDB;
            m_DataX.proxy = this.proxy;


            MVLABELReport m_MVLABELReport = new MVLABELReport(dicParamater);
            m_MVLABELReport.dsSource = dsTemp;
            m_MVLABELReport.exAgent = m_DataX.exAgent;

            // One copy is printed; the checkbox decides whether a printer chooser is shown.
            int numberOfCopies = 1;
            bool chooseprinter = false;
            if(ChkPrinter.IsChecked == true)
            { chooseprinter = true; }

            m_MVLABELReport.GetReport("EXCEL", strART, "DirectPrint", numberOfCopies, chooseprinter);
        }

        private void btnEXCEL_Click(object sender, RoutedEventArgs e)
        {
            m_DataX = new MVLABELData(dicParamater);
            // Excel stays hidden while the sheet is filled; the report then shows it through the
            // OpenExcel path.
            m_DataX.exAgent._app.Visible = false;
            m_DataX.OracleDB = this.OracleDB;
            m_DataX.proxy = this.proxy;

            MVLABELReport m_MVLABELReport = new MVLABELReport(dicParamater);
            // Exports the whole grid result, so the output reflects the last query, not the
            // article and color boxes.
            m_MVLABELReport.dsSource = setUI;
            m_MVLABELReport.PrintType = "OpenExcel";
            m_MVLABELReport.exAgent = m_DataX.exAgent;
            m_MVLABELReport.WriteExcelReport("EXCEL");
        }

        private void btnPrintExcel_Click(object sender, RoutedEventArgs e)
        {
            string strART = txtARTICLE.Text.Trim();
            string strColor = txtCOLOR.Text.Trim();

            DataSet dsTemp = m_Data.GetLableContent(strART, strColor);

     

            m_DataX = new MVLABELData(dicParamater);
            m_DataX.OracleDB = this.OracleDB;
            m_DataX.proxy = this.proxy;


            MVLABELReport m_MVLABELReport = new MVLABELReport(dicParamater);
            m_MVLABELReport.dsSource = dsTemp;
            m_MVLABELReport.exAgent = m_DataX.exAgent;

            // Fills the same label as printing, but shows the workbook instead of printing it.
            m_MVLABELReport.GetReport("EXCEL",strART,"OpenExcel"); 
        }

        private void txtARTTYPE_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key clears the shown maximum so it never sits beside a changed type; only Enter
            // queries again.
            this.txtMaxNO.Text = "";
            if (e.Key != Key.Return)
                return;
            this.btnQueryMaxNO_Click(null, null);
        }

        private void txtARTICLE_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            // Enter here prints at once, with no preview.
            this.btnPrint_Click(null, null);
        }

        private void txtART_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            this.btnQuery_Click(null, null);
        }
 


    }
}
