/*
 * Wraps one open PostgreSQL connection and exposes each database function as a typed method that
 * passes its arguments, in order, to the private Execute helper. Execute binds those arguments as
 * positional parameters and runs SELECT * FROM the function. It then turns every row either into a
 * scalar or into a result object filled by column name. Methods returning int take the first row's
 * first column, or 0 when no row comes back; list methods return every row. An instance must be
 * disposed to release its connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melsabex.Common;
using Melsabex.SecurityManager.Entity;
using Npgsql;

namespace Melsabex.SecurityManager.EntityDataModel
{
    public class SecurityManagerEntities : IDisposable
    {
        /// <summary>
        /// Read once, when the type is first used. The SECURITYMANAGER_DB environment variable
        /// wins, and a local default applies otherwise. The group classes and the test helpers open
        /// their own connections with this same string.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("SECURITYMANAGER_DB")
            ?? "Host=localhost;Database=securitymanager;Username=postgres;Password=postgres";

        /// <summary>
        /// Opened in the constructor and held for the object's whole life, so every method runs on
        /// this one session.
        /// </summary>
        private readonly NpgsqlConnection connection;

        public SecurityManagerEntities()
        {
            connection = new NpgsqlConnection(ConnectionString);
            // Opening here means a failed connection throws from the constructor, before any
            // method can run.
            connection.Open();
        }

        public void Dispose()
        {
            // No method reopens the connection, so the object cannot be used after this.
            connection.Dispose();
        }

        public List<GetAllApps_Result> GetAllApps(bool? activeOnly)
        {
            return Execute<GetAllApps_Result>("GetAllApps", activeOnly);
        }

        public List<GetApplicationPrivileges_Result> GetApplicationPrivileges(int? appID)
        {
            return Execute<GetApplicationPrivileges_Result>("GetApplicationPrivileges", appID);
        }

        /// <summary>
        /// int? is a value type, so Execute reads column 0 of each row, and a NULL becomes null
        /// rather than 0.
        /// </summary>
        public List<int?> spGroupIDGetByGroupName(string name)
        {
            return Execute<int?>("spGroupIDGetByGroupName", name);
        }

        public int GroupPrivilegeXRefDeleteCommand(int groupID, int appID, string code, int? privID)
        {
            // Four values produce SELECT * FROM GroupPrivilegeXRefDeleteCommand($1, $2, $3, $4),
            // and a null privID is bound as DBNull. FirstOrDefault gives 0 when no row comes back.
            return Execute<int>("GroupPrivilegeXRefDeleteCommand", groupID, appID, code, privID).FirstOrDefault();
        }

        public int GroupPrivilegeXRefInsertCommand(int groupID, int privID, bool explicitDenial)
        {
            return Execute<int>("GroupPrivilegeXRefInsertCommand", groupID, privID, explicitDenial).FirstOrDefault();
        }

        public int spGroupPrivilegeXRefDelete(int groupID, int privID)
        {
            return Execute<int>("spGroupPrivilegeXRefDelete", groupID, privID).FirstOrDefault();
        }

        public List<GetInheritedGroups_Result> GetInheritedGroups(string groupID)
        {
            // Unlike most calls here, the group ID is passed as a string and bound with the type
            // Npgsql infers from a string.
            return Execute<GetInheritedGroups_Result>("GetInheritedGroups", groupID);
        }

        public int InheritableGroupsInsert(string groupID, string parentID, bool inheritable)
        {
            // Both IDs are strings as well, bound in the order groupID, parentID, inheritable.
            return Execute<int>("InheritableGroupsInsert", groupID, parentID, inheritable).FirstOrDefault();
        }

        public int InheritableGroupsDeleteAncestorsDescendants(string groupID, string parentID)
        {
            return Execute<int>("InheritableGroupsDeleteAncestorsDescendants", groupID, parentID).FirstOrDefault();
        }

        public int UserGroupXrefInsert(int userID, int groupID, string addedBy)
        {
            return Execute<int>("UserGroupXrefInsert", userID, groupID, addedBy).FirstOrDefault();
        }

        public int UserGroupXrefDelete(int userID, int groupID, string removedBy)
        {
            return Execute<int>("UserGroupXrefDelete", userID, groupID, removedBy).FirstOrDefault();
        }

        public List<spGroupSelectGroupMemberUsersForGroupMaintenancePage_Result> spGroupSelectGroupMemberUsersForGroupMaintenancePage(int groupID)
        {
            return Execute<spGroupSelectGroupMemberUsersForGroupMaintenancePage_Result>("spGroupSelectGroupMemberUsersForGroupMaintenancePage", groupID);
        }

        public List<spGroupSelectGroupMemberGroupsForGroupMaintenancePage_Result> spGroupSelectGroupMemberGroupsForGroupMaintenancePage(int groupID)
        {
            return Execute<spGroupSelectGroupMemberGroupsForGroupMaintenancePage_Result>("spGroupSelectGroupMemberGroupsForGroupMaintenancePage", groupID);
        }

        public List<GetPrivilegeDetails_Result> GetPrivilegeDetails(int privID)
        {
            return Execute<GetPrivilegeDetails_Result>("GetPrivilegeDetails", privID);
        }

        public List<int?> spPrivilegeInsert(int parentID, string name, string desc, int typeID, bool defPriv, int appID, string code)
        {
            // Returns a list rather than one int; the value the function yields arrives as its
            // first element, and a NULL arrives as null.
            return Execute<int?>("spPrivilegeInsert", parentID, name, desc, typeID, defPriv, appID, code);
        }

        public List<int?> spPrivilegeUpdate(int privID, int parentID, string name, string desc, int typeID, bool defPriv, int appID, string code)
        {
            return Execute<int?>("spPrivilegeUpdate", privID, parentID, name, desc, typeID, defPriv, appID, code);
        }

        public List<GetPrivilegeTypes_Result> GetPrivilegeTypes(int typeID)
        {
            return Execute<GetPrivilegeTypes_Result>("GetPrivilegeTypes", typeID);
        }

        public List<spGetPrivilegeTypeByName_Result> spGetPrivilegeTypeByName(string name)
        {
            return Execute<spGetPrivilegeTypeByName_Result>("spGetPrivilegeTypeByName", name);
        }

        public List<GetParentPrivileges_Result> GetParentPrivileges()
        {
            return Execute<GetParentPrivileges_Result>("GetParentPrivileges");
        }

        public List<GetGroupsByPrivilegeID_Result> GetGroupsByPrivilegeID(int privID)
        {
            return Execute<GetGroupsByPrivilegeID_Result>("GetGroupsByPrivilegeID", privID);
        }

        public List<GetUsersByPrivilegeID_Result> GetUsersByPrivilegeID(int privID)
        {
            return Execute<GetUsersByPrivilegeID_Result>("GetUsersByPrivilegeID", privID);
        }

        public List<spPrivilegesFetchForUserMaintenanceByAppID_Result> spPrivilegesFetchForUserMaintenanceByAppID(int admin, int user, int? appID)
        {
            // appID may be null and is then bound as DBNull, after the two required integer IDs.
            return Execute<spPrivilegesFetchForUserMaintenanceByAppID_Result>("spPrivilegesFetchForUserMaintenanceByAppID", admin, user, appID);
        }

        public List<spPrivilegesFetchForGroupMaintenanceByAppIDGroupID_Result> spPrivilegesFetchForGroupMaintenanceByAppIDGroupID(int appID, int groupID, int userID)
        {
            return Execute<spPrivilegesFetchForGroupMaintenanceByAppIDGroupID_Result>("spPrivilegesFetchForGroupMaintenanceByAppIDGroupID", appID, groupID, userID);
        }

        public List<spPrivilegeSelectByApplicationAndCode_Result> spPrivilegeSelectByApplicationAndCode(int appID, string code)
        {
            return Execute<spPrivilegeSelectByApplicationAndCode_Result>("spPrivilegeSelectByApplicationAndCode", appID, code);
        }

        public List<int?> spLocationPrivilegeIDFetchByDealerCode(string dealerCode)
        {
            return Execute<int?>("spLocationPrivilegeIDFetchByDealerCode", dealerCode);
        }

        public List<spPrivilegeSelectByApplicationCodeUserID_Result> spPrivilegeSelectByApplicationCodeUserID(string appCode, int userID)
        {
            return Execute<spPrivilegeSelectByApplicationCodeUserID_Result>("spPrivilegeSelectByApplicationCodeUserID", appCode, userID);
        }

        public List<spMenuGetByUserAndApp_Result> spMenuGetByUserAndApp(int userID, int appID)
        {
            return Execute<spMenuGetByUserAndApp_Result>("spMenuGetByUserAndApp", userID, appID);
        }

        public List<spMenuGetbyPageID_Result> spMenuGetbyPageID(int pageID)
        {
            return Execute<spMenuGetbyPageID_Result>("spMenuGetbyPageID", pageID);
        }

        public int MenuInsertCommand(int parentID, int appID, string desc, int ord, bool isHeading, string url, int privID, string icon, string target, string toolTip, string pageCode)
        {
            // The eleven arguments map by position to $1 through $11, so their order must match
            // the function's parameter order exactly.
            return Execute<int>("MenuInsertCommand", parentID, appID, desc, ord, isHeading, url, privID, icon, target, toolTip, pageCode).FirstOrDefault();
        }

        public int MenuUpdateCommand(int pageID, string desc, string url, int privID, int menuID, int parentID, int ord, bool isHeading, string icon, string target, string toolTip, int appID, string pageCode)
        {
            // The order differs from MenuInsertCommand: pageID comes first and menuID fifth.
            // Swapping two int arguments would still bind without any error.
            return Execute<int>("MenuUpdateCommand", pageID, desc, url, privID, menuID, parentID, ord, isHeading, icon, target, toolTip, appID, pageCode).FirstOrDefault();
        }

        public List<UserBookmarksSelectbyUser_Result> UserBookmarksSelectbyUser(int userID, int appID)
        {
            return Execute<UserBookmarksSelectbyUser_Result>("UserBookmarksSelectbyUser", userID, appID);
        }

        public int UserBookmarksDeleteByID(int bookmarkID)
        {
            return Execute<int>("UserBookmarksDeleteByID", bookmarkID).FirstOrDefault();
        }

        public int spDefaultUserPageUpdateDoNotInterrupt(int userID, int appID)
        {
            return Execute<int>("spDefaultUserPageUpdateDoNotInterrupt", userID, appID).FirstOrDefault();
        }

        public int spUserDefaultPageDelete(int userID, int appID)
        {
            return Execute<int>("spUserDefaultPageDelete", userID, appID).FirstOrDefault();
        }

        public List<GetCurrentSessions_Result> GetCurrentSessions()
        {
            return Execute<GetCurrentSessions_Result>("GetCurrentSessions");
        }

        public List<spSessionExceptionSelectBySessionID_Result> spSessionExceptionSelectBySessionID(Guid sessionID)
        {
            // The Guid is bound with the uuid type Npgsql infers for it.
            return Execute<spSessionExceptionSelectBySessionID_Result>("spSessionExceptionSelectBySessionID", sessionID);
        }

        public List<spSessionLoginForToday_Result> spSessionLoginForToday()
        {
            return Execute<spSessionLoginForToday_Result>("spSessionLoginForToday");
        }

        public List<spSessionArchiveUniqueLogins_Result> spSessionArchiveUniqueLogins()
        {
            return Execute<spSessionArchiveUniqueLogins_Result>("spSessionArchiveUniqueLogins");
        }

        public List<spSessionArchiveFirstLoginDate_Result> spSessionArchiveFirstLoginDate()
        {
            return Execute<spSessionArchiveFirstLoginDate_Result>("spSessionArchiveFirstLoginDate");
        }

        // A scalar T takes column 0; a class, each column that has a property of its name.
        private List<T> Execute<T>(string procedure, params object[] values)
        {
            // Rows are gathered into a list before returning, so the reader is closed by the time
            // a caller sends its next command on the shared connection.
            List<T> results = new List<T>();
            using (NpgsqlCommand command = new NpgsqlCommand(null, connection))
            {
                // Each value becomes the next positional parameter. Null is replaced by
                // DBNull.Value, the ADO.NET marker for SQL NULL.
                foreach (object value in values)
                {
                    command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
                }
                // Builds one placeholder per value. Three values give SELECT * FROM name($1, $2,
                // $3), and no values give name().
                command.CommandText = "SELECT * FROM " + procedure + "(" + string.Join(", ", values.Select((value, i) => "$" + (i + 1))) + ")";
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Value types, including Nullable<int>, take only column 0 of each row.
                        // To<T> converts it and maps DBNull to default(T).
                        if (typeof(T).IsValueType)
                        {
                            results.Add(reader.GetValue(0).To<T>());
                            continue;
                        }
                        // Requires a public parameterless constructor, which every result class
                        // has by default.
                        T result = Activator.CreateInstance<T>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // The lookup by column name ignores case, so a column folded to lower
                            // case, such as groupid, still fills GroupID. A column with no
                            // matching property is skipped.
                            PropertyInfo property = typeof(T).GetProperty(reader.GetName(i),
                                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                            // A NULL leaves the property at its default. A non-NULL value is set
                            // without conversion, so SetValue throws when the column's .NET type
                            // does not fit the property.
                            if (property != null && !reader.IsDBNull(i))
                            {
                                property.SetValue(result, reader.GetValue(i));
                            }
                        }
                        results.Add(result);
                    }
                }
            }
            // An empty result gives an empty list, not null.
            return results;
        }
    }
}
