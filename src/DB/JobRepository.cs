/*
 * Queues a job under one generated id by inserting a JOB row, its data blob and its outbox content
 * link, all through a DatabaseAccess opened on the current session. The job is created with
 * LOCK_OWNER 'SETUP', and the last statement clears that lock only after both linked rows exist,
 * so the four statements must run in this order.
 */
using RenleRio.Common;

namespace RenleRio.DB
{
    public static class JobRepository
    {
        public static void AddJob(int jobTypeId, string jobData, string contentId)
        {
            using (DatabaseAccess dbAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                int jobId = Identity.GetNextGeneratorID("JOB_JOB_ID_GEN", dbAccess.ClinicalConnection);
                // The id values are numbers and go in unquoted. Only the string values below need
                // escaping.
                string jobSql = string.Format("INSERT INTO JOB (JOB_ID, JOB_TYPE_ID, LOCK_OWNER)VALUES ({0}, {1}, 'SETUP')", jobId, jobTypeId);
                // The job data goes inside single quotes, so any quote in it is doubled to keep
                // the literal intact.
                string jobBlobSql = string.Format("INSERT INTO JOB_BLOB (JOB_ID, DATA)VALUES ({0}, '{1}')", jobId, EscapeSqlString(jobData));
                string jobOTBContentIdSql = string.Format("INSERT INTO JOB_OUTBOX_CONTENT (JOB_ID, OUTBOX_CONTENT_ID)VALUES ({0}, '{1}')", jobId, EscapeSqlString(contentId));
                // Run last, this clears the 'SETUP' marker set at insert, once the blob and
                // content rows are in place.
                string jobLockOwnerSql = string.Format("UPDATE JOB SET LOCK_OWNER = NULL WHERE (JOB_ID = {0})", jobId);

                dbAccess.ClinicalExecSql(jobSql);
                dbAccess.ClinicalExecSql(jobBlobSql);
                dbAccess.ClinicalExecSql(jobOTBContentIdSql);
                dbAccess.ClinicalExecSql(jobLockOwnerSql);
            }
        }

        private static string EscapeSqlString(string value)
        {
            // Null becomes an empty string, and each single quote is doubled; for example, it's
            // becomes it''s.
            return (value ?? "").Replace("'", "''");
        }
    }
}
