/*
 * Carries a DataTables server-side request in and its answer out: Get turns the deserialized JSON
 * (nested dictionaries and arrays) into typed lists, and DataTableResultSet serializes back out
 * using its field names as the JSON keys, which is why those names are lowercase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace DataTables
{
    /// <summary>The request of a DataTables server-side call, as the page method receives it (a JSON object read into dictionaries).</summary>
    public class DataTableParameters
    {
        public int Draw;
        public int Start;
        /// <summary>
        /// DataTables sends -1 for all rows, which GetSurfaceDataPaged reads as no limit.
        /// </summary>
        public int Length;
        public string SearchValue = string.Empty;
        public List<DataTableOrder> Order = new List<DataTableOrder>();
        public List<DataTableColumn> Columns = new List<DataTableColumn>();

        public static DataTableParameters Get(object value)
        {
            // A value that isn't a dictionary throws InvalidCastException, and a missing key
            // throws KeyNotFoundException.
            IDictionary<string, object> values = (IDictionary<string, object>)value;
            DataTableParameters input = new DataTableParameters();
            input.Draw = Convert.ToInt32(values["draw"]);
            input.Start = Convert.ToInt32(values["start"]);
            input.Length = Convert.ToInt32(values["length"]);
            input.SearchValue = Convert.ToString(((IDictionary<string, object>)values["search"])["value"]);
            // Column is an index into Columns; Direction is the client's "asc" or "desc".
            foreach (IDictionary<string, object> o in (IEnumerable)values["order"])
                input.Order.Add(new DataTableOrder { Column = Convert.ToInt32(o["column"]), Direction = Convert.ToString(o["dir"]) });
            foreach (IDictionary<string, object> c in (IEnumerable)values["columns"])
                input.Columns.Add(new DataTableColumn { Name = Convert.ToString(c["name"]) });
            return input;
        }
    }

    public class DataTableOrder
    {
        public int Column;
        public string Direction = string.Empty;
    }

    public class DataTableColumn
    {
        public string Name = string.Empty;
    }
}

namespace framework_business
{
    /// <summary>The answer of a DataTables server-side call.</summary>
    public class DataTableResultSet
    {
        /// <summary>
        /// Echoes the request's Draw, so the client can match this answer to its request.
        /// </summary>
        public int draw;
        public int recordsTotal;
        public int recordsFiltered;
        /// <summary>
        /// One inner list per row, with its cells in the client's column order.
        /// </summary>
        public List<List<string>> data = new List<List<string>>();

        public string ToJSON()
        {
            return new JavaScriptSerializer().Serialize(this);
        }
    }
}
