/*
 * Fetches one privilege type by name. It returns null when the query result is null or has no
 * rows, and the context is disposed before the single row is returned.
 */
using System.Linq;
using Melsabex.SecurityManager.Entity;
using Melsabex.SecurityManager.EntityDataModel;

namespace Melsabex.SecurityManager.BO
{
    public class PrivilegeType
    {
        public static spGetPrivilegeTypeByName_Result GetprivilegeTypeByname(string name)
        {
            spGetPrivilegeTypeByName_Result result = null;
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                var q = sle.spGetPrivilegeTypeByName(name);
                if (q != null)
                {
                    result = q.FirstOrDefault();
                }
            }
            return result;
        }
    }
}
