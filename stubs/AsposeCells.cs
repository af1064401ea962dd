// Stand-in for Aspose.Cells, a paid package that no registry here serves: only the members src/
// calls. ClosedXML does the xlsx reading and writing. License always refuses: no key makes it accept.
using System;
using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace Aspose.Cells;

/// <summary>
/// 保存格式
/// </summary>
public enum SaveFormat
{
    Xlsx
}

/// <summary>
/// 证书：本替身总是拒绝
/// </summary>
public class License
{
    public void SetLicense(Stream stream)
    {
        // In this stub every call throws, whatever the stream holds. The real Aspose.Cells
        // License.SetLicense accepts a valid license and throws only on an invalid one.
        throw new InvalidOperationException("The Aspose.Cells stand-in accepts no license.");
    }
}

/// <summary>
/// 工作簿
/// </summary>
public class Workbook
{
    private readonly XLWorkbook _book;

    public Workbook()
    {
        _book = new XLWorkbook();
        _book.AddWorksheet("Sheet1");
    }

    public Workbook(Stream stream)
    {
        _book = new XLWorkbook(stream);
    }

    public Workbook(string path)
    {
        using var stream = File.OpenRead(path);
        _book = new XLWorkbook(stream);
    }

    public WorksheetCollection Worksheets => new(_book);

    public void Save(string path, SaveFormat format)
    {
        using var stream = File.Create(path);
        _book.SaveAs(stream);
    }
}

/// <summary>
/// 工作表集合
/// </summary>
public class WorksheetCollection
{
    private readonly XLWorkbook _book;

    internal WorksheetCollection(XLWorkbook book)
    {
        _book = book;
    }

    public int Count => _book.Worksheets.Count;

    public Worksheet this[int index] => new(_book.Worksheet(index + 1));

    public Worksheet this[string name] =>
        _book.TryGetWorksheet(name, out var sheet) ? new Worksheet(sheet) : null;
}

/// <summary>
/// 工作表
/// </summary>
public class Worksheet
{
    private readonly IXLWorksheet _sheet;

    internal Worksheet(IXLWorksheet sheet)
    {
        _sheet = sheet;
    }

    public string Name
    {
        get => _sheet.Name;
        set => _sheet.Name = value;
    }

    public Cells Cells => new(_sheet);
}

/// <summary>
/// 导入DataTable的选项
/// </summary>
public class ImportTableOptions
{
    public bool IsFieldNameShown { get; set; }
}

/// <summary>
/// 单元格
/// </summary>
public class Cell
{
    private readonly IXLCell _cell;

    internal Cell(IXLCell cell)
    {
        _cell = cell;
    }

    /// <summary>
    /// null, string, double（任何数字）, bool, DateTime
    /// </summary>
    public object Value
    {
        get
        {
            var value = _cell.Value;
            return value.Type switch
            {
                XLDataType.Blank => null,
                XLDataType.Number => value.GetNumber(),
                XLDataType.Boolean => value.GetBoolean(),
                XLDataType.DateTime => value.GetDateTime(),
                _ => value.ToString()
            };
        }
        set => _cell.Value = value is DBNull ? Blank.Value : XLCellValue.FromObject(value);
    }
}

/// <summary>
/// 工作表的单元格，行列从0开始
/// </summary>
public class Cells
{
    private readonly IXLWorksheet _sheet;

    internal Cells(IXLWorksheet sheet)
    {
        _sheet = sheet;
    }

    public int MaxDataRow => (_sheet.LastRowUsed()?.RowNumber() ?? 0) - 1;

    public int MaxDataColumn => (_sheet.LastColumnUsed()?.ColumnNumber() ?? 0) - 1;

    public Cell this[int row, int column] => new(_sheet.Cell(row + 1, column + 1));

    public DataTable ExportDataTable(int firstRow, int firstColumn, int totalRows, int totalColumns,
        bool exportColumnName)
    {
        if (totalRows < 0 || totalColumns < 0)
            throw new ArgumentOutOfRangeException(nameof(totalRows), "The range lies past the last data cell.");
        var table = new DataTable();
        for (var column = 0; column < totalColumns; column++)
        {
            var name = exportColumnName ? this[firstRow, firstColumn + column].Value?.ToString() : null;
            table.Columns.Add(name, typeof(object));
        }

        var row = exportColumnName ? 1 : 0;
        for (; row < totalRows; row++)
        {
            table.Rows.Add(Enumerable.Range(firstColumn, totalColumns)
                .Select(column => this[firstRow + row, column].Value ?? DBNull.Value).ToArray());
        }

        return table;
    }

    public void ImportData(DataTable table, int firstRow, int firstColumn, ImportTableOptions options)
    {
        var row = firstRow;
        if (options.IsFieldNameShown)
        {
            for (var column = 0; column < table.Columns.Count; column++)
                this[row, firstColumn + column].Value = table.Columns[column].ColumnName;
            row++;
        }

        foreach (DataRow dataRow in table.Rows)
        {
            for (var column = 0; column < table.Columns.Count; column++)
                this[row, firstColumn + column].Value = dataRow[column];
            row++;
        }
    }
}
