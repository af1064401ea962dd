/*
 * Starts the excel module as an ABP application, exports a two-row People table to example.xlsx in
 * the temp folder and prints the rows it reads back.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using IxvoLio.Abp.Excel;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;

// 以ABP应用程序承载 excel 模块：初始化时设置证书，之后导出并读回一个DataTable
using var app = await AbpApplicationFactory.CreateAsync<AbpExcelModule>();
await app.InitializeAsync();

var excel = app.ServiceProvider.GetRequiredService<IAsposeExcelExport>();
var table = new DataTable("People");
table.Columns.Add("Name");
table.Columns.Add("Age", typeof(int));
table.Rows.Add("Alice", 30);
table.Rows.Add("Bob", 41);
var path = Path.Combine(Path.GetTempPath(), "example.xlsx");
excel.ExportExcel(table, path);

// The sheet's header row becomes the column names, so this prints "Alice, 30" and then "Bob, 41".
foreach (DataRow row in excel.ExcelToDataTable(path).Rows)
    Console.WriteLine(string.Join(", ", row.ItemArray));

await app.ShutdownAsync();
