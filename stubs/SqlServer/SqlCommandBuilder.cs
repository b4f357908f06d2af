// Stand-in for SQL Server's SqlCommandBuilder (System.Data.SqlClient): System.Data.Common's
// DbCommandBuilder, which builds INSERT and UPDATE from the select's schema (keys, identity).
using System.Data.Common;

namespace System.Data.SqlClient
{
    public class SqlCommandBuilder : DbCommandBuilder
    {
        public SqlCommandBuilder(SqlDataAdapter adapter)
        {
            ConflictOption = ConflictOption.OverwriteChanges;
            DataAdapter = adapter;
        }

        public new SqlCommand GetInsertCommand()
        {
            return (SqlCommand)base.GetInsertCommand();
        }

        public new SqlCommand GetUpdateCommand()
        {
            return (SqlCommand)base.GetUpdateCommand();
        }

        // The base class copies SQLite's column size into the parameter, where it would cut the
        // text; the value alone decides how SQLite binds it.
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
            parameter.ResetDbType();
            parameter.Size = -1;
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal.ToString();
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal.ToString();
        }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
        }
    }
}
