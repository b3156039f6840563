/*
 * Tests menus, bookmarks, default pages and session figures against the database. Menus are
 * checked for privilege filtering, ordering, loading by page and updating. Session figures are
 * compared as differences from counts taken before the test adds rows, so data already in the
 * database does not change the outcome.
 */
using System;
using System.Linq;
using Melsabex.SecurityManager.BO;
using Xunit;

namespace Melsabex.SecurityManager.Tests
{
    public class MenuAndSessionTests : DatabaseTest
    {
        [Fact]
        public void MenusBookmarksAndDefaultPages()
        {
            int appID = NewApplication(true);
            int held = NewPrivilege(appID);
            int userID = NewUser();
            int groupID = NewGroup();
            Group.AddUser(groupID, userID, userID);
            Group.AddPrivilege(groupID, held);
            // Inserted out of order so the read-back shows sorting by ordinal. Hidden requires a
            // privilege the user lacks, and First requires none (0).
            new Menu().Insert(0, appID, "Third", 3, false, "/3", held, "icon", "_self", "Tip", "C");
            new Menu().Insert(0, appID, "Hidden", 2, false, "/2", NewPrivilege(appID), null, null, null, "B");
            new Menu().Insert(0, appID, "First", 1, true, "/1", 0, null, null, null, "A");
            var menus = Menu.GetMenuByUserIDAndAppID(userID, appID);
            // Hidden is filtered out, and the rest come back ordered by ordinal.
            Assert.Equal("First Third", string.Join(" ", menus.Select(m => m.Name)));
            Menu first = new Menu(menus[0].PageID.Value);
            Menu third = new Menu(menus[1].PageID.Value);
            // Describe joins name, URL, privilege, parent, ordinal, heading flag, icon, target,
            // tooltip, application and page code. Privilege 0 and a top-level parent both print
            // empty.
            Assert.Equal("Third|/3|" + held + "||3|False|icon|_self|Tip|" + appID + "|C", Describe(third));
            // Moves Third under First with privilege 0, which reads back as no privilege.
            third.Update(third.PageID.Value, third.MenuID, first.MenuID, appID, "Start", 4, true, "/start", 0, "i", "_blank", "T", "S");
            Assert.Equal("Start|/start||" + first.MenuID + "|4|True|i|_blank|T|" + appID + "|S", Describe(new Menu(third.PageID.Value)));
            // A missing page loads with MenuID 0.
            Assert.Equal(0, new Menu(int.MaxValue).MenuID);
            // Updating a menu that was never loaded throws exactly Exception.
            Assert.Throws<Exception>(() => new Menu().Update(0, 0, 0, appID, null, 0, false, null, 0, null, null, null, null));
            Scalar("INSERT INTO UserBookmarks (UserID, ApplicationID, PageID) VALUES ($1, $2, $3)", userID, appID, first.PageID);
            Scalar("INSERT INTO DefaultUserPage VALUES ($1, $2, $3, false)", userID, appID, first.PageID);
            // The bookmark list carries each page's URL, so the seeded bookmark is found by /1.
            Menu.DeleteBookmarkByID(Assert.Single(Menu.GetBookMarksForUserByApplicationID(userID, appID), b => b.URL == "/1").BookmarkID);
            Assert.Empty(Menu.GetBookMarksForUserByApplicationID(userID, appID));
            // The default-page row was seeded with DoNotInterrupt false, so true afterwards shows
            // the update ran.
            Menu.UpdateDoNotInterruptDefaultPage(userID, appID);
            Assert.Equal(true, Scalar("SELECT DoNotInterrupt FROM DefaultUserPage WHERE UserID = $1", userID));
            Menu.UserDefaultPageDelete(userID, appID);
            Assert.Null(Scalar("SELECT 1 FROM DefaultUserPage WHERE UserID = $1", userID));
        }

        [Fact]
        public void SessionsExceptionsAndLoginFigures()
        {
            int userID = NewUser();
            Guid sessionID = Guid.NewGuid();
            // Baselines are taken first so the asserts compare differences, not totals.
            int today = Session.NumberLoginsToday();
            int unique = Session.NumberUniqueLogins();
            DateTime first = new DateTime(2001, 2, 3);
            Scalar("INSERT INTO Sessions VALUES ($1, $2)", sessionID, userID);
            Scalar("INSERT INTO SessionExceptions (SessionID, Message) VALUES ($1, 'Failed')", sessionID);
            // Adds two archived logins for the same user: one stamped now and one at an earlier
            // fixed time.
            Scalar("INSERT INTO SessionArchive VALUES ($1, $2, now()), ($3, $2, $4)", Guid.NewGuid(), userID, Guid.NewGuid(), first);
            Assert.Equal(userID, Session.CurrentSessions().Find(s => s.SessionID == sessionID).UserID);
            Assert.Equal("Failed", Assert.Single(Session.GetSessionException(sessionID)).Message);
            // Login count rises by two once the session and the two archived logins are added.
            Assert.Equal(today + 2, Session.NumberLoginsToday());
            // The user is new, so unique logins rise by one even with two archived logins.
            Assert.Equal(unique + 1, Session.NumberUniqueLogins());
            // The earlier archived login is expected to be the first on record.
            Assert.Equal(first, Session.FirstLoginDate());
        }

        private static string Describe(Menu menu)
        {
            return string.Join("|", menu.Name, menu.URL, menu.RequiresPrivilege, menu.ParentID, menu.Ordinal, menu.IsHeading, menu.Icon,
                menu.Target, menu.ToolTip, menu.ApplicationID, menu.PageCode);
        }
    }
}
