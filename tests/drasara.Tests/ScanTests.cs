/*
 * Runs quick scans over TestData's sample folder and reads back the rows that home and logDetails
 * query. Error_Details holds the current threats, logdetails holds one entry per scan, and
 * Error_Details_logs holds every detection. The cases cover a missing folder in the list, a
 * repeated scan, archive scanning switched off, and a stop requested before the scan begins.
 */
using System;
using System.Data;
using System.IO;
using drasara.classes;
using drasara.Implementation;
using Xunit;

namespace drasara.Tests
{
    public class ScanTests : TestData
    {
        /// <summary>
        /// Uses the yyyy-MM-dd form that strftime('%Y-%m-%d', ...) produces, so the between filters
        /// match today's rows.
        /// </summary>
        private readonly string today = DateTime.Now.ToString("yyyy-MM-dd");

        [Fact]
        public void ScanRecordsThreatsThatHomeAndLogsRead()
        {
            WriteSamples();
            // The missing first folder must not end the scan, because the real folder's threats
            // are still expected.
            scanning.startscan("QuickScan", new[] { Path.Combine(folder, "missing"), folder });

            DataTable file = db.GetDataTable("select * from Error_Details where key='File'");
            Assert.Single(file.Rows);
            Assert.Equal("eicar.com", file.Rows[0]["Name"]);
            Assert.Equal("eicar.com", file.Rows[0]["value"]);
            Assert.Equal(Path.Combine(folder, "eicar.com"), file.Rows[0]["Root"]);
            // A plain file has extract "0". An archive entry stores the archive's extension in
            // extract, the archive in Root and the entry path in value.
            Assert.Equal("0", file.Rows[0]["extract"]);
            Assert.Equal("EICAR-Test-File", file.Rows[0]["data"]);
            DataTable zip = db.GetDataTable("select * from Error_Details where key='Virus'");
            Assert.Single(zip.Rows);
            Assert.Equal("inner/eicar.txt", zip.Rows[0]["value"]);
            Assert.Equal(Path.Combine(folder, "archive.zip"), zip.Rows[0]["Root"]);
            Assert.Equal(".zip", zip.Rows[0]["extract"]);

            // home.getscanstatus
            DataTable last = db.GetDataTable("select Type,strftime('%Y-%m-%d %H:%M:%S', Date) as date,Virus,scanobject,LogEntry "
                + "from logdetails order by id desc limit 1");
            Assert.Equal("quickscan", last.Rows[0]["Type"]);
            Assert.Equal("2", last.Rows[0]["Virus"]);
            // Two threats are counted: eicar.com and the zip entry. The 5 objects are the 3 files
            // plus the archive's 2 entries, which matches the 3 files counted when compression is
            // off.
            Assert.Equal("5", last.Rows[0]["scanobject"]);
            Assert.Equal("Scan Complete", last.Rows[0]["LogEntry"]);
            // The date only has to parse; its value is not checked.
            Convert.ToDateTime(last.Rows[0]["date"]);
            Assert.Equal(2L, Count("select count(*) as no from error_details where errortype='Malware'"));

            // logDetails' Scan Logs and Virus Logs searches
            DataTable scans = db.GetDataTable("Select SUBSTR(UPPER(Type), 1,LENGTH(UPPER(Type))-4) as Scan_Type,Date,ScanObject as Scan_Object,virus as No_of_Virus,TimeElapsed as Time_Elapsed from LogDetails where LogEntry<>'Scan Start' and strftime('%Y-%m-%d', Date) between '" + today + "' and '" + today + "' order by  Date desc");
            Assert.Single(scans.Rows);
            // The query drops the last four characters of the upper-cased type, so "QUICKSCAN"
            // becomes "QUICK".
            Assert.Equal("QUICK", scans.Rows[0]["Scan_Type"]);
            Assert.Matches(@"^\d\d:\d\d:\d\d$", scans.Rows[0]["Time_Elapsed"].ToString());
            DataTable viruses = db.GetDataTable("Select Name as Virus_Name,Value as File_Name,createdon as Date_Time,Root as File_Location,errortype from Error_Details_logs where strftime('%Y-%m-%d', createdon) between '" + today + "' and '" + today + "' order by strftime('%Y-%m-%d %H:%M:%S', createdon) asc");
            Assert.Equal(2, viruses.Rows.Count);
            Assert.Equal("EICAR-Test-File", viruses.Rows[0]["Virus_Name"]);

            // A second scan logs the threats again but lists each once.
            scanning.startscan("QuickScan", new[] { folder });
            // The threat list keeps one row per threat, while the logs add 2 rows per scan, 4 in
            // all.
            Assert.Equal(2L, Count("select count(*) from Error_Details"));
            Assert.Equal(4L, Count("select count(*) from Error_Details_logs"));
        }

        [Fact]
        public void CompressScanOffLeavesArchivesClosed()
        {
            WriteSamples();
            // With compression off, archive.zip is read as a plain file. Only eicar.com is found,
            // and 3 files are counted.
            Scan.IsCompress = "False";
            scanning.startscan("QuickScan", new[] { folder });
            Assert.Equal(0L, Count("select count(*) from Error_Details where extract='.zip'"));
            Assert.Equal(1L, Count("select count(*) from Error_Details"));
            Assert.Equal(3, scanning.totalfiles);
        }

        [Fact]
        public void StoppedScanIsLoggedAsStoppedByUser()
        {
            WriteSamples();
            // Set before the scan starts, so the log shows "Scan Start" followed by "Scan Stop by
            // User" rather than "Scan Complete".
            scanning.stopscan = true;
            scanning.startscan("QuickScan", new[] { folder });
            DataTable log = db.GetDataTable("select LogEntry from LogDetails order by id");
            Assert.Equal("Scan Start", log.Rows[0]["LogEntry"]);
            Assert.Equal("Scan Stop by User", log.Rows[1]["LogEntry"]);
        }
    }
}
