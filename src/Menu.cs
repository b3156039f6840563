/*
 * Reads and writes menu entries, user bookmarks and default-page settings through stored
 * procedures. Static methods each open their own SecurityManagerEntities context. A Menu instance
 * is loaded from one page's row by the int constructor, and its properties can only be set by that
 * constructor, except PageID. Insert and Update take every value as a parameter and neither read
 * nor change the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melsabex.SecurityManager.Entity;
using Melsabex.SecurityManager.EntityDataModel;

namespace Melsabex.SecurityManager.BO
{
    public class Menu
    {
        /// <summary>
        /// ToList reads the rows while the context is still open, since the context is disposed
        /// when the block ends.
        /// </summary>
        public static List<spMenuGetByUserAndApp_Result> GetMenuByUserIDAndAppID(int userID, int appID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.spMenuGetByUserAndApp(userID, appID).ToList();
            }
        }

        //User Bookmark
        public static List<UserBookmarksSelectbyUser_Result> GetBookMarksForUserByApplicationID(int userID, int applicationID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.UserBookmarksSelectbyUser(userID, applicationID).ToList();
            }
        }
        public static void DeleteBookmarkByID(int bookmarkID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.UserBookmarksDeleteByID(bookmarkID);
            }
        }

        public static void UpdateDoNotInterruptDefaultPage(int userID, int appID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.spDefaultUserPageUpdateDoNotInterrupt(userID, appID);
            }
        }

        public static void UserDefaultPageDelete(int userID, int appID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                sle.spUserDefaultPageDelete(userID, appID);
            }
        }

        public Menu()
        {

        }

        /// <summary>
        /// Only the first row for the page is used. With no row, every property keeps its default,
        /// so MenuID reads 0 and PageID reads null.
        /// </summary>
        public Menu(int pageID)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                spMenuGetbyPageID_Result result = sle.spMenuGetbyPageID(pageID).FirstOrDefault();
                if (result != null)
                {
                    MenuID = result.MenuID;
                    PageID = result.PageID;
                    Ordinal = result.ordinal;
                    ToolTip = result.Tooltip;
                    URL = result.URL;
                    Name = result.Name;
                    RequiresPrivilege = result.RequiresPrivilege;
                    ParentID = result.ParentId;
                    IsHeading = result.IsHeading;
                    ApplicationID = result.ApplicationID;
                    Icon = result.Icon;
                    Target = result.Target;
                    PageCode = result.fdPageCode;
                }
            }
        }

        /// <summary>
        /// This is the only property with a public setter, so callers can set it on an instance
        /// that was not loaded from the database.
        /// </summary>
        public int? PageID { get; set; }
        public int MenuID { get; private set; }
        public int Ordinal { get; private set; }
        public string ToolTip { get; private set; }
        public string URL { get; private set; }
        public string Name { get; private set; }
        public int? RequiresPrivilege { get; private set; }
        public int? ParentID { get; private set; }
        public bool IsHeading { get; private set; }
        public int? ApplicationID { get; private set; }
        public string Icon { get; private set; }
        public string Target { get; private set; }
        public string PageCode { get; private set; }

        //Insert
        public void Insert(int parentID, int applicationID, string desc, int ord, bool isHeading, string url
            , int privID, string icon, string target, string toolTip, string pageCode)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                // Unlike Update there is no ID check, and no new ID is read back into the
                // instance.
                sle.MenuInsertCommand(parentID, applicationID, desc, ord, isHeading, url, privID, icon, target, toolTip, pageCode);
            }
        }

        //Update
        public void Update(int pageID, int menuID, int parentID, int applicationID, string desc, int ord, bool isHeading, string url
            , int privID, string icon, string target, string toolTip, string pageCode)
        {
            // Checks the pageID argument, not the PageID property, so an unloaded instance can
            // still update when the caller passes a nonzero page ID.
            if (pageID == 0)
            {
                throw new Exception("Page ID must be set before calling update.");
            }
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {                
                // The procedure takes its arguments in a different order from this method's
                // parameters, with page ID, text, URL and privilege before the menu and parent
                // IDs. Any new parameter must be placed by the procedure's order.
                sle.MenuUpdateCommand(pageID, desc, url, privID, menuID, parentID, ord, isHeading, icon, target, toolTip, applicationID, pageCode);                
            }
        }
    }
}
