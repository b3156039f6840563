-- The tables, group 1 and a function for each stored procedure that SecurityManagerEntities calls.

CREATE TABLE Applications (ApplicationID serial PRIMARY KEY, ApplicationCode text, Name text,
    Active boolean DEFAULT true);
CREATE TABLE PrivilegeTypes (PrivilegeTypeID serial PRIMARY KEY, Name text);
CREATE TABLE Privileges (PrivilegeID serial PRIMARY KEY, ParentID int REFERENCES Privileges, Name text,
    Description text, PrivilegeType int REFERENCES PrivilegeTypes, PrivilegeDefault boolean,
    ApplicationID int REFERENCES Applications, fdPrivilegeCode text, CreateDate timestamp DEFAULT now());
CREATE TABLE Users (UserID serial PRIMARY KEY, UserName text);
CREATE TABLE Groups (GroupID serial PRIMARY KEY, GroupName text, Description text);
INSERT INTO Groups (GroupName) VALUES ('Administrators');
CREATE TABLE GroupPrivilegeXRef (GroupID int REFERENCES Groups, PrivilegeID int REFERENCES Privileges,
    ExplicitDenial boolean, PRIMARY KEY (GroupID, PrivilegeID));
CREATE TABLE InheritableGroups (GroupID int REFERENCES Groups, ParentGroupID int REFERENCES Groups,
    Inheritable boolean, PRIMARY KEY (GroupID, ParentGroupID));
CREATE TABLE UserGroupXref (UserID int REFERENCES Users, GroupID int REFERENCES Groups, AddedBy text,
    PRIMARY KEY (UserID, GroupID));
CREATE TABLE Pages (PageID serial PRIMARY KEY, Name text, URL text, RequiresPrivilege int REFERENCES Privileges,
    fdPageCode text);
CREATE TABLE Menu (MenuID serial PRIMARY KEY, PageID int REFERENCES Pages, ParentID int REFERENCES Menu,
    Ordinal int, IsHeading boolean, ApplicationID int REFERENCES Applications, Icon text, Target text,
    Tooltip text);
CREATE TABLE UserBookmarks (BookmarkID serial PRIMARY KEY, UserID int REFERENCES Users,
    ApplicationID int REFERENCES Applications, PageID int REFERENCES Pages);
CREATE TABLE DefaultUserPage (UserID int REFERENCES Users, ApplicationID int REFERENCES Applications,
    PageID int REFERENCES Pages, DoNotInterrupt boolean, PRIMARY KEY (UserID, ApplicationID));
CREATE TABLE Locations (DealerCode text PRIMARY KEY, PrivilegeID int REFERENCES Privileges);
CREATE TABLE Sessions (SessionID uuid PRIMARY KEY, UserID int REFERENCES Users,
    LoginDate timestamp DEFAULT now());
CREATE TABLE SessionArchive (SessionID uuid PRIMARY KEY, UserID int REFERENCES Users,
    LoginDate timestamp);
CREATE TABLE SessionExceptions (SessionExceptionID serial PRIMARY KEY, SessionID uuid,
    ExceptionDate timestamp DEFAULT now(), Message text);

-- User $1 holds privilege $2 when it is default or granted to the user's groups or their ancestors,
-- and none of those denies it.
CREATE FUNCTION UserHoldsPrivilege(int, int) RETURNS boolean AS $$
WITH RECURSIVE UserGroups (GroupID) AS (
    SELECT GroupID FROM UserGroupXref WHERE UserID = $1
    UNION SELECT i.ParentGroupID FROM InheritableGroups i JOIN UserGroups u ON u.GroupID = i.GroupID)
SELECT NOT EXISTS (SELECT 1 FROM GroupPrivilegeXRef JOIN UserGroups USING (GroupID)
        WHERE PrivilegeID = $2 AND ExplicitDenial)
    AND (EXISTS (SELECT 1 FROM Privileges WHERE PrivilegeID = $2 AND PrivilegeDefault)
        OR EXISTS (SELECT 1 FROM GroupPrivilegeXRef JOIN UserGroups USING (GroupID) WHERE PrivilegeID = $2))
