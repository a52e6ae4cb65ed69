/*
 * Describes each column picked for a projection out of DataTables held by an fcManifest, together
 * with the value filters applied to it. An fcSelectColumn resolves its source DataColumn either
 * directly or from a "table.column" name, converts include and exclude lists to that column's
 * type, and keeps optional min and max bounds as a double or a string. DestColumn lazily adds a
 * matching column to an output table and caches it, while ApplyFilter decides whether a single
 * value passes the filters. fcSelectColumnList is an ArrayList that builds these objects with its
 * shared manifest through a set of Add overloads.
 */
using System;
using System.Collections;
using System.Data;

namespace DataControls
{
    /// <summary>
    /// Pairs a source column with its output column and its filters. source_column must be resolved
    /// before Include and Exclude are assigned if their values are to be converted to the column
    /// type, and both constructors keep that order.
    /// </summary>
    public class fcSelectColumn
    {
        private DataColumn source_column;
        /// <summary>
        /// Output column created by DestColumn; cleared whenever the source changes, so the next
        /// DestColumn call builds a new one.
        /// </summary>
        private DataColumn dest_column;

        private fcManifest manifest;

        private string alias;
        /// <summary>
        /// Include and exclude hold values in the column's type when a column was known at
        /// assignment; min and max hold a double or a string as produced by CastDoubleOrString.
        /// </summary>
        private ArrayList include;
        private ArrayList exclude;
        private object min, max;

        public fcSelectColumn(fcManifest manifest, DataColumn column, string alias,
            object include, object exclude, object minValue, object maxValue)
        {
            this.manifest = manifest;
            source_column = column;
            this.alias = alias;
            this.alias = alias;
            this.Include = include;
            this.Exclude = exclude;
            // Bounds are kept only when the column is resolved; with a null column any min and max
            // passed in are dropped and ApplyFilter checks no range.
            if (source_column != null)
            {
                if (minValue != null)
                    min = CastDoubleOrString(minValue);
                if (maxValue != null)
                    max = CastDoubleOrString(maxValue);
            }
        }

        public fcSelectColumn(fcManifest manifest, string column, string alias,
            object include, object exclude, object minValue, object maxValue)
        {
            this.manifest = manifest;
            // Resolves source_column from "table.column" through the manifest before Include and
            // Exclude run, so their values can be converted to the column type.
            this.SourceName = column;
            this.alias = alias;
            this.Include = include;
            this.Exclude = exclude;
            if (source_column != null)
            {
                if (minValue != null)
                    min = CastDoubleOrString(minValue);
                if (maxValue != null)
                    max = CastDoubleOrString(maxValue);
            }
        }

        /// <summary>
        /// Accepts null, an ArrayList (kept as given, not converted), an Array, or a single value
        /// type or string, and stores an ArrayList of values that a value must match. Values go
        /// through Convert.ChangeType to the column's DataType when a column is known, so an int 5
        /// given for an Int64 column is stored as 5L and later matches through ArrayList.Contains,
        /// which compares with Equals.
        /// </summary>
        public object Include
        {
            get { return include; }
            set
            {
                if (value == null)
                {
                    include = null;
                    return;
                }
                if (value is ArrayList)
                {
                    include = value as ArrayList;
                    return;
                }
                if (value is Array)
                {
                    // A converted Array then falls through to the checks below, which an Array
                    // matches neither of, so the converted list stands.
                    if (source_column != null)
                    {
                        include = new ArrayList();
                        foreach (object obj in value as Array)
                            include.Add(Convert.ChangeType(obj, source_column.DataType));
                    }
                    else
                    {
                        include = new ArrayList(value as Array);
                        return;
                    }
                }
                // A single value becomes a one-item list, e.g. the string "7" for an Int32 column
                // is stored as 7. A value of any other reference type matches no branch and leaves
                // the previous list in place.
                if (value is ValueType)
                {
                    include = new ArrayList();
                    if (source_column != null)
                        value = Convert.ChangeType(value, source_column.DataType);
                    include.Add(value);
                    return;
                }
                if (value is string)
                {
                    include = new ArrayList();
                    if (source_column != null)
                        value = Convert.ChangeType(value, source_column.DataType);
                    include.Add(value);
                }
            }
        }

