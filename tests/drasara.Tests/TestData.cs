using System;
using System.IO;
using System.Text;
using drasara.classes;
using drasara.Implementation;
using Ionic.Zip;
using SQLiteHelper;

namespace drasara.Tests
{
    /// <summary>
    /// A fresh database, loaded as the splash loads it, and a folder of files to scan.
    /// </summary>
    public abstract class TestData : IDisposable
    {
        /// <summary>
        /// The EICAR anti-virus test file, which the shipped signature table names.
        /// </summary>
        protected const string Eicar = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
        protected readonly SQLiteDatabase db;
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "drasara-test-" + Guid.NewGuid().ToString("N"));

        protected TestData()
        {
            File.Delete(SQLiteDatabase.DatabasePath);
            db = new SQLiteDatabase();
            scanning.LoadDataBase();
            Scan.getallvirus();
            Scan.IsCompress = "True";
            scanning.stopscan = false;
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// eicar.com, clean.txt, and archive.zip holding the EICAR text and a clean entry.
        /// </summary>
        protected void WriteSamples()
        {
            File.WriteAllText(Path.Combine(folder, "eicar.com"), Eicar);
            File.WriteAllText(Path.Combine(folder, "clean.txt"), "nothing to see");
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("inner/eicar.txt", Encoding.ASCII.GetBytes(Eicar));
                zip.AddEntry("readme.txt", "clean");
                zip.Save(Path.Combine(folder, "archive.zip"));
            }
        }

        protected long Count(string sql)
        {
            return Convert.ToInt64(db.GetDataTable(sql).Rows[0][0]);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }
}
