/*
 * Tests cleaning end to end on TestData's sample folder and database. A quick scan records the
 * threats, and the test fills cleaning's three queues from the same two queries the threat list
 * uses. CleanallFunction must then delete the files, the folder and the infected archive entry,
 * remove their Error_Details rows and log each deletion in Virus_Delete_logs. The second test
 * makes one removal fail and checks that its row survives and nothing is logged.
 */
using System;
using System.Data;
using System.IO;
using drasara.classes;
using Ionic.Zip;
using Xunit;

namespace drasara.Tests
{
    public class CleaningTests : TestData
    {
        [Fact]
        public void CleanerRemovesQueuedItemsAndLogsThem()
        {
            // The later asserts rely on the samples: eicar.com, clean.txt, and archive.zip with
            // its inner/eicar.txt and readme.txt entries.
            WriteSamples();
            string infected = Path.Combine(folder, "infected");
            Directory.CreateDirectory(infected);
            File.WriteAllText(Path.Combine(infected, "payload.bin"), "x");
            scanning.startscan("QuickScan", new[] { folder });
            // The scan records files under key File and archive entries under key Virus, so a row
            // with key Folder is inserted by hand to exercise the folder queue.
            db.ExecuteNonQuery("insert into Error_Details(Name,Root,key,value,extract,createdon,errortype) values('infected',@p0,'Folder','infected','0',@p1,'Adware')",
                infected, scanning.Now());

            // Queued as Fix All queues the threat list's rows, which bindlistview reads with these
            // two queries, each row once.
            cleaning.load_cleaning();
            DataTable items = db.GetDataTable("SELECT id,Name,Root as Path,Key,createdon,errortype FROM Error_Details where key!='Registry' and key!='Virus' order by errortype asc");
            DataTable entries = db.GetDataTable("SELECT id, Name,root as Type,key,value as Path,createdon,extract,errortype FROM Error_Details where key='Virus'");
            // The two queries together must cover every row, so nothing recorded is left out of
            // the queues. Any row with key Registry would make this fail.
            Assert.Equal(Count("select count(*) from Error_Details"), items.Rows.Count + entries.Rows.Count);
            foreach (DataRow dr in items.Rows)
            {
                if (dr["key"].ToString() == "Folder")
                {
                    // Folder rows have an empty third column, while file rows have only three
                    // columns.
                    cleaning.dt_cleaning_folders.Rows.Add(new object[] { dr["Name"].ToString(), dr["Path"].ToString(), "", dr["id"].ToString() });
                }
                else
                {
                    cleaning.dt_cleaning_files.Rows.Add(new object[] { dr["Name"].ToString(), dr["Path"].ToString(), dr["id"].ToString() });
                }
            }
            foreach (DataRow dr in entries.Rows)
            {
                // The list shows Path as Name and Type as Path, under the key Virus.
                cleaning.dt_cleaning_threats.Rows.Add(new object[] { dr["Path"].ToString(), dr["Type"].ToString(), "", dr["id"].ToString(), dr["extract"].ToString(), "Virus" });
            }
            cleaning.CleanallFunction();

            Assert.False(File.Exists(Path.Combine(folder, "eicar.com")));
            Assert.False(Directory.Exists(infected));
            Assert.True(File.Exists(Path.Combine(folder, "clean.txt")));
            using (ZipFile zip = ZipFile.Read(Path.Combine(folder, "archive.zip")))
            {
                Assert.False(zip.ContainsEntry("inner/eicar.txt"));
                Assert.True(zip.ContainsEntry("readme.txt"));
            }
            // Every queued row is deleted once its item is gone, so none remain.
            Assert.Equal(0L, Count("select count(*) from Error_Details"));
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // logDetails' Deleted Virus Logs search
            DataTable deleted = db.GetDataTable("Select Scan_type,File_Name as File,Delete_date as Date_Time,File_location from Virus_Delete_logs where strftime('%Y-%m-%d', Delete_date) between '" + today + "' and '" + today + "' order by Scan_type asc");
            // Virus_Delete_logs' Scan_type column is File, Folder or Virus, one per queue, and the
            // query orders rows by it.
            Assert.Equal(new[] { "File", "Folder", "Virus" }, new[] { deleted.Rows[0][0], deleted.Rows[1][0], deleted.Rows[2][0] });
            Assert.Equal(3, deleted.Rows.Count);
            Assert.Equal("Cleaned...", scanning.statusobject);

            cleaning.load_cleaning();
            // A fresh load_cleaning clears the "Cleaned..." left by the clean.
            Assert.Equal("", scanning.statusobject);
        }

        [Fact]
        public void ItemThatCannotBeRemovedKeepsItsRow()
        {
            WriteSamples();
            scanning.startscan("QuickScan", new[] { folder });
            string archive = Path.Combine(folder, "archive.zip");
            // Overwriting the archive with text after the scan makes it unreadable, so removing
            // its recorded entry must fail.
            File.WriteAllText(archive, "no longer a zip");
            cleaning.load_cleaning();
            DataRow dr = db.GetDataTable("SELECT id,Name,Root as Path,value as Type,extract,key FROM Error_Details where extract='.zip'").Rows[0];
            cleaning.dt_cleaning_threats.Rows.Add(new object[] { dr["Name"], dr["Path"], dr["Type"], dr["id"].ToString(), dr["extract"], dr["key"] });
            cleaning.CleanallFunction();
            // The failed row stays and nothing is logged, yet the status still ends as
            // "Cleaned...".
            Assert.Equal(1L, Count("select count(*) from Error_Details where extract='.zip'"));
            Assert.Equal(0L, Count("select count(*) from Virus_Delete_logs"));
            Assert.Equal("Cleaned...", scanning.statusobject);
        }
    }
}
