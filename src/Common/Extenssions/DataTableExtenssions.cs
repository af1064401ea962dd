/*
 * Turns each DataTable row into a new T. A property is matched to a column when its Attr
 * attribute's Description equals the column name, and each cell is converted with TypeConvert.To.
 * The matching runs once, before the row loop, so each row only walks the list of matched property
 * and column pairs. Properties that have no attribute, are not writable or find no column are
 * never set, and keep what new T() gave them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using IxvoLio.Abp.Excel.ConvertType;

namespace IxvoLio.Abp.Common.Extenssions;

/// <summary>
/// DataTable 扩展
/// </summary>
public static class DataTableExtenssions
{
    /// <summary>
    /// DataTable 转 List：属性上 Attr 的 Description 对应列名
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="ignoreCase">列名是否忽略大小写</param>
    /// <returns></returns>
    public static List<T> ToObjList<T, Attr>(this DataTable dt, bool ignoreCase)
        where T : class, new()
        where Attr : DescriptionAttribute
    {
        // With ignoreCase false, a Description "name" does not match a column "Name". With true,
        // it does.
        var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        // 每个带 Attr 的可写属性与其 Description 同名的列，只找一次
        var matches = typeof(T).GetProperties()
            .Where(p => p.CanWrite)
            .Select(p => (Property: p, Description: p.GetCustomAttribute<Attr>()?.Description))
            .Where(m => m.Description != null)
            .Select(m => (m.Property, Column: dt.Columns.Cast<DataColumn>()
                .FirstOrDefault(c => string.Equals(c.ColumnName, m.Description, comparison))))
            .Where(m => m.Column != null)
            .ToList();
        var list = new List<T>();
        foreach (DataRow row in dt.Rows)
        {
            var obj = new T();
            foreach (var (property, column) in matches)
            {
                // A DBNull cell is skipped, so the property keeps its initial value. For example,
                // a double? Score read from a blank cell stays null.
                if (row[column] is DBNull)
                    continue;
                // A Nullable property is set through its underlying type: for double? the cell is
                // converted to double, which SetValue then boxes into the nullable property.
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(obj, TypeConvert.To(row[column], type));
            }

            list.Add(obj);
        }

        return list;
    }
}
