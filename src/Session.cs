/*
 * Static read-only queries over session data, each opening and disposing its own
 * SecurityManagerEntities context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melsabex.SecurityManager.Entity;
using Melsabex.SecurityManager.EntityDataModel;
using Melsabex.Common;

namespace Melsabex.SecurityManager.BO
{
    public class Session
    {
        public static List<GetCurrentSessions_Result> CurrentSessions()
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.GetCurrentSessions().ToList();
            }
        }

        public static List<spSessionExceptionSelectBySessionID_Result> GetSessionException(Guid SessionId)
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                return sle.spSessionExceptionSelectBySessionID(SessionId).ToList();
            }
        }

        public static int NumberLoginsToday()
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                var rows = sle.spSessionLoginForToday().ToList();
                // Reads only the first row, so the procedure must return at least one row. An
                // empty result throws ArgumentOutOfRangeException from the list indexer.
                return rows[0].NumberLoginsToday.To<int>();
            }
        }

        public static int NumberUniqueLogins()
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                var rows = sle.spSessionArchiveUniqueLogins().ToList();
                // Counts the returned rows instead of reading a column, so each row the procedure
                // returns adds one to the result.
                return rows.Count;
            }
        }

        public static DateTime FirstLoginDate()
        {
            using (SecurityManagerEntities sle = new SecurityManagerEntities())
            {
                var rows = sle.spSessionArchiveFirstLoginDate().ToList();
                // Like NumberLoginsToday, this needs at least one row and converts the first row's
                // value to DateTime.
                return rows[0].FirstLoginDate.To<DateTime>();
            }
        }
    }
}
