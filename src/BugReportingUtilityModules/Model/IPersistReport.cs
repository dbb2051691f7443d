/*
 * Declares report persistence: checking that the defect system is reachable and what type of
 * server it is, creating an entry that returns a defect id, and adding zipped attachments or
 * comments to that id.
 */
using System;

namespace BugReportingUtilityModules.Model
{
    interface IPersistReport
    {
        bool IsDefectManagementSystemAccessible(out Bugzilla.ServerType typeOfServer);
        int CreateEntry(Report report, bool isCrashReport);
        void AddZippedAttachment(Report report, int defectId, string summaryText, string associatedComment);
        bool SaveReport(Report report, bool isUnhandledExceptionReport, out bool fileMoved, out Exception saveException);
        void AddPublicComment(int defectId, string comment);
        void AddPrivateComment(int defectId, string comment);
    }
}
