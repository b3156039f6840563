/*
 * Thin read-only wrappers over two database procedures. Each call opens its own
 * SecurityManagerEntities context, runs the query and copies the rows into a List before the
 * context is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using Melsabex.SecurityManager.EntityDataModel;
using Melsabex.SecurityManager.Entity;

namespace Melsabex.SecurityManager.BO
{
    public class Application
    {
        public static List<GetAllApps_Result> FetchAllApplications(bool showOnlyActiveApplications = false)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // True is passed through, but false becomes null, so this flag never sends false
                // to the procedure.
                return sle.GetAllApps((showOnlyActiveApplications) ? true : (bool?)null).ToList();
            }
        }

        public static List<GetApplicationPrivileges_Result> GetApplicationPrivileges(int? appID)
        {
            if (appID.HasValue)
            {
                using (SecurityManagerEntities sle = new SecurityManagerEntities())
                {
                    return sle.GetApplicationPrivileges(appID).ToList();
                }
            }
            else
            {
                return null;
            }
        }
    }
}
