/*
 * Row shapes for the database functions called through SecurityManagerEntities.Execute, which
 * fills each public property whose name matches a result column, ignoring case. Subclasses reuse a
 * base row's columns and add their own. For example, GetGroupsByPrivilegeID_Result is filled from
 * GroupID, GroupName and ExplicitDenial in one pass. A property whose column is absent or NULL
 * keeps its default: null for nullable and string members, and 0 or false otherwise.
 */
using System;

namespace Melsabex.SecurityManager.Entity
{
    public class GetAllApps_Result
    {
        public int ApplicationID { get; set; }
        public string ApplicationCode { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// Adds ParentID to the PrivilegeID, Name and fdPrivilegeCode it inherits. It stays null when
    /// the column is NULL.
    /// </summary>
    public class GetApplicationPrivileges_Result : spPrivilegeSelectByApplicationAndCode_Result
    {
        public int? ParentID { get; set; }
    }

    public class GetInheritedGroups_Result
    {
        public int GroupID { get; set; }
        public string GroupName { get; set; }
    }

    public class spGroupSelectGroupMemberUsersForGroupMaintenancePage_Result
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// Carries no columns of its own and maps exactly like GetInheritedGroups_Result.
    /// </summary>
    public class spGroupSelectGroupMemberGroupsForGroupMaintenancePage_Result : GetInheritedGroups_Result
    {
    }

    public class GetPrivilegeDetails_Result
    {
        /// <summary>
        /// The match ignores case, so a column returned as fdprivilegecode still fills this
        /// property.
        /// </summary>
        public string fdPrivilegeCode { get; set; }
        public DateTime CreateDate { get; set; }
        public int ApplicationID { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public bool PrivilegeDefault { get; set; }
        /// <summary>
        /// Nullable, so a NULL type leaves null here instead of 0.
        /// </summary>
        public int? PrivilegeType { get; set; }
        public int? ParentID { get; set; }
    }

    public class GetPrivilegeTypes_Result
    {
        public int PrivilegeTypeID { get; set; }
        public string Name { get; set; }
    }

    public class spGetPrivilegeTypeByName_Result : GetPrivilegeTypes_Result
    {
    }

    public class GetParentPrivileges_Result
    {
        public int PrivilegeID { get; set; }
        public string Name { get; set; }
        public int ApplicationID { get; set; }
    }

    public class GetGroupsByPrivilegeID_Result : GetInheritedGroups_Result
    {
        /// <summary>
        /// Execute assigns values without conversion, so this column must arrive as a boolean.
        /// </summary>
        public bool ExplicitDenial { get; set; }
    }

    public class GetUsersByPrivilegeID_Result : spGroupSelectGroupMemberUsersForGroupMaintenancePage_Result
    {
    }

    public class spPrivilegesFetchForUserMaintenanceByAppID_Result : spPrivilegeSelectByApplicationAndCode_Result
    {
        public bool Granted { get; set; }
    }

    public class spPrivilegesFetchForGroupMaintenanceByAppIDGroupID_Result : spPrivilegeSelectByApplicationAndCode_Result
    {
        public bool InGroup { get; set; }
        /// <summary>
        /// Nullable, unlike InGroup. In the group maintenance test, rows that are not in the group
        /// print empty here.
        /// </summary>
        public bool? ExplicitDenial { get; set; }
    }

    public class spPrivilegeSelectByApplicationAndCode_Result
    {
        public int PrivilegeID { get; set; }
        public string Name { get; set; }
        public string fdPrivilegeCode { get; set; }
    }

    public class spPrivilegeSelectByApplicationCodeUserID_Result : spPrivilegeSelectByApplicationAndCode_Result
    {
    }

    public class spMenuGetByUserAndApp_Result
    {
        public int MenuID { get; set; }
        public int? PageID { get; set; }
        public int? ParentID { get; set; }
        public int Ordinal { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public bool IsHeading { get; set; }
        public string Icon { get; set; }
        public string Target { get; set; }
        public string Tooltip { get; set; }
    }

    public class spMenuGetbyPageID_Result
    {
        public int MenuID { get; set; }
        public int? PageID { get; set; }
        /// <summary>
        /// The lower-case name still binds because the property lookup ignores case. The same holds
        /// for ParentId below.
        /// </summary>
        public int ordinal { get; set; }
        public string Tooltip { get; set; }
        public string URL { get; set; }
        public string Name { get; set; }
        public int? RequiresPrivilege { get; set; }
        public int? ParentId { get; set; }
        public bool IsHeading { get; set; }
        public int? ApplicationID { get; set; }
        public string Icon { get; set; }
        public string Target { get; set; }
        public string fdPageCode { get; set; }
    }

    public class UserBookmarksSelectbyUser_Result
    {
        public int BookmarkID { get; set; }
        public int PageID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
    }

    public class GetCurrentSessions_Result
    {
        /// <summary>
        /// Filled by direct assignment, so the column must already come back as a Guid, as a uuid
        /// column does.
        /// </summary>
        public Guid SessionID { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public DateTime LoginDate { get; set; }
    }

    public class spSessionExceptionSelectBySessionID_Result
    {
        public int SessionExceptionID { get; set; }
        public DateTime ExceptionDate { get; set; }
        public string Message { get; set; }
    }

    public class spSessionLoginForToday_Result
    {
        /// <summary>
        /// Nullable, so a NULL count leaves null instead of 0.
        /// </summary>
        public int? NumberLoginsToday { get; set; }
    }

    public class spSessionArchiveUniqueLogins_Result
    {
        public int UserID { get; set; }
    }

    public class spSessionArchiveFirstLoginDate_Result
    {
        /// <summary>
        /// Stays null when the function returns NULL.
        /// </summary>
        public DateTime? FirstLoginDate { get; set; }
    }
}
