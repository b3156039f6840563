/*
 * Tests group maintenance end to end. It covers creating a group by name, adding and removing its
 * users, parent groups and privileges, and SaveGroup replacing all three sets at once or not at
 * all. State flattens a group into one comparable string of its parents, its users, and its
 * privileges with their denial flags.
 */
using System;
using System.Collections;
using System.Linq;
using Melsabex.Library;
using Melsabex.SecurityManager.BO;
using Xunit;

namespace Melsabex.SecurityManager.Tests
{
    public class GroupTests : DatabaseTest
    {
        [Fact]
        public void InsertUsersGroupsAndPrivileges()
        {
            string name = Unique();
            Group group = new Group();
            // Surrounding spaces are trimmed on insert, since the bare name finds the group
            // afterwards.
            group.Insert(" " + name + " ", "Description");
            int groupID = new Group(name).GroupID;
            Assert.Equal(group.GroupID, groupID);
            // A second group with the same name is rejected with ValidationException.
            Assert.Throws<ValidationException>(() => group.Insert(name, "Description"));
            // An unknown name loads with GroupID 0.
            Assert.Equal(0, new Group(Unique()).GroupID);
            int appID = NewApplication(true);
            int granted = NewPrivilege(appID);
            int denied = NewPrivilege(appID);
            int other = NewPrivilege(NewApplication(true));
            int parentID = NewGroup();
            int userID = NewUser();
            Group.AddUser(groupID, userID, userID);
            Group.AddGroup(parentID, groupID);
            Group.AddPrivilege(groupID, granted);
            Group.AddPrivilege(groupID, denied, true);
            Group.AddPrivilege(groupID, other);
            // The expected form is parents|users|privilege-denial pairs, for example "3|9|10
            // false,11 true,12 false".
            Assert.Equal(parentID + "|" + userID + "|" + granted + " false," + denied + " true," + other + " false", State(groupID));
            Assert.Equal(groupID, Assert.Single(Group.GetGroupMemberGroups(parentID)).GroupID);
            Group.RemoveUser(groupID, userID, userID);
            Group.RemoveGroup(parentID, groupID);
            Group.RemovePrivilege(groupID, denied);
            Assert.Equal("||" + granted + " false," + other + " false", State(groupID));
            // Drops only appID's privileges; other belongs to a second application and stays.
            Group.RemoveApplicationPrivileges(groupID, appID);
            Group.AddGroup(parentID, groupID);
            // Removes the parent link that was just re-added, leaving only the other application's
            // privilege.
            group.DeleteParentRelationship(parentID, groupID);
            Assert.Equal("||" + other + " false", State(groupID));
        }

        [Fact]
        public void SaveGroupReplacesParentsPrivilegesAndUsersOrNothing()
        {
            int appID = NewApplication(true);
            int groupID = NewGroup();
            Group.AddGroup(NewGroup(), groupID);
            Group.AddPrivilege(groupID, NewPrivilege(appID));
            Group.AddUser(groupID, NewUser(), groupID);
            string before = State(groupID);
            Hashtable parents = new Hashtable { { NewGroup().ToString(), null } };
            Hashtable privileges = new Hashtable { { NewPrivilege(appID), true } };
            // int.MaxValue matches no user, so the save fails. The next assert checks that the
            // parents and privileges were not replaced either.
            Assert.ThrowsAny<Exception>(() => new Group().SaveGroup("editor", groupID.ToString(), appID.ToString(),
                new Hashtable { { int.MaxValue, null } }, parents, privileges));
            Assert.Equal(before, State(groupID));
            int userID = NewUser();
            new Group().SaveGroup("editor", groupID.ToString(), appID.ToString(), new Hashtable { { userID, null } }, parents, privileges);
            // A successful save leaves exactly the new parent, the new user and the new privilege
            // with denial true; the earlier links are gone.
            Assert.Equal(parents.Keys.Cast<string>().Single() + "|" + userID + "|" + privileges.Keys.Cast<int>().Single() + " true", State(groupID));
        }

        private static string State(int groupID)
        {
            return string.Join("|", string.Join(",", Group.GetGroupParents(groupID).Select(g => g.GroupID)),
                string.Join(",", Group.GetGroupMemberUsers(groupID).Select(u => u.UserID)),
                Scalar("SELECT string_agg(PrivilegeID || ' ' || ExplicitDenial, ',' ORDER BY PrivilegeID) FROM GroupPrivilegeXRef WHERE GroupID = $1",
                    groupID));
        }
    }
}
