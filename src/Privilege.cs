/*
 * Loads, inserts and updates privilege records, and runs the lookups that list privileges by
 * group, user, application or code. A Privilege instance is filled by the int constructor from the
 * details procedure. Update depends on PrivilegeID already being nonzero, which that constructor,
 * Insert or the setter provides. Every other method is static and opens its own
 * SecurityManagerEntities context, copying results into a list or a single row before the context
 * is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melsabex.SecurityManager.Entity;
using Melsabex.SecurityManager.EntityDataModel;
using Melsabex.Common;

namespace Melsabex.SecurityManager.BO
{
    public class Privilege
    {
        public int PrivilegeID { get; set; }
        public int? ParentID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int? PrivilegeType { get; set; }
        public bool PrivilegeDefault { get; set; }
        public int ApplicationID { get; set; }
        public DateTime CreateDate { get; set; }
        public string PrivilegeCode { get; set; }

        /// <summary>
        /// An ID of 0 skips the query and leaves every other property at its default. A nonzero ID
        /// with no matching row keeps the ID but fills nothing else.
        /// </summary>
        public Privilege(int id)
        {
            PrivilegeID = id;
            if (PrivilegeID != 0)
            {
                using (SecurityManagerEntities sle = new SecurityManagerEntities())
                {
                    GetPrivilegeDetails_Result result = sle.GetPrivilegeDetails(id).FirstOrDefault();
                    if (result != null)
                    {
                        PrivilegeCode = result.fdPrivilegeCode;
                        CreateDate = result.CreateDate;
                        ApplicationID = result.ApplicationID;
                        Description = result.Description;
                        Name = result.Name;
                        PrivilegeDefault = result.PrivilegeDefault;
                        PrivilegeType = result.PrivilegeType;
                        ParentID = result.ParentID;
                    }
                }
            }

        }

        /// <summary>
        /// ToList runs inside the using block, so the rows are read before the context is disposed.
        /// The other list lookups below follow the same pattern.
        /// </summary>
        public static List<spPrivilegesFetchForUserMaintenanceByAppID_Result> FetchForUserMaint(int admin, int user, int? applicationID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.spPrivilegesFetchForUserMaintenanceByAppID(admin, user, applicationID).ToList();
            }
        }

        public Privilege()
        {

        }

        public void Insert(int appID, int typeID, int parentID, string name, string desc, bool defPriv, string code)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // The procedure's first value is converted to int. It becomes both this instance's
                // PrivilegeID and the ID used for the group link below.
                int privID = sle.spPrivilegeInsert(parentID, name, desc, typeID, defPriv, appID, code).FirstOrDefault().To<int>();
                PrivilegeID = privID;
                // Every new privilege is also linked to group 1, with explicitDenial false,
                // through the same context right after it is created.
                sle.GroupPrivilegeXRefInsertCommand(1, privID, false);
            }
        }

        public void Update(int appID, int typeID, int parentID, string name, string desc, bool defPriv, string code)
        {
            // Guards the instance ID rather than an argument. An instance built with the
            // parameterless constructor must first get an ID from Insert, the int constructor or
            // the setter.
            if (PrivilegeID == 0)
            {
                throw new Exception("ID must be set on privlege before update");
            }
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // The returned ID is not used.
                sle.spPrivilegeUpdate(PrivilegeID, parentID, name, desc, typeID, defPriv, appID, code);
            }
        }

        public static List<GetPrivilegeTypes_Result> FetchAllTypes()
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.GetPrivilegeTypes(0).ToList();
            }
        }

        public static List<GetParentPrivileges_Result> GetParentPrivileges()
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.GetParentPrivileges().ToList();
            }
        }

        public static List<GetGroupsByPrivilegeID_Result> FetchPrivilegeGroups(int privID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.GetGroupsByPrivilegeID(privID).ToList();
            }
        }

        public static List<GetUsersByPrivilegeID_Result> FetchPrivilegeUsers(int privID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.GetUsersByPrivilegeID(privID).ToList();
            }
        }

        /// <summary>
        /// Arguments go to the procedure in the order the method declares them: application, group,
        /// then user.
        /// </summary>
        public static List<spPrivilegesFetchForGroupMaintenanceByAppIDGroupID_Result> FetchForGroupMaint(int appID, int groupID, int userID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.spPrivilegesFetchForGroupMaintenanceByAppIDGroupID(appID, groupID, userID).ToList();
            }
        }

        public static spPrivilegeSelectByApplicationAndCode_Result spFetchByApplicationAndCode(int applicationID, string privilegeCode)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // Returns null when no privilege matches the application and code, so callers must
                // check before using the row.
                return sle.spPrivilegeSelectByApplicationAndCode(applicationID, privilegeCode).FirstOrDefault();
            }
        }

        public static int FetchLocationPrivilegeIDByDealerCode(string dealerCode)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                var id = sle.spLocationPrivilegeIDFetchByDealerCode(dealerCode).FirstOrDefault();
                // A null result, whether from no row or a null value, becomes 0.
                return id ?? 0;
            }
        }

        public static List<spPrivilegeSelectByApplicationCodeUserID_Result> SelectByApplicationCodeUserID
            (string applicationCode, int userID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.spPrivilegeSelectByApplicationCodeUserID(applicationCode, userID).ToList();
            }
        }
    }
}
