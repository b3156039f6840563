/*
 * Shared helpers that seed rows for the database tests. Each insert runs on its own short-lived
 * connection, so the row is committed before the code under test reads it. Unique strings keep
 * names and codes from colliding between tests that share one database.
 */
using System;
using Melsabex.SecurityManager.BO;
using Melsabex.SecurityManager.EntityDataModel;
using Npgsql;

namespace Melsabex.SecurityManager.Tests
{
    public abstract class DatabaseTest
    {
        /// <summary>
        /// Returns the first column of the first row, or null when the statement yields no row, as
        /// ExecuteScalar does. Values bind to $1, $2 and so on in order.
        /// </summary>
        protected static object Scalar(string sql, params object[] values)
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

        protected static string Unique()
        {
            return Guid.NewGuid().ToString();
        }

        protected static int NewApplication(bool active, string code = null)
        {
            return (int)Scalar("INSERT INTO Applications (ApplicationCode, Active) VALUES ($1, $2) RETURNING ApplicationID",
                code ?? Unique(), active);
        }

        protected static int NewUser()
        {
            return (int)Scalar("INSERT INTO Users (UserName) VALUES ($1) RETURNING UserID", Unique());
        }

        protected static int NewPrivilege(int appID, bool defPriv = false, int parentID = 0)
        {
            // Each privilege gets a new type of its own, so a lookup by type name finds exactly
            // one match.
            int typeID = (int)Scalar("INSERT INTO PrivilegeTypes (Name) VALUES ($1) RETURNING PrivilegeTypeID", Unique());
            Privilege privilege = new Privilege();
            // Privilege.Insert sets PrivilegeID on the object, and parentID 0 is passed when no
            // parent is wanted.
            privilege.Insert(appID, typeID, parentID, "Name", "Description", defPriv, Unique());
            return privilege.PrivilegeID;
        }

        protected static int NewGroup()
        {
            return (int)Scalar("INSERT INTO Groups (GroupName) VALUES ($1) RETURNING GroupID", Unique());
        }
    }
}
