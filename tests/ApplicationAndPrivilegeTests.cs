/*
 * Tests the application and privilege business objects against a live database. It covers listing
 * applications with and without the active filter, inserting, loading, updating and looking up
 * privileges, and how group membership, inheritance, defaults and denials decide which privileges
 * a user holds. Each test seeds its own rows with unique codes through DatabaseTest. It then reads
 * them back through the objects and compares IDs or flattened strings.
 */
using System;
using System.Linq;
using Melsabex.SecurityManager.BO;
using Xunit;

namespace Melsabex.SecurityManager.Tests
{
    public class ApplicationAndPrivilegeTests : DatabaseTest
    {
        [Fact]
        public void FetchAllApplicationsAndTheirPrivileges()
        {
            int active = NewApplication(true);
            int inactive = NewApplication(false);
            // With no argument, inactive applications are listed too; passing true hides them.
            Assert.Contains(Application.FetchAllApplications(), a => a.ApplicationID == inactive);
            Assert.DoesNotContain(Application.FetchAllApplications(true), a => a.ApplicationID == inactive);
            Assert.Contains(Application.FetchAllApplications(true), a => a.ApplicationID == active);
            int privID = NewPrivilege(active);
            NewPrivilege(inactive);
            // The inactive application's privilege must not show up in the active one's list, so
            // exactly one comes back.
            Assert.Equal(privID, Assert.Single(Application.GetApplicationPrivileges(active)).PrivilegeID);
            // A null application ID returns null rather than an empty list.
            Assert.Null(Application.GetApplicationPrivileges(null));
        }

        [Fact]
        public void InsertLoadUpdateAndLookups()
        {
            int appID = NewApplication(true);
            int parentID = NewPrivilege(appID);
            Privilege privilege = new Privilege(NewPrivilege(appID, true, parentID));
            // Checks the parent and the default flag in one assert: with parent 7 the expected
            // string is "7 True".
            Assert.Equal(parentID + " True", privilege.ParentID + " " + privilege.PrivilegeDefault);
            // A new privilege appears for group 1 without an explicit denial.
            Assert.Contains(Privilege.FetchPrivilegeGroups(privilege.PrivilegeID), g => g.GroupID == 1 && !g.ExplicitDenial);
            // Intersect keeps only the new IDs found among the parents: the parent must be listed
            // and the child must not.
            Assert.Equal(new[] { parentID }, Privilege.GetParentPrivileges().Select(p => p.PrivilegeID).Intersect(new[] { parentID, privilege.PrivilegeID }));
            Assert.Equal(privilege.PrivilegeID, Privilege.spFetchByApplicationAndCode(appID, privilege.PrivilegeCode).PrivilegeID);
            Assert.Null(Privilege.spFetchByApplicationAndCode(appID, Unique()));
            string type = Privilege.FetchAllTypes().Single(t => t.PrivilegeTypeID == privilege.PrivilegeType).Name;
            Assert.Equal(privilege.PrivilegeType, PrivilegeType.GetprivilegeTypeByname(type).PrivilegeTypeID);
            Assert.Null(PrivilegeType.GetprivilegeTypeByname(Unique()));
            // Reuses the unique type name as a dealer code that maps to parentID.
            Scalar("INSERT INTO Locations VALUES ($1, $2)", type, parentID);
            Assert.Equal(parentID, Privilege.FetchLocationPrivilegeIDByDealerCode(type));
            // An unknown dealer code gives 0, not null.
            Assert.Equal(0, Privilege.FetchLocationPrivilegeIDByDealerCode(Unique()));
            privilege.Update(appID, privilege.PrivilegeType.Value, 0, "Renamed", "Changed", false, "CODE");
            privilege = new Privilege(privilege.PrivilegeID);
            // After an update with parent 0, the reloaded ParentID is null, so the string ends in
            // a bare space.
            Assert.Equal("Renamed ", privilege.Name + " " + privilege.ParentID);
            // Loading ID 0 or a missing ID leaves Name null instead of throwing.
            Assert.Null(new Privilege(0).Name ?? new Privilege(int.MaxValue).Name);
            // Updating an object that was never inserted throws exactly Exception, since
            // Assert.Throws rejects subclasses.
            Assert.Throws<Exception>(() => new Privilege().Update(0, 0, 0, null, null, false, null));
        }

        [Fact]
        public void HoldingFollowsInheritanceAndDefaultsAndDenialWins()
        {
            string code = Unique();
            int appID = NewApplication(true, code);
            int inherited = NewPrivilege(appID);
            int byDefault = NewPrivilege(appID, true);
            int denied = NewPrivilege(appID);
            int deniedDefault = NewPrivilege(appID, true);
            NewPrivilege(appID);
            int admin = NewUser();
            int user = NewUser();
            int groupID = NewGroup();
            int parentID = NewGroup();
            int grandparentID = NewGroup();
            // Builds a chain: the user is in groupID, groupID is inside parentID, and parentID is
            // inside grandparentID. The grants sit two levels up. The denials sit on the user's
            // own group and on the parent.
            Group.AddUser(groupID, user, admin);
            Group.AddGroup(parentID, groupID);
            Group.AddGroup(grandparentID, parentID);
            Group.AddPrivilege(grandparentID, inherited);
            Group.AddPrivilege(grandparentID, denied);
            Group.AddPrivilege(groupID, denied, true);
            Group.AddPrivilege(parentID, deniedDefault, true);
            // Only inherited and byDefault remain. denied is granted above but denied below, and
            // deniedDefault is a default but denied in the parent. The fifth privilege is neither
            // granted nor a default. So a denial beats both inheritance and defaults.
            Assert.Equal(new[] { inherited, byDefault }, Privilege.SelectByApplicationCodeUserID(code, user).Select(p => p.PrivilegeID).OrderBy(i => i));
            // Before the admin joins any group, the user is the only holder of the inherited
            // privilege.
            Assert.Equal(user, Assert.Single(Privilege.FetchPrivilegeUsers(inherited)).UserID);
            Group.AddUser(grandparentID, admin, admin);
            // Five privileges give four values in ID order: the user's two held privileges read
            // True and the two denied ones read False.
            Assert.Equal("True True False False", string.Join(" ", Privilege.FetchForUserMaint(admin, user, appID)
                .OrderBy(p => p.PrivilegeID).Select(p => p.Granted)));
            // Each entry is InGroup and ExplicitDenial joined by a space, and null prints empty.
            // Only denied is in the group, with its own denial. deniedDefault reads False with no
            // denial because its denial sits on the parent.
            Assert.Equal("False  False  True True False ", string.Join(" ", Privilege.FetchForGroupMaint(appID, groupID, admin)
                .OrderBy(p => p.PrivilegeID).Select(p => p.InGroup + " " + p.ExplicitDenial)));
        }
    }
}
