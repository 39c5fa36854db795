/*
 * Helpers that change a DataTable's columns in place: dropping all Guid-typed columns, dropping
 * one column by name, and moving a named column to a new position.
 */
using RENLEREX.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace RENLEREX.Common.Utils
{
    public class DataUtils
    {
        public static DataTable RemoveIDColumns(DataTable dt)
        {
            // Walks from the last column down so that removing one does not shift the columns
            // still to be checked.
            for (int i = dt.Columns.Count - 1; i >= 0; i--)
            {
                if (dt.Columns[i].DataType.FullName == "System.Guid")
                {
                    dt.Columns.RemoveAt(i);
                }
            }
            return dt;
        }

        public static void RemoveDataColumn(DataTable dt, string columnName)
        {
            DataColumn dc = dt.Columns[columnName];
            if (dc != null)
            {
                dt.Columns.Remove(dc);
            }
        }

        public static void SetColumnOrdinal(DataTable dt, string columnName, int index)
        {
            DataColumn dc = dt.Columns[columnName];
            if (dc != null)
            {
                // A missing column, or an index not below the column count, is ignored without
                // error.
                if (index < dt.Columns.Count)
                {
                    dc.SetOrdinal(index);
                }
            }
        }
    }
}