        /// <summary>
        /// Mirrors Include. Null, an ArrayList, an Array or a single value or string gives the list of
        /// values to reject.
        /// </summary>
        public object Exclude
        {
            get { return exclude; }
            set
            {
                if (value == null)
                {
                    exclude = null;
                    return;
                }
                if (value is ArrayList)
                {
                    exclude = value as ArrayList;
                    return;
                }
                if (value is Array)
                {
                    if (source_column != null)
                    {
                        exclude = new ArrayList();
                        foreach (object obj in value as Array)
                            exclude.Add(Convert.ChangeType(obj, source_column.DataType));
                    }
                    else
                    {
                        exclude = new ArrayList(value as Array);
                        return;
                    }
                }
                // Single values and strings share one branch here, with the same conversion to the
                // column type as Include.
                if (value is ValueType || value is string)
                {
                    exclude = new ArrayList();
                    if (source_column != null)
                        value = Convert.ChangeType(value, source_column.DataType);
                    exclude.Add(value);
                }
            }
        }

        public DataColumn SourceColumn
        {
            get { return source_column; }
            set
            {
                // Assigning a column directly also drops the cached output column.
                source_column = value;
                dest_column = null;
            }
        }

        public string SourceName
        {
            get
            {
                // Reads back as "table.column" from the resolved column, or null when none is set.
                if (source_column == null)
                    return null;
                return source_column.Table.TableName + '.' + source_column.ColumnName;
            }
            set
            {
                // Splits on '.', looks the table up by the first part through the manifest and the
                // column by the second part through fcManifest.MapDataColumn. For example
                // "Orders.Total" uses table "Orders" and column "Total", "a.b.c" uses "a" and "b",
                // and a name with no dot or a null name leaves the column null.
                string[] parts = value == null ? null : value.Split('.');
                DataTable t = parts == null || parts.Length < 2 ? null : manifest[parts[0]];
                source_column = t == null ? null : fcManifest.MapDataColumn(t, parts[1]);
                dest_column = null;
            }
        }

        /// <summary>
        /// Creates the output column on the first call and returns that same object afterwards,
        /// even if a different table is passed. Its type copies the source column's DataType, so
        /// source_column must be set.
        /// </summary>
        public DataColumn DestColumn(DataTable dest_table)
        {
            if (dest_column == null)
            {
                // The name is the alias, or the source column name when the alias is null or
                // empty. If the table already has it, a number starting at 1 is appended until the
                // name is free, e.g. with "Total" and "Total1" taken the column becomes "Total2".
                string column_name = alias == null || alias.Length == 0 ? source_column.ColumnName : alias;
                if (dest_table.Columns.Contains(column_name))
                {
                    int q = 1;
                    while (true)
                    {
                        string new_name = column_name + q.ToString();
                        if (!dest_table.Columns.Contains(new_name))
                        {
                            column_name = new_name;
                            break;
                        }
                        q++;
                    }
                }
                dest_column = new DataColumn(column_name, source_column.DataType);
                dest_table.Columns.Add(dest_column);
            }
            return dest_column;
        }

