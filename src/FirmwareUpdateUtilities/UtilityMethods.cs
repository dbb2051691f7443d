/*
 * Provides a one-time guard for dispose methods and builds a folder path from the system drive's
 * root, the company name and the product name.
 */
#define TRACE

namespace FirmwareUpdateUtilities
{
    #region using Directives
    using System;
    using System.IO;
    using System.Windows.Forms;

    #endregion

    public class UtilityMethods
    {
        #region public static void DisposeImplementation(bool disposing, ref bool isDisposed, Action actManaged, Action actCallBase, Action actUnmanaged = null)

        public static void DisposeImplementation
            (bool   disposing, 
            ref bool isDisposed, 
            Action  actManaged,
            Action  actCallBase,
            Action  actUnmanaged = null)
        {
            // isDisposed is set before any action runs, so a second call returns at once even if
            // an action threw; managed cleanup needs disposing, and the base call runs last.
            if (isDisposed) return;

            isDisposed = true;
            if (disposing && actManaged != null) actManaged();
            if (actUnmanaged != null) actUnmanaged();
            if (actCallBase != null) actCallBase();
        }

        #endregion

        #region public static string GetAccessibleFolder()

        public static string GetAccessibleFolder()
        {
            string productName = Application.ProductName;
            string companyName = Application.CompanyName;

            // Build a log file path in public folders. Mono on Linux names no system folder: the
            // root of the temp folder's drive stands for the system drive there.
            string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // Example: a system folder of C:\Windows\system32 gives root C:\ and the path
            // C:\<company>\<product>; the folder is not created here.
            string logFilePath = Path.Combine(Path.GetPathRoot(systemFolder.Length > 0 ? systemFolder : Path.GetTempPath()), companyName, productName);

            return logFilePath;
        }

        #endregion
    }
}
