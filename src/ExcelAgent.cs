using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace WPFExcelReport
{
    /// <summary>
    /// Fills an .xls template: copies its sheet for a report, writes values into the workbook's
    /// named cells on that copy and saves the result.
    /// </summary>
    public class ExcelAgent
    {
        public string Company;
        public string strExcelFile;
        private HSSFWorkbook workbook;
        private ISheet sheet;
        private string sheetFile = "";

        public void Open(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                workbook = new HSSFWorkbook(stream);
            }
        }

        /// <summary>
        /// Adds a copy of templateSheet named sheetName, which SetCellValue writes to, and keeps
        /// file as where Save("") writes.
        /// </summary>
        public void CreateNewSheet(string file, string templateSheet, string sheetName, string unused1, string unused2)
        {
            sheet = workbook.CloneSheet(workbook.GetSheetIndex(templateSheet));
            workbook.SetSheetName(workbook.GetSheetIndex(sheet), sheetName);
            sheetFile = file;
        }

        /// <summary>Writes value into the cell that the workbook's defined name refers to.</summary>
        public void SetCellValue(string name, string value)
        {
            IName definedName = workbook.GetName(name);
            if (definedName == null)
            {
                throw new ArgumentException("The template has no cell named " + name);
            }
            CellReference reference = new AreaReference(definedName.RefersToFormula).FirstCell;
            IRow row = sheet.GetRow(reference.Row) ?? sheet.CreateRow(reference.Row);
            ICell cell = row.GetCell(reference.Col) ?? row.CreateCell(reference.Col);
            cell.SetCellValue(value);
        }

        public void Save(string fileName)
        {
            if (workbook == null) return;
            string path = fileName == "" ? sheetFile : fileName;
            string folder = Path.GetDirectoryName(path);
            if (folder != "")
            {
                Directory.CreateDirectory(folder);
            }
            using (FileStream stream = File.Create(path))
            {
                workbook.Write(stream);
            }
        }

        public void Close()
        {
            workbook = null;
            sheet = null;
        }
    }
}
