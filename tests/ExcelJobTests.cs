/*
 * Tests the excel module through IAsposeExcelExport, which is resolved from a service collection
 * that the module was added to but that is never initialized. Each test instance works in its own
 * temporary folder, which Dispose deletes. Most tests write a workbook there and read it back as a
 * DataTable or an object list. Only the startup test runs full application initialization, once
 * without a license file under the base directory and once with one. The last test calls
 * TypeConvert.To directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aspose.Cells;
using IxvoLio.Abp.Common.Extenssions;
using IxvoLio.Abp.Excel;
using IxvoLio.Abp.Excel.ConvertType;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Xunit;

namespace IxvoLio.Abp.Excel.Tests;

/// <summary>
/// 每个功能一个测试，IAsposeExcelExport 取自ABP容器（不初始化应用，初始化在证书检查之后）
/// </summary>
public class ExcelJobTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets a fresh folder, and
    /// Dispose deletes it recursively.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly IAsposeExcelExport _excel;

    public ExcelJobTests()
    {
        var services = new ServiceCollection();
        // AddApplication only registers the module's services, so resolving the exporter never
        // reaches the license step, which throws in InitializeAsync.
        services.AddApplication<AbpExcelModule>();
        _excel = services.BuildServiceProvider().GetRequiredService<IAsposeExcelExport>();
    }

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// 表头 A B C D，两行数据，工作表名 People
    /// </summary>
    private string ExportLetters()
    {
        var table = new DataTable("People");
        foreach (var name in new[] { "A", "B", "C", "D" })
            table.Columns.Add(name);
        table.Rows.Add("a1", "b1", "c1", "d1");
        table.Rows.Add("a2", "b2", "c2", "d2");
        var path = Path.Combine(_folder, "letters.xlsx");
        _excel.ExportExcel(table, path);
        return path;
    }

    private static void AssertTable(DataTable table, string[] columns, params string[][] rows)
    {
        // Column names and every cell are compared as strings. A number read back as the double 30
        // therefore matches "30".
        Assert.Equal(columns, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(rows, table.Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(v => v.ToString()).ToArray()));
    }

    [Fact]
    public async Task Startup_sets_the_license_from_the_virtual_file_system()
    {
        using (var app = await AbpApplicationFactory.CreateAsync<AbpExcelModule>())
        {
            // No license file exists yet, so initialization fails and the module's
            // UserFriendlyException comes back as the inner exception.
            var error = await Assert.ThrowsAnyAsync<Exception>(() => app.InitializeAsync());
            Assert.Equal("get license file error", Assert.IsType<UserFriendlyException>(error.InnerException).Message);
        }

        // The virtual file system is rooted at AppContext.BaseDirectory, so
        // /Aspose/Aspose.Total.lic resolves to this path.
        var file = Path.Combine(AppContext.BaseDirectory, "Aspose", "Aspose.Total.lic");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "<License />");
        try
        {
            using var app = await AbpApplicationFactory.CreateAsync<AbpExcelModule>();
            // The file is found and handed to Aspose.Cells, whose stand-in refuses every license.
            var error = await Assert.ThrowsAnyAsync<Exception>(() => app.InitializeAsync());
            Assert.IsType<InvalidOperationException>(error.InnerException);
        }
        finally
        {
            // Removing the file keeps the first half of this test valid on later runs.
            File.Delete(file);
        }
    }

    [Fact]
    public void ToDataTable_reads_from_the_start_cell_and_falls_back_to_the_first_sheet()
    {
        var path = ExportLetters();
        // Starting at cell (1,1) skips row 0 and column A. Row 1 (b1 c1 d1) becomes the header and
        // row 2 is the only data row.
        string[] columns = { "b1", "c1", "d1" };

        AssertTable(_excel.ToDataTable(path, 1, 1), columns, new[] { "b2", "c2", "d2" });
        using (var stream = File.OpenRead(path))
            AssertTable(_excel.ToDataTable(stream, 1, 1, " "), columns, new[] { "b2", "c2", "d2" });
        // Without a start cell, reading begins at A1, so the exported header A B C D becomes the
        // column names.
        AssertTable(_excel.ToDataTable(path), new[] { "A", "B", "C", "D" },
            new[] { "a1", "b1", "c1", "d1" }, new[] { "a2", "b2", "c2", "d2" });

        var unreadable = Path.Combine(_folder, "unreadable.xlsx");
        File.WriteAllText(unreadable, "not a workbook");
        // A file that is not a workbook gives null rather than an exception.
        Assert.Null(_excel.ToDataTable(unreadable));
    }

    [Fact]
    public void ExcelToDataTable_reads_the_first_sheet_and_an_empty_sheet_gives_no_columns()
    {
        using (var stream = File.OpenRead(ExportLetters()))
            AssertTable(_excel.ExcelToDataTable(stream), new[] { "A", "B", "C", "D" },
                new[] { "a1", "b1", "c1", "d1" }, new[] { "a2", "b2", "c2", "d2" });

        var empty = Path.Combine(_folder, "empty.xlsx");
        // Exporting an empty list leaves a sheet with no used cells. Reading it back gives an
        // empty table rather than an error.
        _excel.ExportExcel(new List<Dictionary<string, object>>(), empty);
        var table = _excel.ExcelToDataTable(empty);
        Assert.Empty(table.Columns);
        Assert.Empty(table.Rows);
    }

    public class Person
    {
        /// <summary>
        /// "name" differs in case from the exported column Name. ExcelToObjectList still fills
        /// Name, so it matches ignoring case.
        /// </summary>
        [Description("name")] public string Name { get; set; }
        [Description("Age")] public int Age { get; set; }
        /// <summary>
        /// Day comes from a numeric column: 1 converts to Monday and 5 to Friday.
        /// </summary>
        [Description("Day")] public DayOfWeek Day { get; set; }
        [Description("Score")] public double? Score { get; set; }
        /// <summary>
        /// No column is named Missing, so Note keeps its initializer "default".
        /// </summary>
        [Description("Missing")] public string Note { get; set; } = "default";
    }

    [Fact]
    public void ExcelToObjectList_matches_columns_by_description()
    {
        var table = new DataTable();
        table.Columns.Add("Name");
        table.Columns.Add("Age", typeof(int));
        table.Columns.Add("Day", typeof(int));
        table.Columns.Add("Score", typeof(double));
        table.Rows.Add("Alice", 30, 1, 1.5);
        // The DBNull Score is written as a blank cell and read back as DBNull. That cell is
        // skipped, so Score stays null.
        table.Rows.Add("Bob", 41, 5, DBNull.Value);
        var path = Path.Combine(_folder, "people.xlsx");
        _excel.ExportExcel(table, path);

        var people = _excel.ExcelToObjectList<Person, DescriptionAttribute>(path);

        Assert.Equal(new[] { "Alice", "Bob" }, people.Select(p => p.Name));
        // Age is read back as the double 30 and converted to the int 30.
        Assert.Equal(new[] { 30, 41 }, people.Select(p => p.Age));
        Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, people.Select(p => p.Day));
        Assert.Equal(new double?[] { 1.5, null }, people.Select(p => p.Score));
        Assert.All(people, p => Assert.Equal("default", p.Note));
    }

    [Fact]
    public void ToObjList_compares_column_names_by_case_unless_told_to_ignore_it()
    {
        var table = new DataTable();
        table.Columns.Add("Name");
        table.Rows.Add("Alice");

        // An ordinal comparison finds no column for "name", so Name stays null. Ignoring case
        // matches the column "Name".
        Assert.Null(table.ToObjList<Person, DescriptionAttribute>(false).Single().Name);
        Assert.Equal("Alice", table.ToObjList<Person, DescriptionAttribute>(true).Single().Name);
    }

    [Fact]
    public void ExportExcel_writes_a_DataTable_with_a_header_row_to_a_sheet_named_after_it()
    {
        var table = new DataTable("People");
        table.Columns.Add("Name");
        table.Columns.Add("Age", typeof(int));
        table.Rows.Add("Alice", 30);

        // This overload hands the built Workbook to the callback, so the test can inspect its
        // cells directly.
        _excel.ExportExcel(table, book =>
        {
            // The sheet takes the DataTable's TableName. The header is on row 0 and the data
            // starts at row 1.
            var sheet = book.Worksheets[0];
            Assert.Equal("People", sheet.Name);
            Assert.Equal("Name", sheet.Cells[0, 0].Value);
            Assert.Equal("Age", sheet.Cells[0, 1].Value);
            Assert.Equal("Alice", sheet.Cells[1, 0].Value);
            // The int 30 is stored as a number and read back as a double, hence 30d.
            Assert.Equal(30d, sheet.Cells[1, 1].Value);
        });
    }

    [Fact]
    public void ExportExcel_writes_dictionaries_under_the_first_ones_keys()
    {
        var path = Path.Combine(_folder, "list.xlsx");
        // Per the test name, the columns come from the first dictionary's keys, giving the header
        // Name, Age.
        _excel.ExportExcel(new[]
        {
            new Dictionary<string, object> { ["Name"] = "Alice", ["Age"] = 30 },
            new Dictionary<string, object> { ["Name"] = "Bob", ["Age"] = 41 }
        }, path);

        AssertTable(_excel.ExcelToDataTable(path), new[] { "Name", "Age" },
            new[] { "Alice", "30" }, new[] { "Bob", "41" });
    }

    [Fact]
    public void TypeConvert_tries_each_step_in_order()
    {
        Assert.Equal(5, TypeConvert.To("5", typeof(int)));
        // In de-DE the comma is the decimal separator, so "1,5" parses as 1.5.
        Assert.Equal(1.5, TypeConvert.To("1,5", typeof(double), new CultureInfo("de-DE")));
        Assert.Equal(2, TypeConvert.To(2.0, typeof(int)));
        // The double 2.0 becomes the enum member with value 2, which is Tuesday.
        Assert.Equal(DayOfWeek.Tuesday, TypeConvert.To(2.0, typeof(DayOfWeek)));
        Assert.Equal(5m, TypeConvert.To(5, typeof(decimal)));
        // A null value gives null even for a non-nullable target, not default(int).
        Assert.Null(TypeConvert.To(null, typeof(int)));
    }
}
