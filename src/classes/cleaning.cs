/*
 * Clears the threats that a scan recorded. load_cleaning makes four empty queues, and the threat
 * list fills them. CleanallFunction then works through folders, files, scheduled tasks and
 * threats, in that order, handing each row to Remove with a lambda that deletes the item and says
 * whether it was there. load_cleaning must run first, since the queue fields stay null until it
 * does. The shared scanning.statusobject carries the "Cleaned..." result to whoever is watching.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using Ionic.Zip;
using SQLiteHelper;

namespace drasara.classes
{
    /// <summary>
    /// Removes the threats that the threat list queues. It uses no WPF, so tests can call it.
    /// </summary>
    public class cleaning
    {
        /// <summary>
        /// Every Error_Details row, as the threat list last loaded them.
        /// </summary>
        public static DataTable dtallmalware = new DataTable();
        public static int totalvirussetting = 0;
        public static DataTable dt_cleaning_folders;
        public static DataTable dt_cleaning_files;
        public static DataTable dt_cleaning_Scheduletask;
        public static DataTable dt_cleaning_threats;

        /// <summary>
        /// Makes fresh, empty queues, their columns in the order the threat list adds them, and
        /// clears the "Cleaned..." of the previous clean.
        /// </summary>
        public static void load_cleaning()
        {
            dt_cleaning_folders = Queue("Name", "Path", "Type", "id");
            dt_cleaning_files = Queue("Name", "Path", "id");
            dt_cleaning_Scheduletask = Queue("Name", "id");
            // extract chooses how a threat is removed. ".zip" takes the entry named Name out of
            // the archive at Path, and "0" deletes the file at Path. key becomes the scan type in
            // the delete log.
            dt_cleaning_threats = Queue("Name", "Path", "Type", "id", "extract", "key");
            scanning.statusobject = "";
        }

        /// <summary>
        /// Removes every queued item. Each item that is gone afterwards leaves Error_Details; each
        /// that this call removed is logged in Virus_Delete_logs. Ends with "Cleaned...".
        /// </summary>
        public static void CleanallFunction()
        {
            SQLiteDatabase db = new SQLiteDatabase();
            foreach (DataRow row in dt_cleaning_folders.Rows)
            {
                string path = row["Path"].ToString();
                // Directory.Delete with true also removes the folder's contents. A folder that is
                // already gone returns false, so its row is dropped but nothing is logged.
                Remove(db, row, path, "Folder", () =>
                {
                    bool present = Directory.Exists(path);
                    if (present)
                    {
                        Directory.Delete(path, true);
                    }
                    return present;
                });
            }
            foreach (DataRow row in dt_cleaning_files.Rows)
            {
                Remove(db, row, row["Path"].ToString(), "File", () => RemoveFile(row["Path"].ToString()));
            }
            foreach (DataRow row in dt_cleaning_Scheduletask.Rows)
            {
                Remove(db, row, row["Name"].ToString(), "ScheduleTask", () =>
                {
                    // schtasks is only run on Windows NT. On any other platform the task counts as
                    // already gone.
                    if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    {
                        return false;
                    }
                    string task = "/tn \"" + row["Name"] + "\"";
                    // A query that fails is taken to mean there is no such task. A delete that
                    // fails after the query succeeded throws, so Remove keeps the task's row.
                    if (Schtasks("/query " + task) != 0)
                    {
                        return false;
                    }
                    if (Schtasks("/delete " + task + " /f") != 0)
                    {
                        throw new InvalidOperationException("schtasks could not delete " + task);
                    }
                    return true;
                });
            }
            // A threat whose extract is neither ".zip" nor "0" matches no branch, so it is left
            // alone and keeps its row.
            foreach (DataRow row in dt_cleaning_threats.Rows)
            {
                string path = row["Path"].ToString();
                string extract = row["extract"].ToString();
                if (extract == ".zip")
                {
                    Remove(db, row, path, row["key"].ToString(), () =>
                    {
                        if (!File.Exists(path))
                        {
                            return false;
                        }
                        // Save rewrites the archive without the entry. An entry that is not in the
                        // archive counts as already removed.
                        using (ZipFile zip = ZipFile.Read(path))
                        {
                            bool present = zip.ContainsEntry(row["Name"].ToString());
                            if (present)
                            {
                                zip.RemoveEntry(row["Name"].ToString());
                                zip.Save();
                            }
                            return present;
                        }
                    });
                }
                else if (extract == "0")
                {
                    Remove(db, row, path, row["key"].ToString(), () => RemoveFile(path));
                }
            }
            scanning.statusobject = "Cleaned...";
        }

        private static DataTable Queue(params string[] columns)
        {
            DataTable dt = new DataTable();
            foreach (string column in columns)
            {
                dt.Columns.Add(column);
            }
            return dt;
        }

        private static int Schtasks(string arguments)
        {
            // Setting UseShellExecute to false with CreateNoWindow keeps a console from appearing.
            // WaitForExit blocks the cleaning thread until schtasks returns its exit code.
            using (Process process = Process.Start(new ProcessStartInfo("schtasks", arguments) { CreateNoWindow = true, UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static bool RemoveFile(string path)
        {
            bool present = File.Exists(path);
            if (present)
            {
                File.Delete(path);
            }
            return present;
        }

        /// <summary>
        /// Runs remove, which says whether it removed the item. An item that could not be removed
        /// keeps its Error_Details row; one already gone is no error.
        /// </summary>
        private static void Remove(SQLiteDatabase db, DataRow row, string location, string scantype, Func<bool> remove)
        {
            // Suppose a file is locked. File.Delete throws, the catch returns before either
            // database call, and the threat stays listed with no log entry.
            bool removed;
            try
            {
                removed = remove();
            }
            catch
            {
                return;
            }
            db.ExecuteNonQuery("delete from Error_Details where id=@p0", row["id"].ToString());
            if (removed)
            {
                // location is the folder or file path, or the task name for a scheduled task.
                // scantype is "Folder", "File", "ScheduleTask", or the threat's key.
                db.ExecuteNonQuery("insert into Virus_Delete_logs(File_Name,File_Location,Delete_date,Scan_type) values(@p0,@p1,@p2,@p3)",
                    row["Name"].ToString(), location, scanning.Now(), scantype);
            }
        }
    }
}
