using System.Collections.Generic;
using Melsabex.SecurityManager.BO;
using Melsabex.SecurityManager.Entity;
using Xunit;

namespace Melsabex.SecurityManager.Tests
{
    public class ApplicationTests
    {
        [Fact]
        public void FetchAllApplicationsFiltersOnlyWhenAskedForActiveOnes()
        {
            int active = Database.NewApplication(true);
            int inactive = Database.NewApplication(false);
            List<GetAllApps_Result> all = Application.FetchAllApplications();
            List<GetAllApps_Result> activeOnly = Application.FetchAllApplications(true);
            Assert.Contains(all, a => a.ApplicationID == active);
            Assert.Contains(all, a => a.ApplicationID == inactive);
            Assert.Contains(activeOnly, a => a.ApplicationID == active);
            Assert.All(activeOnly, a => Assert.True(a.Active));
        }

        [Fact]
        public void GetApplicationPrivilegesGivesThatApplicationsOnlyAndNullForNoID()
        {
            int appID = Database.NewApplication(true);
            int parentID = Database.NewPrivilege(appID);
            int childID = Database.NewPrivilege(appID, false, parentID);
            Database.NewPrivilege(Database.NewApplication(true));
            List<GetApplicationPrivileges_Result> privileges = Application.GetApplicationPrivileges(appID);
            Assert.Equal(2, privileges.Count);
            Assert.Equal(parentID, privileges.Find(p => p.PrivilegeID == childID).ParentID);
            Assert.Null(Application.GetApplicationPrivileges(null));
        }
    }
}
