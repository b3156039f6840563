/*
 * Manages groups and their links to users, privileges and other groups. Most methods are static
 * and open a short-lived SecurityManagerEntities context per call, so each procedure runs on its
 * own. Only SaveGroup runs its three InheritedGroupTx updates under one TransactionScope. Instance
 * state is just GroupID and GroupName, filled by the name constructor or by Insert. Many
 * procedures take IDs as strings, so int arguments are converted with ToString before the call.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Transactions;
using Melsabex.SecurityManager.Entity;
using Melsabex.SecurityManager.DA;
using Melsabex.SecurityManager.EntityDataModel;
using System.Data;
using Melsabex.Common;
using Melsabex.Library;

namespace Melsabex.SecurityManager.BO
{
    public class Group
    {
        public int GroupID { get; set; }

        public string GroupName { get; set; }

        public Group()
        {

        }

        /// <summary>
        /// Looks up the ID by name and uses only the first value returned. When there is no row or
        /// the value is null, GroupID is set to 0, so 0 marks a name with no match.
        /// </summary>
        public Group(string groupName)
        {
            GroupName = groupName;
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                int? result = sle.spGroupIDGetByGroupName(groupName).FirstOrDefault();
                if (result.HasValue)
                {
                    GroupID = result.Value;
                }
                else
                {
                    GroupID = 0;
                }
            }
        }

       /// <summary>
       /// All IDs arrive as strings and the hashtables are passed straight to InheritedGroupTx. The
       /// method reads no instance state.
       /// </summary>
       public void SaveGroup(string editUser, string groupID, string applicationID, 
			Hashtable users, Hashtable groups, Hashtable privs)
        {
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
            {
                InheritedGroupTx group = new InheritedGroupTx();

                //Insert/Delete Inheritable Groups
                //needs groupID, Group
                group.InheritableGroupsDeleteInsert(groupID, groups);

                //Insert/Delete Group privileges
                //needs groupID, priv
                group.GroupPrivsDeleteInsert(groupID, applicationID, privs);

                //Insert/Delete User Inheritance
                //needs groupID, User/Inheritable Groups
                group.GroupUsersDeleteInsert(groupID, users, editUser);

                // Complete runs only if all three steps return without throwing. On an exception
                // the scope is disposed uncompleted, so the transaction rolls back instead of
                // keeping a partial save.
                scope.Complete();
            }
        }

        public static void RemoveApplicationPrivileges(int groupID, int appID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // Passes an empty string and null for the last two procedure parameters.
                sle.GroupPrivilegeXRefDeleteCommand(groupID, appID, "", null);
            }
        }

        /// <summary>
        /// Same as the three-argument overload with explicitDenial false.
        /// </summary>
        public static void AddPrivilege(int groupID, int privID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.GroupPrivilegeXRefInsertCommand(groupID, privID, false);
            }
        }

        public static void AddPrivilege(int groupID, int privID, bool explicitDenial)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.GroupPrivilegeXRefInsertCommand(groupID, privID, explicitDenial);
            }
        }

        public static void RemovePrivilege(int groupID, int privilegeID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.spGroupPrivilegeXRefDelete(groupID, privilegeID);
            }
        }

        public static List<GetInheritedGroups_Result> GetGroupParents(int groupID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.GetInheritedGroups(groupID.ToString()).ToList();
            }
        }

        /// <summary>
        /// Uses no instance state and calls the same procedure as RemoveGroup, with the child ID
        /// first and the parent ID second.
        /// </summary>
        public void DeleteParentRelationship(int parentGroupID, int groupID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.InheritableGroupsDeleteAncestorsDescendants(groupID.ToString(), parentGroupID.ToString());
            }
        }

        public static void RemoveUser(int groupID, int userID, int removedBy)
        {
            // The procedure takes the user ID before the group ID, the reverse of this method's
            // parameters, and takes the acting user's ID as a string.
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.UserGroupXrefDelete(userID, groupID, removedBy.ToString());
            }
        }

        public static void AddUser(int groupID, int userID, int addedBy)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.UserGroupXrefInsert(userID, groupID, addedBy.ToString());
            }
        }

        public static List<spGroupSelectGroupMemberUsersForGroupMaintenancePage_Result> GetGroupMemberUsers(int groupID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.spGroupSelectGroupMemberUsersForGroupMaintenancePage(groupID).ToList();
            }
        }

        public static List<spGroupSelectGroupMemberGroupsForGroupMaintenancePage_Result> GetGroupMemberGroups(int groupID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.spGroupSelectGroupMemberGroupsForGroupMaintenancePage(groupID).ToList();
            }
        }

        public static void RemoveGroup(int parentID, int groupID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.InheritableGroupsDeleteAncestorsDescendants(groupID.ToString(), parentID.ToString());
            }
        }

        public void Insert(string groupName, string description)
        {
            InheritedGroup group = new InheritedGroup();
            // The name is trimmed for the duplicate check and stored trimmed.
            DataSet ds = group.GetGroupName(groupName.Trim());
            // Any row in the first table of the lookup counts as a duplicate and stops the insert
            // before anything is written. The message shows the name as given, untrimmed.
            if (ds.Tables[0].Rows.Count > 0)
            {
                throw new ValidationException("There is already a group with the same name (" + groupName + ").");
            }
            InheritedGroupTx grouptx = new InheritedGroupTx();
            // The ID returned by InsertNewGroup is converted to int and kept on this instance. The
            // description is trimmed too, so neither argument may be null.
            GroupID = grouptx.InsertNewGroup(groupName.Trim(), description.Trim()).To<int>();
        }

        public static void AddGroup(int parentID, int groupID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // Child ID first and parent ID second, the same order RemoveGroup uses to delete
                // this link.
                sle.InheritableGroupsInsert(groupID.ToString(), parentID.ToString(), true);
            }
        }
    }
}
