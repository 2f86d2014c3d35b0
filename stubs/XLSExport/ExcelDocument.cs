// Stand-in for the XLSExport library, which is not to be had: an .xls workbook of one sheet,
// written by the NPOI package. Only what the program calls is here.
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace XLSExport
{
    public class ExcelDocument
    {
        private readonly HSSFWorkbook _workbook = new HSSFWorkbook();
        private readonly ISheet _sheet;

        public ExcelDocument()
        {
            _sheet = _workbook.CreateSheet();
        }

        /// <summary>
        /// NPOI writes text as Unicode, so the code page is kept but changes nothing in the file.
        /// </summary>
        public int CodePage { get; set; }

        public ExcelCell this[int row, int col]
        {
            get
            {
                IRow sheetRow = _sheet.GetRow(row) ?? _sheet.CreateRow(row);
                return new ExcelCell(sheetRow.GetCell(col) ?? sheetRow.CreateCell(col));
            }
        }

        public void Save(Stream stream)
        {
            _workbook.Write(stream);
        }
    }

    public class ExcelCell
    {
        private readonly ICell _cell;

        internal ExcelCell(ICell cell)
        {
            _cell = cell;
        }

        /// <summary>
        /// Strings become text cells, every number a numeric cell.
        /// </summary>
        public object Value
        {
            set
            {
                if (value is string)
                    _cell.SetCellValue((string)value);
                else
                    _cell.SetCellValue(Convert.ToDouble(value));
            }
        }
    }
}
