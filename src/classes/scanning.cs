using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using drasara.Implementation;
using Ionic.Zip;
using SQLiteHelper;

namespace drasara.classes
{
    /// <summary>
    /// Loads the database state and runs the scans. It uses no WPF, so tests can call it.
    /// </summary>
    public class scanning
    {
        /// <summary>
        /// The path in hand while a scan runs; "Cleaned..." once the cleaner has finished.
        /// </summary>
        public static string statusobject = "";
        /// <summary>
        /// Files and archive entries checked by the running or last scan.
        /// </summary>
        public static int totalfiles = 0;
        /// <summary>
        /// Threats found by the running or last scan.
        /// </summary>
        public static int totalvirus = 0;
        /// <summary>
        /// Set by the scan view's Stop; the running scan ends at the next file.
        /// </summary>
        public static bool stopscan = false;

        /// <summary>
        /// Loads the settings, the software details and the licence state from the Activation row.
        /// </summary>
        public static void LoadDataBase()
        {
            SQLiteDatabase db = new SQLiteDatabase();
            Scan.tbl_settings = db.GetDataTable("select setting_key, setting_value from Settings");
            Scan.tbl_software_settings = db.GetDataTable("select * from Software_Settings");
            if (Scan.tbl_software_settings.Rows.Count > 0)
            {
                Scan.Soft_Version = Scan.tbl_software_settings.Rows[0]["Soft_Version"].ToString();
            }
            string registertype = "Demo Version";
            string expirystatus = "Demo Version";
            // The key with which Activation stores the row.
            const string key = "ENCRYPTION_KEY_PLACEHOLDER";
            DataTable licence = db.GetDataTable("select Program_Name, Expiry_Date, Email from Activation");
            Scan.email = licence.Rows.Count > 0 ? licence.Rows[0]["Email"].ToString() : "";
            if (licence.Rows.Count > 0)
            {
                registertype = "Expired Version";
                expirystatus = "expiry";
                try
                {
                    DateTime expiry = DateTime.Parse(EncryptStrings.Decrypt(licence.Rows[0]["Expiry_Date"].ToString(), key), CultureInfo.InvariantCulture);
                    if (expiry >= DateTime.Now)
                    {
                        registertype = EncryptStrings.Decrypt(licence.Rows[0]["Program_Name"].ToString(), key);
                        expirystatus = "";
                    }
                }
                catch
                {
                    // A row that cannot be read back counts as expired.
                }
            }
            Scan.registertype = registertype;
            Allsettings.expirystatus = expirystatus;
        }

        /// <summary>
        /// Scans the folders recursively against Scan.tbl_virus, passing over what cannot be read,
        /// records each threat in Error_Details and Error_Details_logs, and logs the scan in
        /// LogDetails under the scan type in lower case.
        /// </summary>
        public static void startscan(string scantype, IEnumerable<string> folders)
        {
            SQLiteDatabase db = new SQLiteDatabase();
            Dictionary<string, DataRow> signatures = new Dictionary<string, DataRow>();
            foreach (DataRow dr in Scan.tbl_virus.Rows)
            {
                signatures[dr["MD5"].ToString().ToLower()] = dr;
            }
            string type = scantype.ToLower();
            totalfiles = 0;
            totalvirus = 0;
            Stopwatch watch = Stopwatch.StartNew();
            db.ExecuteNonQuery("insert into LogDetails(Type,Date,LogEntry) values(@p0,@p1,'Scan Start')", type, Now());
            Stack<string> pending = new Stack<string>(folders);
            while (pending.Count > 0 && !stopscan)
            {
                string folder = pending.Pop();
                string[] files;
                try
                {
                    foreach (string dir in Directory.GetDirectories(folder))
                    {
                        if ((File.GetAttributes(dir) & FileAttributes.ReparsePoint) == 0)
                        {
                            pending.Push(dir);
                        }
                    }
                    files = Directory.GetFiles(folder);
                }
                catch
                {
                    continue;
                }
                foreach (string file in files)
                {
                    if (stopscan)
                    {
                        break;
                    }
                    checkfile(db, signatures, file);
                }
            }
            db.ExecuteNonQuery("insert into LogDetails(Type,Date,Virus,ScanObject,TimeElapsed,LogEntry) values(@p0,@p1,@p2,@p3,@p4,@p5)",
                type, Now(), totalvirus, totalfiles, watch.Elapsed.ToString(@"hh\:mm\:ss"), stopscan ? "Scan Stop by User" : "Scan Complete");
        }

        private static void checkfile(SQLiteDatabase db, Dictionary<string, DataRow> signatures, string file)
        {
            statusobject = file;
            try
            {
                DataRow signature;
                using (FileStream stream = File.OpenRead(file))
                {
                    totalfiles++;
                    if (signatures.TryGetValue(md5(stream), out signature))
                    {
                        found(db, signature, Path.GetFileName(file), file, "File", "0");
                    }
                }
                if (Scan.IsCompress == "True" && Path.GetExtension(file).ToLower() == ".zip")
                {
                    using (ZipFile zip = ZipFile.Read(file))
                    {
                        foreach (ZipEntry entry in zip)
                        {
                            if (entry.IsDirectory)
                            {
                                continue;
                            }
                            using (Stream stream = entry.OpenReader())
                            {
                                totalfiles++;
                                if (signatures.TryGetValue(md5(stream), out signature))
                                {
                                    found(db, signature, entry.FileName, file, "Virus", ".zip");
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // A file or archive that cannot be read is passed over.
            }
        }

        /// <summary>
        /// Records a threat once in Error_Details, and every time in Error_Details_logs.
        /// </summary>
        private static void found(SQLiteDatabase db, DataRow signature, string name, string root, string key, string extract)
        {
            totalvirus++;
            string now = Now();
            db.ExecuteNonQuery("insert into Error_Details(Name,Root,key,value,extract,data,createdon,errortype) select @p0,@p1,@p2,@p0,@p3,@p4,@p5,@p6 "
                + "where not exists (select 1 from Error_Details where Root=@p1 and value=@p0)",
                name, root, key, extract, signature["Virus_Name"], now, signature["errortype"]);
            db.ExecuteNonQuery("insert into Error_Details_logs(Name,Value,Root,createdon,errortype) values(@p0,@p1,@p2,@p3,@p4)",
                signature["Virus_Name"], name, root, now, signature["errortype"]);
        }

        private static string md5(Stream stream)
        {
            using (MD5 hash = MD5.Create())
            {
                return BitConverter.ToString(hash.ComputeHash(stream)).Replace("-", "").ToLower();
            }
        }

        internal static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
