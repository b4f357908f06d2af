// Stand-in for SQL Server's SqlTransaction (System.Data.SqlClient): a SQLite transaction.
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlTransaction : DbTransaction
    {
        SqlConnection m_objConnection;
        internal SqliteTransaction Inner;

        internal SqlTransaction(SqlConnection connection, SqliteTransaction inner)
        {
            m_objConnection = connection;
            Inner = inner;
        }

        /// <summary>
        /// Keeps giving the connection after Commit or Rollback, where SqlClient's returns null.
        /// </summary>
        public new SqlConnection Connection { get { return m_objConnection; } }
        protected override DbConnection DbConnection { get { return m_objConnection; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }

        public override void Commit()
        {
            Inner.Commit();
        }

        public override void Rollback()
        {
            Inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