$$ LANGUAGE sql STABLE;

CREATE FUNCTION GetAllApps(boolean) RETURNS SETOF Applications AS $$
SELECT * FROM Applications WHERE $1 IS NULL OR Active = $1
$$ LANGUAGE sql;
CREATE FUNCTION GetApplicationPrivileges(int) RETURNS SETOF Privileges AS $$
SELECT * FROM Privileges WHERE ApplicationID = $1
$$ LANGUAGE sql;

CREATE FUNCTION spGroupIDGetByGroupName(text) RETURNS SETOF int AS $$
SELECT GroupID FROM Groups WHERE GroupName = $1
$$ LANGUAGE sql;
CREATE FUNCTION GroupPrivilegeXRefDeleteCommand(int, int, text, int) RETURNS void AS $$
DELETE FROM GroupPrivilegeXRef x USING Privileges p WHERE p.PrivilegeID = x.PrivilegeID AND x.GroupID = $1
    AND p.ApplicationID = $2 AND ($3 = '' OR p.fdPrivilegeCode = $3) AND ($4 IS NULL OR p.PrivilegeID = $4)
$$ LANGUAGE sql;
CREATE FUNCTION GroupPrivilegeXRefInsertCommand(int, int, boolean) RETURNS void AS $$
INSERT INTO GroupPrivilegeXRef VALUES ($1, $2, $3)
$$ LANGUAGE sql;
CREATE FUNCTION spGroupPrivilegeXRefDelete(int, int) RETURNS void AS $$
DELETE FROM GroupPrivilegeXRef WHERE GroupID = $1 AND PrivilegeID = $2
$$ LANGUAGE sql;
CREATE FUNCTION GetInheritedGroups(text) RETURNS SETOF Groups AS $$
SELECT g.* FROM InheritableGroups i JOIN Groups g ON g.GroupID = i.ParentGroupID WHERE i.GroupID = $1::int
$$ LANGUAGE sql;
CREATE FUNCTION InheritableGroupsInsert(text, text, boolean) RETURNS void AS $$
INSERT INTO InheritableGroups VALUES ($1::int, $2::int, $3)
$$ LANGUAGE sql;
CREATE FUNCTION InheritableGroupsDeleteAncestorsDescendants(text, text) RETURNS void AS $$
DELETE FROM InheritableGroups WHERE GroupID = $1::int AND ParentGroupID = $2::int
$$ LANGUAGE sql;
CREATE FUNCTION UserGroupXrefInsert(int, int, text) RETURNS void AS $$
INSERT INTO UserGroupXref VALUES ($1, $2, $3)
$$ LANGUAGE sql;
CREATE FUNCTION UserGroupXrefDelete(int, int, text) RETURNS void AS $$
DELETE FROM UserGroupXref WHERE UserID = $1 AND GroupID = $2
$$ LANGUAGE sql;
CREATE FUNCTION spGroupSelectGroupMemberUsersForGroupMaintenancePage(int) RETURNS SETOF Users AS $$
SELECT u.* FROM UserGroupXref x JOIN Users u USING (UserID) WHERE x.GroupID = $1
$$ LANGUAGE sql;
CREATE FUNCTION spGroupSelectGroupMemberGroupsForGroupMaintenancePage(int) RETURNS SETOF Groups AS $$
SELECT g.* FROM InheritableGroups i JOIN Groups g USING (GroupID) WHERE i.ParentGroupID = $1
$$ LANGUAGE sql;

CREATE FUNCTION GetPrivilegeDetails(int) RETURNS SETOF Privileges AS $$
SELECT * FROM Privileges WHERE PrivilegeID = $1
$$ LANGUAGE sql;
CREATE FUNCTION spPrivilegeInsert(int, text, text, int, boolean, int, text) RETURNS SETOF int AS $$
INSERT INTO Privileges (ParentID, Name, Description, PrivilegeType, PrivilegeDefault, ApplicationID, fdPrivilegeCode)
VALUES (NULLIF($1, 0), $2, $3, $4, $5, $6, $7) RETURNING PrivilegeID
$$ LANGUAGE sql;
CREATE FUNCTION spPrivilegeUpdate(int, int, text, text, int, boolean, int, text) RETURNS SETOF int AS $$
UPDATE Privileges SET ParentID = NULLIF($2, 0), Name = $3, Description = $4, PrivilegeType = $5,
    PrivilegeDefault = $6, ApplicationID = $7, fdPrivilegeCode = $8 WHERE PrivilegeID = $1 RETURNING PrivilegeID
