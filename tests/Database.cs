using System;
using Melsabex.SecurityManager.BO;
using Melsabex.SecurityManager.EntityDataModel;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melsabex.SecurityManager.Tests
{
    /// <summary>
    /// Rows that no BO call makes, inserted with plain parameterized SQL; names are unique a run.
    /// </summary>
    public static class Database
    {
        public static object Scalar(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(SecurityManagerEntities.ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                foreach (object value in values)
                {
                    command.Parameters.Add(new NpgsqlParameter { Value = value });
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public static string Unique()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static int NewApplication(bool active, string code = null)
        {
            return (int)Scalar("INSERT INTO Applications (ApplicationCode, Name, Active) VALUES ($1, $1, $2) RETURNING ApplicationID",
                code ?? Unique(), active);
        }

        public static int NewUser()
        {
            return (int)Scalar("INSERT INTO Users (UserName) VALUES ($1) RETURNING UserID", Unique());
        }

        public static int NewPrivilege(int appID, bool defPriv = false, int parentID = 0)
        {
            int typeID = (int)Scalar("INSERT INTO PrivilegeTypes (Name) VALUES ($1) RETURNING PrivilegeTypeID", Unique());
            Privilege privilege = new Privilege();
            privilege.Insert(appID, typeID, parentID, Unique(), "Description", defPriv, Unique());
            return privilege.PrivilegeID;
        }

        public static int NewGroup()
        {
            Group group = new Group();
            group.Insert(Unique(), "Description");
            return group.GroupID;
        }
    }
}
