/*
 * Writes group data to PostgreSQL. A new group row is inserted on a short-lived connection of its
 * own, and its generated key is returned. Each replace method swaps one of a group's link sets for
 * the keys of a Hashtable: it removes the current links first, then inserts one link per key. The
 * replace methods run every call through one SecurityManagerEntities, so their reads and writes
 * share its single open connection, one after another.
 */
using System.Collections;
using Melsabex.Common;
using Melsabex.SecurityManager.EntityDataModel;
using Npgsql;

namespace Melsabex.SecurityManager.DA
{
    public class InheritedGroupTx
    {
        public int InsertNewGroup(string groupName, string description)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(SecurityManagerEntities.ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand("INSERT INTO Groups (GroupName, Description) VALUES ($1, $2) RETURNING GroupID",
                connection))
            {
                command.Parameters.Add(new NpgsqlParameter { Value = groupName });
                command.Parameters.Add(new NpgsqlParameter { Value = description });
                connection.Open();
                // RETURNING makes the insert yield the new key as its only value. The cast to int
                // expects GroupID to come back as a 32-bit integer.
                return (int)command.ExecuteScalar();
            }
        }

        public void InheritableGroupsDeleteInsert(string groupID, Hashtable groups)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // GetInheritedGroups hands back a fully read list, so issuing deletes inside this
                // loop sends new commands on the same connection with no open reader in the way.
                foreach (var parent in sle.GetInheritedGroups(groupID))
                {
                    sle.InheritableGroupsDeleteAncestorsDescendants(groupID, parent.GroupID.ToString());
                }
                // Only the keys are used and the values are ignored. An empty Hashtable leaves the
                // group with none of these links.
                foreach (object parentGroupID in groups.Keys)
                {
                    sle.InheritableGroupsInsert(groupID, parentGroupID.ToString(), true);
                }
            }
        }

        /// <summary>
        /// privs: key PrivilegeID, value explicit denial.
        /// </summary>
        public void GroupPrivsDeleteInsert(string groupID, string applicationID, Hashtable privs)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // This clears the group's links for the application before they are re-added. The
                // empty code goes as '' and the null privilege ID as DBNull. To<int> turns "12"
                // into 12, and a non-numeric ID throws from Convert.ChangeType.
                sle.GroupPrivilegeXRefDeleteCommand(groupID.To<int>(), applicationID.To<int>(), "", null);
                foreach (DictionaryEntry priv in privs)
                {
                    // A null value reads as false through To<bool>, so the entry {7: null} inserts
                    // privilege 7 without a denial.
                    sle.GroupPrivilegeXRefInsertCommand(groupID.To<int>(), priv.Key.To<int>(), priv.Value.To<bool>());
                }
            }
        }

        public void GroupUsersDeleteInsert(string groupID, Hashtable users, string editUser)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // Current members are removed one by one with editUser recorded as the remover.
                // Each key of users is then added with editUser as the adder.
                foreach (var user in sle.spGroupSelectGroupMemberUsersForGroupMaintenancePage(groupID.To<int>()))
                {
                    sle.UserGroupXrefDelete(user.UserID, groupID.To<int>(), editUser);
                }
                foreach (object userID in users.Keys)
                {
                    sle.UserGroupXrefInsert(userID.To<int>(), groupID.To<int>(), editUser);
                }
            }
        }
    }
}
