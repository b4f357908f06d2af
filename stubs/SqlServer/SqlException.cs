// Stand-in for SQL Server's SqlException (System.Data.SqlClient): every engine error of the
// stand-in surfaces as this type, carrying SQLite's message.
using System.Data.Common;

namespace System.Data.SqlClient
{
    public class SqlException : DbException
    {
        internal SqlException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
