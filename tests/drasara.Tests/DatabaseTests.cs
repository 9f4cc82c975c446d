using System.IO;
using drasara.classes;
using drasara.Implementation;
using SQLiteHelper;
using Xunit;

namespace drasara.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void FreshDatabaseLoadsSettingsAndDemoLicence()
        {
            File.Delete(SQLiteDatabase.DatabasePath);
            scanning.LoadDataBase();
            Assert.Equal(6, Scan.tbl_settings.Rows.Count);
            Assert.Equal("1.0", Scan.Soft_Version);
            Assert.Equal("Demo Version", Scan.registertype);
            Assert.Equal("Demo Version", Allsettings.expirystatus);
        }
    }
}