        /// <summary>
        /// Tests a value against include, exclude, min and max in that order and returns false at
        /// the first failed test. With include set, DBNull and any value not equal to a listed item
        /// fail; a value found in exclude fails.
        /// </summary>
        public bool ApplyFilter(object value)
        {
            if (include != null)
            {
                if (value is DBNull)
                    return false;
                if (!include.Contains(value))
                    return false;
            }

            if (exclude != null && exclude.Contains(value))
                return false;

            if (min != null)
            {
                if (value == null)
                    return false;
                // A string bound compares the value's text with String.CompareTo; a numeric bound
                // compares doubles, so the value must then be numeric or bool. For example min
                // 10.0 rejects 7 (7.0 is below 10.0) and accepts 10, and min "B" rejects "Apple".
                // DBNull fails a numeric bound outright.
                if (min is string)
                {
                    if (CastDoubleOrString(value).ToString().CompareTo(min) < 0)
                        return false;
                }
                else if (value is DBNull || (double)min > (double)CastDoubleOrString(value))
                    return false;

            }

            // Mirrors the min check with the comparison reversed, so a value equal to max passes.
            if (max != null)
            {
                if (value == null)
                    return false;
                if (max is string)
                {
                    if (CastDoubleOrString(value).ToString().CompareTo(max) > 0)
                        return false;
                }
                else if (value is DBNull || (double)max < (double)CastDoubleOrString(value))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Normalises a value for range comparison: all numeric types become double, bool becomes
        /// a double 1 or 0, and anything else becomes its ToString text.
        /// </summary>
        public static object CastDoubleOrString(object value)
        {
            if (value == null)
                return null;
            // For example an int 3, a decimal 2.5 and a ulong 7 become 3.0, 2.5 and 7.0, so bounds
            // and values of different numeric types compare as doubles.
            if (value is long || value is int || value is short || value is sbyte
                || value is ulong || value is uint || value is ushort || value is byte
                || value is float || value is double || value is decimal)
                return Convert.ToDouble(value);
            if (value is bool)
                return ((bool)value) ? 1.0 : 0.0;
            // Other types such as DateTime or char give their ToString text and are then compared
            // as text in ApplyFilter.
            return value.ToString();
        }
    }

    /// <summary>
    /// Holds fcSelectColumn objects that share one manifest; every Add overload builds the column
    /// with that manifest, appends it and returns it so the caller can adjust it further.
    /// </summary>
    public class fcSelectColumnList: ArrayList
    {
        private fcManifest manifest;
        public fcSelectColumnList(fcManifest manifest)
        {
            this.manifest = manifest;
        }


        /// <summary>
        /// Hides the ArrayList indexer with a typed read-only one; an entry that is not an
        /// fcSelectColumn, added through the base methods, reads as null.
        /// </summary>
        public new fcSelectColumn this[int index]
        {
            get { return base[index] as fcSelectColumn; }
        }

        /// <summary>
        /// The overloads differ only in which arguments they pass on; omitted filters and bounds
        /// are null, which ApplyFilter treats as no restriction, and a string column is resolved
        /// through SourceName.
        /// </summary>
        public fcSelectColumn Add(DataColumn column, string alias, 
            object include, object exclude, object minValue, object maxValue)
        {
            fcSelectColumn col = new fcSelectColumn(manifest, column, alias, include, exclude, minValue, maxValue);
            base.Add(col);
            return col;
        }

        public fcSelectColumn Add(string column, string alias, 
            object include, object exclude, object minValue, object maxValue)
        {
            fcSelectColumn col = new fcSelectColumn(manifest, column, alias, include, exclude, minValue, maxValue);
            base.Add(col);
            return col;
        }

        public fcSelectColumn Add(DataColumn column, string alias, 
            object minValue, object maxValue)
        {
            fcSelectColumn col = new fcSelectColumn(manifest, column, alias, null, null, minValue, maxValue);
            base.Add(col);
            return col;
        }

        public fcSelectColumn Add(string column, string alias, 
            object minValue, object maxValue)
        {
            fcSelectColumn col = new fcSelectColumn(manifest, column, alias, null, null, minValue, maxValue);
            base.Add(col);
            return col;
        }

        public fcSelectColumn Add(DataColumn column, string alias)
        {
            fcSelectColumn col = new fcSelectColumn(manifest, column, alias, null, null, null, null);
            base.Add(col);
            return col;
        }

        public fcSelectColumn Add(string column, string alias)
        {
            fcSelectColumn col = new fcSelectColumn(manifest, column, alias, null, null, null, null);
            base.Add(col);
            return col;
        }

        /// <summary>
        /// Without an alias the output column takes the source column's name.
        /// </summary>
        public fcSelectColumn Add(DataColumn column)
        {
            fcSelectColumn col = new fcSelectColumn(manifest, column, null, null, null, null, null);
            base.Add(col);
            return col;
        }

        public fcSelectColumn Add(string column)
        {
            fcSelectColumn col = new fcSelectColumn(manifest, column, null, null, null, null, null);
            base.Add(col);
            return col;
        }


    }
}
