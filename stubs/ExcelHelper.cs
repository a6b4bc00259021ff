// Stand-in for the maker's Excel tool (Zalvotia.Abp.ExcelTool, not served): writes .xlsx files
// with NPOI, either a new sheet with a header row or a filled copy of a template.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Zalvotia.Abp.ExcelTool.Exports;

public static class ExcelHelper
{
    public class Column
    {
        public string Title { get; set; }

        public int Width { get; set; }
    }

    public static Task<byte[]> GetExportDataAsync(string title, List<Column> columns, int rowCount,
        Func<int, int, object> getValue)
    {
        var workbook = new XSSFWorkbook();
        var sheet = workbook.CreateSheet(title);
        var header = sheet.CreateRow(0);
        for (var col = 0; col < columns.Count; col++)
        {
            header.CreateCell(col).SetCellValue(columns[col].Title);
            sheet.SetColumnWidth(col, columns[col].Width * 256);
        }

        Fill(sheet, 1, rowCount, 0, columns.Count, getValue);
        return Task.FromResult(ToBytes(workbook));
    }

    public static Task<byte[]> GetExportDataAsync(string templatePath, int sheetIndex, int startRow, int rowCount,
        int startCol, int colCount, Func<int, int, object> getValue)
    {
        IWorkbook workbook;
        using (var file = File.OpenRead(templatePath.Replace('\\', Path.DirectorySeparatorChar)))
        {
            workbook = new XSSFWorkbook(file);
        }

        Fill(workbook.GetSheetAt(sheetIndex), startRow, rowCount, startCol, colCount, getValue);
        return Task.FromResult(ToBytes(workbook));
    }

    private static void Fill(ISheet sheet, int startRow, int rowCount, int startCol, int colCount,
        Func<int, int, object> getValue)
    {
        for (var row = 0; row < rowCount; row++)
        {
            var sheetRow = sheet.GetRow(startRow + row) ?? sheet.CreateRow(startRow + row);
            for (var col = 0; col < colCount; col++)
            {
                var value = getValue(row, col);
                if (value == null)
                {
                    continue;
                }

                var cell = sheetRow.GetCell(startCol + col) ?? sheetRow.CreateCell(startCol + col);
                switch (value)
                {
                    case DateTime time:
                        cell.SetCellValue(time.ToString("yyyy-MM-dd HH:mm:ss"));
                        break;
                    case byte or short or int or long or float or double or decimal:
                        cell.SetCellValue(Convert.ToDouble(value));
                        break;
                    default:
                        cell.SetCellValue(value.ToString());
                        break;
                }
            }
        }
    }

    private static byte[] ToBytes(IWorkbook workbook)
    {
        using var stream = new MemoryStream();
        workbook.Write(stream, true);
        return stream.ToArray();
    }
}
