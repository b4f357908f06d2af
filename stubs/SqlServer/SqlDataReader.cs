// Stand-in for SQL Server's SqlDataReader (System.Data.SqlClient). SQLite hands back its storage
// classes; this reader returns each column as SqlClient would for the column's declared SQL Server
// type: bigint Int64, int Int32, bit Boolean, float Double, datetime DateTime, (n)varchar String.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlDataReader : DbDataReader
    {
        readonly SqliteDataReader m_objInner;

        internal SqlDataReader(SqliteDataReader inner)
        {
            m_objInner = inner;
        }

        /// <summary>
        /// Declared types not listed here, such as decimal or money, map to nothing. Those columns
        /// come back as SQLite stores them, where SqlClient gives decimal.
        /// </summary>
        static Type TurBul(string tanim)
        {
            string t = (tanim ?? "").ToLowerInvariant();
            int i = t.IndexOf('(');
            if (i >= 0) t = t.Substring(0, i);
            switch (t.Trim())
            {
                case "bigint":
                case "integer": return typeof(long);
                case "int": return typeof(int);
                case "bit": return typeof(bool);
                case "float":
                case "real": return typeof(double);
                case "datetime":
                case "date": return typeof(DateTime);
                case "nvarchar":
                case "varchar":
                case "nchar":
                case "char":
                case "text": return typeof(string);
            }
            return null;
        }

        Type Tur(int ordinal)
        {
            string tanim = null;
            try { tanim = m_objInner.GetDataTypeName(ordinal); } catch (InvalidOperationException) { }
            return TurBul(tanim);
        }

        public override Type GetFieldType(int ordinal)
        {
            Type t = Tur(ordinal);
            if (t != null) return t;
            try { return m_objInner.GetFieldType(ordinal); } catch (InvalidOperationException) { return typeof(object); }
        }

        public override object GetValue(int ordinal)
        {
            object v = m_objInner.GetValue(ordinal);
            if (v == null || v == DBNull.Value) return DBNull.Value;
            Type t = Tur(ordinal);
            if (t == null || t == v.GetType()) return v;
            if (t == typeof(bool)) return Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0;
            if (t == typeof(DateTime))
                return DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        public override DataTable GetSchemaTable()
        {
            DataTable dt = m_objInner.GetSchemaTable();
            if (dt == null) return null;
            foreach (DataRow dr in dt.Rows)
            {
                dr["DataType"] = GetFieldType((int)dr["ColumnOrdinal"]);
            }
            return dt;
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int FieldCount { get { return m_objInner.FieldCount; } }
        public override bool HasRows { get { return m_objInner.HasRows; } }
        public override bool IsClosed { get { return m_objInner.IsClosed; } }
        public override int RecordsAffected { get { return m_objInner.RecordsAffected; } }
        public override int Depth { get { return 0; } }

        public override bool Read()
        {
            try
            {
                return m_objInner.Read();
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, ex);
            }
        }

        public override bool NextResult()
        {
            // Errors from NextResult come out as SqliteException, not as the SqlException that
            // SqlClient throws.
            return m_objInner.NextResult();
        }

        public override void Close()
        {
            m_objInner.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_objInner.Dispose();
            base.Dispose(disposing);
        }

        public override string GetName(int ordinal) { return m_objInner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return m_objInner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return m_objInner.GetDataTypeName(ordinal); }
        public override bool IsDBNull(int ordinal) { return m_objInner.IsDBNull(ordinal); }
        /// <summary>
        /// The typed getters convert whatever GetValue gives. So GetInt32 on a bigint column works
        /// here, where SqlClient throws InvalidCastException.
        /// </summary>
        public override bool GetBoolean(int ordinal) { return (bool)GetValue(ordinal); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return m_objInner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        /// <summary>
        /// On NULL this gives an empty string, where SqlClient's GetString throws
        /// SqlNullValueException.
        /// </summary>
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal)); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return m_objInner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return m_objInner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }
    }
}
