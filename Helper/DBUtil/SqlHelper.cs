using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Helper.DBUtil
{
    /// <summary>
    /// Queries over SqlConnection; the connection string is the host's App.config setting
    /// connectionStrings "Music".
    /// </summary>
    public static class SqlHelper
    {
        public static DataTable Quary(string sql, params SqlParameter[] ps)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Music"].ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(ps);
                DataTable t = new DataTable();
                new SqlDataAdapter(cmd).Fill(t);
                return t;
            }
        }
    }
}
