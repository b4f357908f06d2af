// Stand-in for SQL Server's SqlConnection (System.Data.SqlClient), which can't be had here.
// "Data Source" names the folder of the database files and "Initial Catalog" the database: the
// file <Initial Catalog>.db in that folder, opened through Microsoft.Data.Sqlite. As on a server,
// a database that doesn't exist isn't created: Open refuses it.
using System.Data;
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : DbConnection
    {
        string m_strConnectionString = "";
        string m_strFolder = "";
        string m_strDatabase = "";
        internal SqliteConnection Inner;

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return m_strConnectionString; }
            set
            {
                m_strConnectionString = value ?? "";
                m_strFolder = "";
                m_strDatabase = "";
                // Only the folder and database keys are read. Others, such as User ID, Password or
                // Integrated Security, are ignored here.
                foreach (string part in m_strConnectionString.Split(';'))
                {
                    int i = part.IndexOf('=');
                    if (i < 0) continue;
                    string key = part.Substring(0, i).Trim().ToUpperInvariant();
                    string val = part.Substring(i + 1).Trim();
                    if (key == "DATA SOURCE" || key == "SERVER") m_strFolder = val;
                    if (key == "INITIAL CATALOG" || key == "DATABASE") m_strDatabase = val;
                }
                Inner = new SqliteConnection(new SqliteConnectionStringBuilder
                {
                    DataSource = Path.Combine(m_strFolder, m_strDatabase + ".db"),
                    Mode = SqliteOpenMode.ReadWrite,
                    Pooling = false
                }.ToString());
            }
        }

        public override string Database { get { return m_strDatabase; } }
        public override string DataSource { get { return m_strFolder; } }
        public override string ServerVersion { get { return "SQLite " + Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner == null ? ConnectionState.Closed : Inner.State; } }

        public override void Open()
        {
            if (m_strDatabase == "" || !File.Exists(Inner.DataSource))
                throw new SqlException("Cannot open database \"" + m_strDatabase + "\" in \"" + m_strFolder + "\".", null);
            try
            {
                Inner.Open();
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, ex);
            }
        }

        public override void Close()
        {
            if (Inner != null) Inner.Close();
        }

        /// <summary>
        /// Always throws here, where SqlClient switches an open connection to another database.
        /// </summary>
        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public new SqlTransaction BeginTransaction()
        {
            return (SqlTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
        }

        /// <summary>
        /// The isolation level is ignored in this stub; SqlClient starts the transaction at the
        /// level asked for.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            try
            {
                return new SqlTransaction(this, Inner.BeginTransaction());
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, ex);
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCommand("", this, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Inner != null) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
