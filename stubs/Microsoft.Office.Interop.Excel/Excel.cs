// Stand-in for Microsoft.Office.Interop.Excel: Excel is a host program and its interop assembly is not served.
// Only the members that the Excel agent and the screen call. Workbooks are kept as real .xls files through NPOI;
// a Windows path such as C:\intex.w\Report\MVT\MVTStandard.xls is resolved under the folder that the setting
// EXCEL_ROOT names (the program's own folder when it is not set). A printer is a device: printing is recorded
// in Application.Printed, not done, and the printer dialog answers as if the default printer were chosen.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlBuiltInDialog { xlDialogPrinterSetup = 9 }

    public class Application
    {
        /// <summary>Each printer dialog shown and each sheet printed, in order.</summary>
        public readonly List<string> Printed = new List<string>();

        public Application()
        {
            Workbooks = new Workbooks(this);
            Dialogs = new Dialogs(this);
        }

        public bool Visible { get; set; }
        public Workbooks Workbooks { get; }
        public Dialogs Dialogs { get; }

        /// <summary>Nothing runs behind the stand-in, so there is nothing to stop.</summary>
        public void Quit() { }

        internal static string LocalPath(string path)
        {
            string root = Environment.GetEnvironmentVariable("EXCEL_ROOT") ?? AppDomain.CurrentDomain.BaseDirectory;
            string relative = path.Length > 1 && path[1] == ':' ? path.Substring(2) : path;
            return Path.Combine(root, relative.Replace('\\', '/').TrimStart('/'));
        }
    }

    public class Workbooks
    {
        private readonly Application app;

        internal Workbooks(Application app) { this.app = app; }

        public Workbook Open(string Filename)
        {
            using (FileStream file = File.OpenRead(Application.LocalPath(Filename)))
                return new Workbook(app, new HSSFWorkbook(file), Filename.Substring(0, Filename.LastIndexOf('\\')));
        }
    }

    public class Workbook
    {
        internal readonly Application app;
        internal readonly HSSFWorkbook book;

        internal Workbook(Application app, HSSFWorkbook book, string path)
        {
            this.app = app;
            this.book = book;
            Path = path;
        }

        /// <summary>The folder of the workbook's file, as Excel gives it.</summary>
        public string Path { get; }
        public object ActiveSheet { get; internal set; }
        public Sheets Worksheets => new Sheets(this);

        public void SaveAs(object Filename)
        {
            string local = Application.LocalPath((string)Filename);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(local));
            using (FileStream file = File.Create(local))
                book.Write(file);
        }

        public void Close()
        {
            book.Close();
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;

        internal Sheets(Workbook workbook) { this.workbook = workbook; }

        public object this[object Index] => new Worksheet(workbook, workbook.book.GetSheet((string)Index));
    }

    public class Worksheet
    {
        private readonly Workbook workbook;
        internal readonly ISheet sheet;

        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            this.workbook = workbook;
            this.sheet = sheet;
        }

        public string Name => sheet.SheetName;
        public Range Cells => new Range(sheet, 0, 0);

        /// <summary>Copies this sheet to just after the sheet After, as the workbook's active sheet.</summary>
        public void Copy(object After)
        {
            ISheet copy = workbook.book.CloneSheet(workbook.book.GetSheetIndex(sheet));
            workbook.book.SetSheetOrder(copy.SheetName, workbook.book.GetSheetIndex(((Worksheet)After).sheet) + 1);
            workbook.ActiveSheet = new Worksheet(workbook, copy);
        }

        public void PrintOut(object From, object Copies)
        {
            workbook.app.Printed.Add(Name + ": from page " + From + ", " + Copies + " copies");
        }
    }

    public class Range
    {
        private readonly ISheet sheet;
        private readonly int row;
        private readonly int column;

        internal Range(ISheet sheet, int row, int column)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
        }

        /// <summary>The cell at a row and column counted from 1.</summary>
        public object this[object RowIndex, object ColumnIndex] => new Range(sheet, (int)RowIndex - 1, (int)ColumnIndex - 1);

        public object Value2
        {
            set
            {
                IRow cells = sheet.GetRow(row) ?? sheet.CreateRow(row);
                (cells.GetCell(column) ?? cells.CreateCell(column)).SetCellValue(Convert.ToString(value));
            }
        }
    }

    public class Dialogs
    {
        private readonly Application app;

        internal Dialogs(Application app) { this.app = app; }

        public Dialog this[XlBuiltInDialog Index] => new Dialog(app, Index);
    }

    public class Dialog
    {
        private readonly Application app;
        private readonly XlBuiltInDialog kind;

        internal Dialog(Application app, XlBuiltInDialog kind)
        {
            this.app = app;
            this.kind = kind;
        }

        /// <summary>Answers as if the user had chosen the default printer and pressed OK.</summary>
        public bool Show()
        {
            app.Printed.Add(kind.ToString());
            return true;
        }
    }
}
