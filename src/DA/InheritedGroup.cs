/*
 * Looks up a group by its exact name and returns its GroupID and GroupName in a DataSet. The name
 * is bound as positional parameter $1 rather than spliced into the SQL text.
 */
using System.Data;
using Melsabex.SecurityManager.EntityDataModel;
using Npgsql;

namespace Melsabex.SecurityManager.DA
{
    public class InheritedGroup
    {
        public DataSet GetGroupName(string groupName)
        {
            DataSet ds = new DataSet();
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter("SELECT GroupID, GroupName FROM Groups WHERE GroupName = $1",
                SecurityManagerEntities.ConnectionString))
            {
                adapter.SelectCommand.Parameters.Add(new NpgsqlParameter { Value = groupName });
                adapter.Fill(ds);
            }
            return ds;
        }
    }
}
