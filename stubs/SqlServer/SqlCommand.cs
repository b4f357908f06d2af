// Stand-in for SQL Server's SqlCommand (System.Data.SqlClient). Each statement runs on SQLite
// after the few SQL Server forms that the library and its scripts use are rewritten:
// "if exists (...) select 1 else select 0", "top 1", @@IDENTITY, convert(varchar,X,20),
// "bigint identity(1,1) primary key", nvarchar(max), "go" lines, and bare 'yyyy-MM-dd' date literals, which
// SQL Server reads as that day's midnight. Dates are stored as 'yyyy-MM-dd HH:mm:ss' text.
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlCommand : DbCommand
    {
        internal const string TarihBicim = "yyyy-MM-dd HH:mm:ss";

        static readonly Regex IfExists = new Regex(@"^\s*if\s+exists\s*(\(.*\))\s*select\s+1\s+else\s+select\s+0\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex Top1 = new Regex(@"\bselect\s+top\s+1\s+", RegexOptions.IgnoreCase);
        static readonly Regex Identity = new Regex(@"@@IDENTITY", RegexOptions.IgnoreCase);
        static readonly Regex ConvertTarih = new Regex(@"convert\s*\(\s*varchar\s*,\s*([A-Za-z0-9_\.]+)\s*,\s*20\s*\)", RegexOptions.IgnoreCase);
        static readonly Regex IdentityColumn = new Regex(@"\bbigint\s+identity\s*\(\s*1\s*,\s*1\s*\)(\s+not\s+null)?\s+primary\s+key", RegexOptions.IgnoreCase);
        static readonly Regex Max = new Regex(@"\(\s*max\s*\)", RegexOptions.IgnoreCase);
        static readonly Regex Go = new Regex(@"^\s*go\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        static readonly Regex DateLiteral = new Regex(@"'(\d{4}-\d{2}-\d{2})'");

        SqlConnection m_objConnection;
        SqlTransaction m_objTransaction;
        readonly SqliteCommand m_objInner = new SqliteCommand();

        public SqlCommand()
        {
        }

        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction)
        {
            CommandText = cmdText;
            Connection = connection;
            Transaction = transaction;
        }

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlConnection Connection
        {
            get { return m_objConnection; }
            set { m_objConnection = value; }
        }

        public new SqlTransaction Transaction
        {
            get { return m_objTransaction; }
            set { m_objTransaction = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return m_objConnection; }
            set { m_objConnection = (SqlConnection)value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return m_objTransaction; }
            set { m_objTransaction = (SqlTransaction)value; }
        }

        /// <summary>
        /// Parameters is Microsoft.Data.Sqlite's collection in this stub, not
        /// SqlParameterCollection, so what is added here are SqliteParameter objects.
        /// </summary>
        public new SqliteParameterCollection Parameters { get { return m_objInner.Parameters; } }
        protected override DbParameterCollection DbParameterCollection { get { return m_objInner.Parameters; } }

        protected override DbParameter CreateDbParameter()
        {
            return m_objInner.CreateParameter();
        }

        internal static string Translate(string sql)
        {
            string s = Go.Replace(sql, ";");
            s = IfExists.Replace(s, "select exists $1;");
            // TOP 1 is dropped with no LIMIT put in its place, so the query can return more rows
            // here, where SQL Server returns at most one.
            s = Top1.Replace(s, "select ");
            s = Identity.Replace(s, "last_insert_rowid()");
            s = ConvertTarih.Replace(s, "substr($1,1,19)");
            s = IdentityColumn.Replace(s, "integer primary key autoincrement");
            s = Max.Replace(s, "");
            s = DateLiteral.Replace(s, "'$1 00:00:00'");
            return s;
        }

        SqliteCommand Hazirla()
        {
            if (m_objConnection == null) throw new InvalidOperationException("Connection is not set.");
            m_objInner.Connection = m_objConnection.Inner;
            m_objInner.Transaction = m_objTransaction == null ? null : m_objTransaction.Inner;
            m_objInner.CommandText = Translate(CommandText);
            m_objInner.CommandTimeout = CommandTimeout;
            // A parameter whose Value is null is bound as NULL here; SqlClient instead reports it
            // as not supplied, and the command fails.
            foreach (SqliteParameter p in m_objInner.Parameters)
            {
                if (p.Value is DateTime) p.Value = ((DateTime)p.Value).ToString(TarihBicim, CultureInfo.InvariantCulture);
                else if (p.Value is Enum) p.Value = Convert.ToInt64(p.Value);
                else if (p.Value == null) p.Value = DBNull.Value;
            }
            return m_objInner;
        }

        public new SqlDataReader ExecuteReader()
        {
            return (SqlDataReader)ExecuteDbDataReader(CommandBehavior.Default);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            try
            {
                return new SqlDataReader(Hazirla().ExecuteReader(behavior));
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, ex);
            }
        }

        public override int ExecuteNonQuery()
        {
            try
            {
                return Hazirla().ExecuteNonQuery();
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, ex);
            }
        }

        public override object ExecuteScalar()
        {
            using (SqlDataReader dr = ExecuteReader())
            {
                if (!dr.Read()) return null;
                return dr.GetValue(0);
            }
        }

        /// <summary>
        /// Cancel does nothing in this stub, where SqlClient's tries to stop a running command.
        /// </summary>
        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_objInner.Dispose();
            base.Dispose(disposing);
        }
    }
}
