/*
 * Runs SQL text against the PostgreSQL database named by the ADODAL_CONNECTION environment
 * variable, or a local default when it is unset. GetDataSet fills a new DataSet from a query, and
 * UpdateRecordset executes a statement and returns the affected row count.
 */
using System;
using System.Data;
using Npgsql;
namespace ADODAL
{
    //資料存取層: PostgreSQL 代替 Access 或網路資料庫
    class ADOFactory
    {
        public static string ConnectionString
        {
            get { return Environment.GetEnvironmentVariable("ADODAL_CONNECTION") ?? "Host=localhost;Username=postgres;Password=postgres;Database=attend"; }
        }

        public DataSet GetDataSet(string strSql)
        {
            DataSet ds = new DataSet();
            // The adapter opens and closes its own connection around Fill, so no explicit Open is
            // needed here.
            using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(strSql, ConnectionString))
            {
                da.Fill(ds);
            }
            return ds;
        }

        public int UpdateRecordset(string strSql)
        {
            using (NpgsqlConnection cn = new NpgsqlConnection(ConnectionString))
            {
                cn.Open();
                using (NpgsqlCommand cmd = new NpgsqlCommand(strSql, cn))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