$$ LANGUAGE sql;
CREATE FUNCTION GetPrivilegeTypes(int) RETURNS SETOF PrivilegeTypes AS $$
SELECT * FROM PrivilegeTypes WHERE $1 = 0 OR PrivilegeTypeID = $1
$$ LANGUAGE sql;
CREATE FUNCTION spGetPrivilegeTypeByName(text) RETURNS SETOF PrivilegeTypes AS $$
SELECT * FROM PrivilegeTypes WHERE Name = $1
$$ LANGUAGE sql;
CREATE FUNCTION GetParentPrivileges() RETURNS SETOF Privileges AS $$
SELECT * FROM Privileges WHERE ParentID IS NULL
$$ LANGUAGE sql;
CREATE FUNCTION GetGroupsByPrivilegeID(int) RETURNS TABLE (GroupID int, GroupName text, ExplicitDenial boolean) AS $$
SELECT g.GroupID, g.GroupName, x.ExplicitDenial FROM GroupPrivilegeXRef x JOIN Groups g USING (GroupID)
WHERE x.PrivilegeID = $1
$$ LANGUAGE sql;
CREATE FUNCTION GetUsersByPrivilegeID(int) RETURNS SETOF Users AS $$
SELECT * FROM Users WHERE UserHoldsPrivilege(UserID, $1)
$$ LANGUAGE sql;
CREATE FUNCTION spPrivilegesFetchForUserMaintenanceByAppID(int, int, int)
RETURNS TABLE (PrivilegeID int, Name text, fdPrivilegeCode text, Granted boolean) AS $$
SELECT PrivilegeID, Name, fdPrivilegeCode, UserHoldsPrivilege($2, PrivilegeID) FROM Privileges
WHERE ($3 IS NULL OR ApplicationID = $3) AND UserHoldsPrivilege($1, PrivilegeID)
$$ LANGUAGE sql;
CREATE FUNCTION spPrivilegesFetchForGroupMaintenanceByAppIDGroupID(int, int, int)
RETURNS TABLE (PrivilegeID int, Name text, fdPrivilegeCode text, InGroup boolean, ExplicitDenial boolean) AS $$
SELECT p.PrivilegeID, p.Name, p.fdPrivilegeCode, x.GroupID IS NOT NULL, x.ExplicitDenial FROM Privileges p
LEFT JOIN GroupPrivilegeXRef x ON x.PrivilegeID = p.PrivilegeID AND x.GroupID = $2
WHERE p.ApplicationID = $1 AND UserHoldsPrivilege($3, p.PrivilegeID)
$$ LANGUAGE sql;
CREATE FUNCTION spPrivilegeSelectByApplicationAndCode(int, text) RETURNS SETOF Privileges AS $$
SELECT * FROM Privileges WHERE ApplicationID = $1 AND fdPrivilegeCode = $2
$$ LANGUAGE sql;
CREATE FUNCTION spLocationPrivilegeIDFetchByDealerCode(text) RETURNS SETOF int AS $$
SELECT PrivilegeID FROM Locations WHERE DealerCode = $1
$$ LANGUAGE sql;
CREATE FUNCTION spPrivilegeSelectByApplicationCodeUserID(text, int) RETURNS SETOF Privileges AS $$
SELECT p.* FROM Privileges p JOIN Applications a USING (ApplicationID)
WHERE a.ApplicationCode = $1 AND UserHoldsPrivilege($2, p.PrivilegeID)
$$ LANGUAGE sql;

