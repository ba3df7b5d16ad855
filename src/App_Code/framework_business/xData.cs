/*
 * Maps the entity classes onto SQLite tables by reflection. Select turns a criteria string into a
 * parameterized WHERE clause, runs it through Query, and copies each row's columns back into a new
 * instance's public fields; SaveTyped, UpdateTyped and DeleteTyped build their statements from the
 * same fields. Each call opens and disposes its own connection, named by a connection string
 * ("site", "central" or "alt"), so calls share no state and no transaction spans two of them. The
 * surface helpers pivot field-data rows into one DataTable per surface, then narrow, search, sort
 * and page it in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace framework_business
{
    /// <summary>
    /// Typed reads and writes: the table is prefix + the class name less its leading "o", the columns are the class's public fields.
    /// Criteria are comma lists of fields and values matched pairwise; a value may start with ~&lt;=, ~&gt;=, ~&lt;, ~&gt; or ~() (a|b).
    /// </summary>
    public static class xData
    {
        /// <summary>
        /// Every field and value pair is ANDed; central reads the "central" connection string
        /// instead of "site".
        /// </summary>
        public static ArrayList GetTypedByCriteriaSpecific(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = "pal_", bool central = false)
        {
            return Select(central ? "central" : "site", type, fields, values, orderBy, prefix, false);
        }

        /// <summary>
        /// Pairs other than ~() lists become prefix matches, value || '%', with the value passed as
        /// text: "Sm" finds "Smith", and SQLite's LIKE ignores ASCII case.
        /// </summary>
        public static ArrayList GetTypedByCriteriaBegins(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = "pal_", bool central = false)
        {
            return Select(central ? "central" : "site", type, fields, values, orderBy, prefix, true);
        }

        /// <summary>
        /// Loads every matching row just to count them.
        /// </summary>
        public static bool VerifyExists(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = "pal_", bool central = false)
        {
            return GetTypedByCriteriaSpecific(keyField, type, fields, values, orderBy, prefix, central).Count > 0;
        }

        /// <summary>
        /// Example: an oSubscriber saved with keyField "recId" inserts name, email and isActive
        /// into pal_Subscriber and returns the new row id, which last_insert_rowid can give because
        /// it runs on the same connection.
        /// </summary>
        public static int SaveTyped(string keyField, Type type, object obj, string prefix = "pal_", bool central = false)
        {
            List<string> names = new List<string>();
            using (SqliteConnection cn = Open(central ? "central" : "site"))
            using (SqliteCommand cmd = cn.CreateCommand())
            {
                foreach (FieldInfo f in type.GetFields())
                {
                    // The key is compared ignoring case, so "RecId" still leaves recId out for the
                    // database to assign.
                    if (string.Equals(f.Name, keyField, StringComparison.OrdinalIgnoreCase)) continue;
                    names.Add(f.Name);
                    cmd.Parameters.AddWithValue("@" + f.Name, ToDb(f.GetValue(obj)));
                }
                cmd.CommandText = "INSERT INTO " + Table(type, prefix) + " (" + string.Join(",", names) + ") VALUES (@" + string.Join(",@", names) + "); SELECT last_insert_rowid();";
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Every non-key field is written, so an object filled only in part overwrites the other
        /// columns with its defaults; returns true when at least one row matched keyValue.
        /// </summary>
        public static bool UpdateTyped(string keyField, string keyValue, Type type, object obj, string prefix = "pal_", bool central = false)
        {
            List<string> sets = new List<string>();
            using (SqliteConnection cn = Open(central ? "central" : "site"))
            using (SqliteCommand cmd = cn.CreateCommand())
            {
                foreach (FieldInfo f in type.GetFields())
                {
                    if (string.Equals(f.Name, keyField, StringComparison.OrdinalIgnoreCase)) continue;
                    sets.Add(f.Name + " = @" + f.Name);
                    cmd.Parameters.AddWithValue("@" + f.Name, ToDb(f.GetValue(obj)));
                }
                cmd.Parameters.AddWithValue("@key__", keyValue);
                cmd.CommandText = "UPDATE " + Table(type, prefix) + " SET " + string.Join(",", sets) + " WHERE " + keyField + " = @key__";
                return cmd.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// Returns false when no row has keyValue.
        /// </summary>
        public static bool DeleteTyped(string keyField, string keyValue, Type type, string prefix = "pal_", bool central = false)
        {
            using (SqliteConnection cn = Open(central ? "central" : "site"))
            using (SqliteCommand cmd = cn.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM " + Table(type, prefix) + " WHERE " + keyField + " = @key__";
                cmd.Parameters.AddWithValue("@key__", keyValue);
                return cmd.ExecuteNonQuery() > 0;
            }
        }

        public static bool SaveTypedCollection(string keyField, Type type, ArrayList list, string prefix = "pal_", bool central = false)
        {
            bool saved = true;
            foreach (object obj in list)
                saved = SaveTyped(keyField, type, obj, prefix, central) > 0 && saved;
            return saved;
        }

        public static bool UpdateTypedCollection(string keyField, Type type, ArrayList list, string prefix = "pal_", bool central = false)
        {
            bool updated = true;
            foreach (object obj in list)
                updated = UpdateTyped(keyField, type.GetField(keyField).GetValue(obj).ToString(), type, obj, prefix, central) && updated;
            return updated;
        }

        /// <summary>Runs the code's T-SQL on SQLite: "+" next to a string literal is read as "||".</summary>
        public static DataTable GetCustomTypedTable(string sql)
        {
            // Only a + beside a quote is rewritten: 'x-' + code becomes 'x-' ||  code, while a + b
            // between columns stays an addition.
            return Query("site", Regex.Replace(sql, @"(?<=')\s*\+|\+\s*(?=')", " || "), null);
        }

        /// <summary>The surface's items as a table: a row per item with recId and a column per field name (checkboxes "1"/"0").</summary>
        public static DataTable GetSurfaceData(int surfaceId, bool includeDeleted)
        {
            DataTable dt = new DataTable();
            // Field names become columns, so two fields of one surface with the same name throw
            // DuplicateNameException.
            dt.Columns.Add("recId", typeof(int));
            Dictionary<int, oSurfaceField> fields = new Dictionary<int, oSurfaceField>();
            foreach (oSurfaceField f in GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence"))
            {
                fields[f.recId] = f;
                dt.Columns.Add(f.surfaceFieldName);
            }
            // Without includeDeleted the criteria add isDeleted = 0: for surface 5 the values
            // become "5,0".
            foreach (oSurfaceItem item in GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), includeDeleted ? "surfaceId" : "surfaceId,isDeleted", surfaceId + (includeDeleted ? "" : ",0"), "recId"))
            {
                DataRow dr = dt.NewRow();
                dr["recId"] = item.recId;
                // One query per item; data rows of fields not on this surface are skipped, a
                // repeated field keeps its last value, and a field with no data stays DBNull.
                foreach (oSurfaceFieldData d in GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId", item.recId.ToString()))
                {
                    oSurfaceField f;
                    if (fields.TryGetValue(d.surfaceFieldID, out f))
                        dr[f.surfaceFieldName] = f.surfaceFieldTypeId == pNums.FieldType.Checkbox.GetHashCode() ? (d.surfaceFieldValueBool ? "1" : "0") : d.surfaceFieldValueChar;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>The number of the surface's items (GetSurfaceData's rows), narrowed to itemId and to the comma list itemsList when given.</summary>
        public static int GetSurfaceDataCount(int surfaceId, int itemId, string itemsList)
        {
            // Counts without searchValue, so it gives the total before any search.
            return NarrowSurfaceData(GetSurfaceData(surfaceId, false), itemId, itemsList).Count;
        }

        /// <summary>A page of the surface's items narrowed as the count does, holding searchValue in any column, ordered by sortColumn
        /// ("name asc|desc", none when empty), length rows from start (all when length is -1). userId narrows nothing.</summary>
        public static DataTable GetSurfaceDataPaged(int surfaceId, int start, int length, string sortColumn, string searchValue, int userId, int itemId, string itemsList)
        {
            DataTable dt = GetSurfaceData(surfaceId, false), found = dt.Clone();
            foreach (DataRow dr in NarrowSurfaceData(dt, itemId, itemsList))
                if (string.IsNullOrEmpty(searchValue) || Array.Exists(dr.ItemArray, v => v.ToString().IndexOf(searchValue, StringComparison.OrdinalIgnoreCase) >= 0))
                    found.ImportRow(dr);
            if (!string.IsNullOrEmpty(sortColumn))
            {
                // Field columns hold strings, so they sort as text ("10" before "9"); recId is an
                // int and sorts by number. A name that isn't a column throws.
                found.DefaultView.Sort = sortColumn;
                found = found.DefaultView.ToTable();
            }
            DataTable page = found.Clone();
            // With 25 rows, start 20 and length 10 give rows 20 to 24; length -1 runs to the end,
            // and a start past the last row gives an empty page.
            for (int i = start; i < found.Rows.Count && (length < 0 || i < start + length); i++)
                page.ImportRow(found.Rows[i]);
            return page;
        }

        static List<DataRow> NarrowSurfaceData(DataTable dt, int itemId, string itemsList)
        {
            // Both filters must pass. An empty itemsList splits to one empty entry, so the
            // string.Empty test is what turns the list filter off; "3, 7" keeps items 3 and 7
            // after trimming. A null itemsList throws.
            List<string> items = new List<string>(Array.ConvertAll(itemsList.Split(','), i => i.Trim()));
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow dr in dt.Rows)
                if ((itemId == 0 || dr["recId"].ToString() == itemId.ToString()) && (itemsList == string.Empty || items.Contains(dr["recId"].ToString())))
                    rows.Add(dr);
            return rows;
        }

        /// <summary>
        /// Criteria names are found on the type ignoring case and written with the member's own
        /// name; values are split on commas, so a value can't hold one, and an unknown name or
        /// fewer values than names throws.
        /// </summary>
        internal static ArrayList Select(string connection, Type type, string fields, string values, string orderBy, string prefix, bool begins)
        {
            List<SqliteParameter> args = new List<SqliteParameter>();
            List<string> where = new List<string>();
            if (!string.IsNullOrEmpty(fields))
            {
                string[] names = fields.Split(','), vals = values.Split(',');
                for (int i = 0; i < names.Length; i++)
                {
                    FieldInfo f = type.GetField(names[i].Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    // <= and >= are tried before < and >, so "~<=5" gives <= and 5 rather than <
                    // and =5; as the first criterion "~()3|4" gives IN (@p0,@p1). A value without
                    // a ~ form is matched with =.
                    Match m = Regex.Match(vals[i], @"^~(<=|>=|<|>|\(\))(.*)$");
                    string op = m.Success ? m.Groups[1].Value : "=", val = m.Success ? m.Groups[2].Value : vals[i];
                    if (op == "()")
                    {
                        List<string> inList = new List<string>();
                        foreach (string v in val.Split('|'))
                            inList.Add(Param(args, FromText(v, f.FieldType)));
                        where.Add(f.Name + " IN (" + string.Join(",", inList) + ")");
                    }
                    else if (begins)
                        where.Add(f.Name + " LIKE " + Param(args, val) + " || '%'");
                    else
                        where.Add(f.Name + " " + op + " " + Param(args, FromText(val, f.FieldType)));
                }
            }
            // orderBy is placed as SQL text, for example "sequence".
            string sql = "SELECT * FROM " + Table(type, prefix) + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "") + (string.IsNullOrEmpty(orderBy) ? "" : " ORDER BY " + orderBy);

            ArrayList list = new ArrayList();
            foreach (DataRow dr in Query(connection, sql, args).Rows)
            {
                object obj = Activator.CreateInstance(type);
                // Columns missing from the result, or NULL, leave the field at its initializer;
                // others are converted with invariant culture, so stored 1/0 turn back into bools
                // and integers into int.
                foreach (FieldInfo f in type.GetFields())
                    if (dr.Table.Columns.Contains(f.Name) && dr[f.Name] != DBNull.Value)
                        f.SetValue(obj, Convert.ChangeType(dr[f.Name], f.FieldType, CultureInfo.InvariantCulture));
                list.Add(obj);
            }
            return list;
        }

        internal static DataTable Query(string connection, string sql, List<SqliteParameter> args)
        {
            DataTable dt = new DataTable();
            using (SqliteConnection cn = Open(connection))
            using (SqliteCommand cmd = new SqliteCommand(sql, cn))
            {
                if (args != null)
                    foreach (SqliteParameter p in args) cmd.Parameters.Add(p);
                // Filling a DataTable reads every row before the connection is disposed, so
                // callers get data that outlives it.
                using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
                    da.Fill(dt);
            }
            return dt;
        }

        static SqliteConnection Open(string connection)
        {
            // A connection name absent from the configuration gives null and throws here.
            SqliteConnection cn = new SqliteConnection(ConfigurationManager.ConnectionStrings[connection].ConnectionString);
            cn.Open();
            return cn;
        }

        static string Table(Type type, string prefix)
        {
            // typeof(oSurfaceField) with the default prefix gives pal_SurfaceField.
            return prefix + type.Name.Substring(1);
        }

        static string Param(List<SqliteParameter> args, object value)
        {
            // Names follow the list's count, @p0, @p1 and so on, so they stay unique across every
            // criterion of one query.
            string name = "@p" + args.Count;
            args.Add(new SqliteParameter(name, value));
            return name;
        }

        /// <summary>A criteria value in the member's type (dates as DateTime.ToShortDateString writes them), ready for the database.</summary>
        static object FromText(string value, Type type)
        {
            // Only "1" or "true" in any case is true: "yes" matches false.
            if (type == typeof(bool)) return value == "1" || value.ToLower() == "true" ? 1 : 0;
            // Parsed with the current culture, then written in the stored text form so = and range
            // comparisons line up with saved values.
            if (type == typeof(DateTime)) return ToDb(DateTime.Parse(value));
            if (type == typeof(string)) return value;
            // Other types convert from text, "12" to 12 for an int; text that doesn't convert
            // throws FormatException.
            return Convert.ChangeType(value, type);
        }

        static object ToDb(object value)
        {
            // Writes store bools as 1/0 and DateTimes as sortable text down to the second, the
            // same forms FromText produces for criteria.
            if (value is bool) return (bool)value ? 1 : 0;
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            return value;
        }
    }

    /// <summary>The same typed reader on the legacy user store (the "alt" connection).</summary>
    public static class xDataAlt
    {
        public static ArrayList GetTypedByCriteriaSpecific(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = "pal_", bool central = false)
        {
            // Only the connection differs from xData: the same criteria syntax, table naming and
            // field copying apply.
            return xData.Select("alt", type, fields, values, orderBy, prefix, false);
        }
    }
}
