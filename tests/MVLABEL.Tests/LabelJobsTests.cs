/*
 * Seeds the report tables through the same proxy that the data classes query, clears earlier saved
 * reports, then drives MVLABELData and MVLABELReport through searches, label content, composition,
 * remarks and Excel output. xUnit builds a fresh instance for each test, so the constructor's
 * TRUNCATE and inserts run before every test and no test sees another's rows. Text columns are
 * stored in the byte form Stored makes, and the assertions compare plain Chinese text, so the
 * values come back decoded. Saved and Cell read the written workbook back through NPOI to check
 * what the report filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using WPFExcelReport;
using Xunit;
using DataTable = System.Data.DataTable;

namespace MVLABEL.Tests
{
    /// <summary>
    /// The label screen's jobs, with the data and report classes joined as its handlers join them, on rows put
    /// into the report server's stand-in database (REPORT_SERVER_DB).
    /// </summary>
    public class LabelJobsTests
    {
        /// <summary>
        /// stueli keys are fixed-width: 14 spaces before the article, and a four-digit share, 50
        /// spaces, then a group code for each part.
        /// </summary>
        private static readonly string Pad14 = new string(' ', 14);
        private static readonly string Pad50 = new string(' ', 50);
        /// <summary>
        /// Saved reports land beside the template, because CreateNewSheet builds the file name from
        /// the workbook's folder. This folder matches when EXCEL_ROOT is unset, since LocalPath
        /// then roots paths at the program's folder.
        /// </summary>
        private static readonly string ReportFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "intex.w", "Report", "MVT");

        private readonly IntexReptServBLClient proxy = new IntexReptServBLClient();
        private readonly Dictionary<string, object> dicParamater;
        private readonly MVLABELData m_Data;

        public LabelJobsTests()
        {
            // Clearing first makes the inserted rows the only ones, which the exact row lists in
            // the search tests need.
            Run("TRUNCATE vaart, vafarben, wastamm, liefdat, stueli, txtind, txtkon");
            Run("INSERT INTO vaart VALUES ('A01', :p0, :p1, 15000, 14500, 'CM'), ('B07', :p2, :p3, 16000, 15500, 'CM')",
                Stored("府绸"), Stored("涤棉府绸"), Stored("帆布"), Stored("全棉帆布"));
            Run("INSERT INTO vafarben VALUES ('A01', '001', :p0)", Stored("大红"));
            Run("INSERT INTO wastamm VALUES ('00', 'A01', :p0, 1500, 1450, 200, 300, :p1, :p2, 'DYE', 'L1', 20260101), "
                + "('00', 'B07', :p3, 1600, 1550, 400, 500, :p4, :p5, 'PRT', 'L1', 20260202)",
                Stored("涤棉府绸"), Stored("涤纶棉纱"), Stored("平纹"), Stored("全棉帆布"), Stored("棉纱"), Stored("斜纹"));
            Run("INSERT INTO liefdat VALUES ('00', 'L1', :p0)", Stored("华纺织造"));
            // Worked case: A01 has 0600 FL PES, 0400 FL CO and 1000 GS PES, which the tests expect
            // as "FACE:60%PES,40%CO" and "GROUND:100%PES". B07's single 1000 "R " CO part has no
            // group label.
            Run("INSERT INTO stueli VALUES (:p0, :p1, 'PES'), (:p0, :p2, 'CO'), (:p0, :p3, 'PES'), (:p4, :p5, 'CO')",
                Pad14 + "A01", "0600" + Pad50 + "FL", "0400" + Pad50 + "FL", "1000" + Pad50 + "GS", Pad14 + "B07", "1000" + Pad50 + "R ");
            // Links A01 to text key P1 with kind WET; txtkon's two P1 lines are the remarks that
            // the tests expect.
            Run("INSERT INTO txtind VALUES ('00', 'P1', 'WET', :p0)", Pad14 + "A01");
            Run("INSERT INTO txtkon VALUES ('00', 'P1', :p0), ('00', 'P1', :p1)", Stored("手洗"), Stored("低温熨烫"));

            // Keeps only the template, so the Single() in Saved finds just the file this test
            // writes.
            foreach (string file in Directory.GetFiles(ReportFolder).Where(f => !f.EndsWith("MVTStandard.xls")))
                File.Delete(file);

            // What the host shell hands to SetUp.
            dicParamater = new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection() }, { "proxy", proxy },
                { "DocType", "MVLABEL" }, { "Company", "TEST" }, { "ExcelFile", @"MVT\MVTStandard.xls" },
            };
            // Built without the settings dictionary, so this object has no Excel agent; only
            // Report builds one.
            m_Data = new MVLABELData { OracleDB = (OracleConnection)dicParamater["OracleDB"], proxy = proxy };
        }

        /// <summary>Text as the ERP stores it: GB2312 bytes as Latin-1 characters.</summary>
        private static string Stored(string text)
        {
            // Encodes to GB2312 bytes and reads them back as Latin-1, one character per byte, so
            // each byte survives as a character in the database.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
        }

        private void Run(string sql, params object[] values)
        {
            // Values are named p0, p1, … by position to match :p0, :p1 in the SQL; a name used
            // twice, as :p0 in the stueli insert, needs its value only once.
            proxy.GetDataSet(sql, values.Select((value, i) => new { value, i }).ToDictionary(p => "p" + p.i, p => p.value));
        }

        /// <summary>The query row that SetUp and Window_Loaded build and btnQuery_Click fills.</summary>
        private static DataRow UIRow(string article, string supart)
        {
            // The row is never added to its table; only its columns and values are read.
            DataTable tableUI = new DataTable("UIData");
            tableUI.Columns.Add("ARTICLE", typeof(string));
            tableUI.Columns.Add("SUPART", typeof(string));
            DataRow dwUI = tableUI.NewRow();
            dwUI["ARTICLE"] = article;
            dwUI["SUPART"] = supart;
            return dwUI;
        }

        /// <summary>The report as btnPrint_Click, btnPrintExcel_Click and btnEXCEL_Click build it.</summary>
        private MVLABELReport Report(DataSet dsSource, out Application excel)
        {
            // A second data object, built with the dictionary, supplies the ExcelAgent. Its Excel
            // application is handed out so tests can check Printed and Visible.
            MVLABELData m_DataX = new MVLABELData(dicParamater) { OracleDB = m_Data.OracleDB, proxy = proxy };
            excel = m_DataX.exAgent._app;
            return new MVLABELReport(dicParamater) { dsSource = dsSource, exAgent = m_DataX.exAgent };
        }

        /// <summary>The sheet that the report filled: the copy just after the template sheet, in the saved workbook.</summary>
        private static ISheet Saved(string pattern, string templateSheet)
        {
            // Single() throws when no file or more than one file matches.
            using (FileStream file = File.OpenRead(Directory.GetFiles(ReportFolder, pattern).Single()))
            {
                HSSFWorkbook book = new HSSFWorkbook(file);
                return book.GetSheetAt(book.GetSheetIndex(templateSheet) + 1);
            }
        }

        private static string Cell(ISheet sheet, int row, int col)
        {
            // Turns 1-based row and column into NPOI's 0-based indexes, as Range's indexer does; a
            // missing row or cell gives null.
            return sheet.GetRow(row - 1)?.GetCell(col - 1)?.StringCellValue;
        }

        [Fact]
        public void Search_FindsArticlesByPrefixAndProcessing_WithDecodedTextAndComposition()
        {
            // "A" and "DY" match A01 with processing DYE; B07, with PRT, is left out.
            DataRow row = Assert.Single(m_Data.BuildMVLABELData(UIRow("A", "DY")).Tables["WASTAMM"].Rows.Cast<DataRow>());

            Assert.Equal("A01", row["VAAART"]);
            Assert.Equal("涤棉府绸", row["des"]);
            Assert.Equal(150.0, row["totwidth"]);
            Assert.Equal("涤纶棉纱", row["yarn"]);
            Assert.Equal("平纹", row["wabind"]);
            Assert.Equal("华纺织造", row["supp"]);
            // Sorted before comparing, because the tests do not rely on the order of the comma
            // list.
            Assert.Equal(new[] { "40%CO", "FACE:60%PES", "GROUND:100%PES" }, row["comp"].ToString().Split(',').OrderBy(s => s));
            Assert.Equal(new[] { "低温熨烫", "手洗" }, row["remark"].ToString().Split(',').OrderBy(s => s));
        }

        [Fact]
        public void Search_WithEmptyInputs_ReturnsEveryArticle()
        {
            DataTable result = m_Data.BuildMVLABELData(UIRow("", "")).Tables["WASTAMM"];

            // Empty inputs filter nothing, and the rows come in article order.
            Assert.Equal(new[] { "A01", "B07" }, result.Rows.Cast<DataRow>().Select(r => r["VAAART"]));
        }

        [Fact]
        public void PrintLabel_FillsPrintsAndSavesTheLabelSheet_AfterThePrinterDialog()
        {
            MVLABELReport report = Report(m_Data.GetLableContent("A01", "001"), out Application excel);

            report.GetReport("EXCEL", "A01", "DirectPrint", 1, true);

            // The dialog entry comes first; "LABEL (2)" is the name NPOI gives the cloned sheet.
            Assert.Equal(new[] { "xlDialogPrinterSetup", "LABEL (2): from page 1, 1 copies" }, excel.Printed);
            ISheet label = Saved("*A01.xls", "LABEL");
            Assert.Equal("A01", Cell(label, 2, 5));
            Assert.Equal("大红", Cell(label, 3, 5));
            Assert.Equal("涤棉府绸", Cell(label, 4, 3));
            Assert.Equal("FACE:60%PES,40%CO" + Environment.NewLine + "GROUND:100%PES", Cell(label, 7, 1));
            Assert.Equal("150 CM(CUT)-145 CM", Cell(label, 10, 4));
            Assert.Equal("300 G/M 200 G/M2", Cell(label, 11, 4));
            Assert.StartsWith(DateTime.Now.Year + "-", Cell(label, 12, 4));
            // The template itself is never written over.
            using (FileStream file = File.OpenRead(Path.Combine(ReportFolder, "MVTStandard.xls")))
                Assert.Null(Cell(new HSSFWorkbook(file).GetSheet("LABEL"), 2, 5));
        }

        [Fact]
        public void LabelExcel_ShowsTheFilledLabelSheet_WithoutPrinting()
        {
            MVLABELReport report = Report(m_Data.GetLableContent("A01", "001"), out Application excel);

            // OpenExcel saves and shows the workbook without printing anything.
            report.GetReport("EXCEL", "A01", "OpenExcel");

            Assert.True(excel.Visible);
            Assert.Empty(excel.Printed);
            Assert.Equal("A01", Cell(Saved("*A01.xls", "LABEL"), 2, 5));
        }

        [Fact]
        public void Export_WritesTheSearchRowsFromRowThree_InTheFixedColumnOrder()
        {
            DataSet setUI = new DataSet();
            setUI.Merge(m_Data.BuildMVLABELData(UIRow("", "")));
            MVLABELReport report = Report(setUI, out Application excel);
            // The test expects WriteExcelReport("EXCEL") to end by showing the workbook when
            // PrintType is OpenExcel.
            report.PrintType = "OpenExcel";

            report.WriteExcelReport("EXCEL");

            Assert.True(excel.Visible);
            // Export rows are written from row three in columns one to ten, with the widths and
            // weights as text, and the date in column twelve.
            ISheet sheet = Saved("*品种资料*.xls", "ARTICLE");
            Assert.Equal(new[] { "A01", "涤棉府绸", "150", "145", "200", "300", "涤纶棉纱", "平纹", "DYE", "华纺织造" },
                Enumerable.Range(1, 10).Select(col => Cell(sheet, 3, col)));
            Assert.Equal("20260101", Cell(sheet, 3, 12));
            Assert.Equal("B07", Cell(sheet, 4, 1));
            Assert.Null(Cell(sheet, 5, 1));
        }

        [Fact]
        public void Remarks_AreTheWetTexts_OnePerLine()
        {
            DataRow article = m_Data.GetLableContent("A01", "").Tables["ARTICLE"].Rows[0];

            string remark = m_Data.GetREMARK(article);

            // Splitting with None keeps empty pieces, so the one empty entry shows an extra line
            // break beside the two remark lines.
            Assert.Equal(new[] { "", "低温熨烫", "手洗" }, remark.Split(new[] { Environment.NewLine }, StringSplitOptions.None).OrderBy(s => s));
        }

        [Fact]
        public void Composition_StartsALineForEachGroup_AndIsEmptyWithoutParts()
        {
            DataRow article = m_Data.GetLableContent("A01", "").Tables["ARTICLE"].Rows[0];
            Assert.Equal("FACE:60%PES,40%CO" + Environment.NewLine + "GROUND:100%PES", m_Data.GetCOMP(article));

            article["VAAART"] = "B07";
            // B07's part has no group label, so its line starts with a bare space; X99 has no
            // parts and gives "".
            Assert.Equal(" 100%CO", m_Data.GetCOMP(article));

            article["VAAART"] = "X99";
            Assert.Equal("", m_Data.GetCOMP(article));
        }

        [Fact]
        public void LabelContent_FallsBackToTheShortName_WhenTheColourHasNoRow()
        {
            Assert.Equal("大红", m_Data.GetLableContent("A01", "001").Tables["ARTICLE"].Rows[0]["VAAKURZBEZ"]);
            // Colour 999 has no vafarben row, so the short name is the article's own from vaart.
            Assert.Equal("府绸", m_Data.GetLableContent("A01", "999").Tables["ARTICLE"].Rows[0]["VAAKURZBEZ"]);
        }
    }
}
