using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    /// <summary>Base of the report classes: the Excel agent that fills a template and the data it is filled from.</summary>
    public class BaseReport
    {
        public ExcelAgent exAgent;
        public DataSet dsSource;
        public ArrayList columns;
        public string PrintType;

        public BaseReport() { }
        public BaseReport(Dictionary<string, object> dicParamater) { }

        /// <summary>
        /// "OpenExcel" saves the filled workbook under its new name, so that the template is never written over,
        /// and shows it in Excel.
        /// </summary>
        public virtual void WriteExcelReport(string fileType)
        {
            if (fileType == "OpenExcel")
            {
                exAgent.Save("");
                exAgent._app.Visible = true;
            }
        }
    }
}
