using System.Data;
using Microsoft.Office.Interop.Excel;

namespace WPFExcelReport
{
    /// <summary>
    /// Drives Excel for the reports: opens a template workbook, copies one of its sheets as the sheet to fill,
    /// then prints it, saves the workbook beside the template under a new name, or closes it.
    /// </summary>
    public class ExcelAgent
    {
        public Application _app;
        public string Company;
        public string strExcelFile;
        private Workbook workbook;
        private Worksheet sheet;
        private string fileName;

        public ExcelAgent()
        {
            _app = new Application();
        }

        public void Open(string path)
        {
            workbook = _app.Workbooks.Open(path);
        }

        /// <summary>
        /// Copies the template sheet as the sheet that the next calls write to; the workbook is to be saved as
        /// prefix + stamp + suffix + name, in the template's folder.
        /// </summary>
        public void CreateNewSheet(string name, string templateSheet, string stamp, string prefix, string suffix)
        {
            Worksheet template = (Worksheet)workbook.Worksheets[templateSheet];
            template.Copy(After: template);
            sheet = (Worksheet)workbook.ActiveSheet;
            fileName = workbook.Path + "\\" + prefix + stamp + suffix + name;
        }

        /// <summary>Writes a value into the cell at a row and column counted from 1; every caller passes the flag false.</summary>
        public void SetCellValue(int row, int col, string value, bool flag)
        {
            ((Range)sheet.Cells[row, col]).Value2 = value;
        }

        /// <summary>Writes the table's rows, without a header, with its first value at the row and column given.</summary>
        public void DataTableToExcel(System.Data.DataTable table, int row, int col)
        {
            for (int r = 0; r < table.Rows.Count; r++)
                for (int c = 0; c < table.Columns.Count; c++)
                    SetCellValue(row + r, col + c, table.Rows[r][c].ToString(), false);
        }

        /// <summary>Prints the sheet from the page given; with choosePrinter the printer dialog comes first, and Cancel prints nothing.</summary>
        public void PrintOut(string type, int from, int copies, bool choosePrinter)
        {
            if (choosePrinter && !_app.Dialogs[XlBuiltInDialog.xlDialogPrinterSetup].Show())
                return;
            sheet.PrintOut(From: from, Copies: copies);
        }

        /// <summary>Saves the workbook under the path given, or with "" under the name that CreateNewSheet made.</summary>
        public void Save(string path)
        {
            workbook.SaveAs(path == "" ? fileName : path);
        }

        public void Close()
        {
            workbook.Close();
            _app.Quit();
        }
    }
}