CREATE VIEW MenuPages AS SELECT * FROM Menu JOIN Pages USING (PageID);
CREATE FUNCTION spMenuGetByUserAndApp(int, int) RETURNS SETOF MenuPages AS $$
SELECT * FROM MenuPages WHERE ApplicationID = $2
    AND (RequiresPrivilege IS NULL OR UserHoldsPrivilege($1, RequiresPrivilege)) ORDER BY Ordinal
$$ LANGUAGE sql;
CREATE FUNCTION spMenuGetbyPageID(int) RETURNS SETOF MenuPages AS $$
SELECT * FROM MenuPages WHERE PageID = $1
$$ LANGUAGE sql;
CREATE FUNCTION MenuInsertCommand(int, int, text, int, boolean, text, int, text, text, text, text) RETURNS void AS $$
WITH Page AS (INSERT INTO Pages (Name, URL, RequiresPrivilege, fdPageCode) VALUES ($3, $6, NULLIF($7, 0), $11)
    RETURNING PageID)
INSERT INTO Menu (PageID, ParentID, Ordinal, IsHeading, ApplicationID, Icon, Target, Tooltip)
SELECT PageID, NULLIF($1, 0), $4, $5, $2, $8, $9, $10 FROM Page
$$ LANGUAGE sql;
CREATE FUNCTION MenuUpdateCommand(int, text, text, int, int, int, int, boolean, text, text, text, int, text)
RETURNS void AS $$
UPDATE Pages SET Name = $2, URL = $3, RequiresPrivilege = NULLIF($4, 0), fdPageCode = $13 WHERE PageID = $1;
UPDATE Menu SET ParentID = NULLIF($6, 0), Ordinal = $7, IsHeading = $8, Icon = $9, Target = $10, Tooltip = $11,
    ApplicationID = $12 WHERE MenuID = $5
$$ LANGUAGE sql;
CREATE FUNCTION UserBookmarksSelectbyUser(int, int) RETURNS TABLE (BookmarkID int, PageID int, Name text, URL text) AS $$
SELECT b.BookmarkID, p.PageID, p.Name, p.URL FROM UserBookmarks b JOIN Pages p USING (PageID)
WHERE b.UserID = $1 AND b.ApplicationID = $2
$$ LANGUAGE sql;
CREATE FUNCTION UserBookmarksDeleteByID(int) RETURNS void AS $$
DELETE FROM UserBookmarks WHERE BookmarkID = $1
$$ LANGUAGE sql;
CREATE FUNCTION spDefaultUserPageUpdateDoNotInterrupt(int, int) RETURNS void AS $$
UPDATE DefaultUserPage SET DoNotInterrupt = true WHERE UserID = $1 AND ApplicationID = $2
$$ LANGUAGE sql;
CREATE FUNCTION spUserDefaultPageDelete(int, int) RETURNS void AS $$
DELETE FROM DefaultUserPage WHERE UserID = $1 AND ApplicationID = $2
$$ LANGUAGE sql;

CREATE FUNCTION GetCurrentSessions() RETURNS TABLE (SessionID uuid, UserID int, UserName text, LoginDate timestamp) AS $$
SELECT s.SessionID, s.UserID, u.UserName, s.LoginDate FROM Sessions s JOIN Users u USING (UserID)
$$ LANGUAGE sql;
CREATE FUNCTION spSessionExceptionSelectBySessionID(uuid) RETURNS SETOF SessionExceptions AS $$
SELECT * FROM SessionExceptions WHERE SessionID = $1
$$ LANGUAGE sql;
CREATE FUNCTION spSessionLoginForToday() RETURNS TABLE (NumberLoginsToday int) AS $$
SELECT count(*)::int FROM (SELECT LoginDate FROM Sessions UNION ALL SELECT LoginDate FROM SessionArchive) s
WHERE LoginDate::date = current_date
$$ LANGUAGE sql;
CREATE FUNCTION spSessionArchiveUniqueLogins() RETURNS TABLE (UserID int) AS $$
SELECT DISTINCT UserID FROM SessionArchive
$$ LANGUAGE sql;
CREATE FUNCTION spSessionArchiveFirstLoginDate() RETURNS TABLE (FirstLoginDate timestamp) AS $$
SELECT min(LoginDate) FROM SessionArchive
$$ LANGUAGE sql;
