/*
 * Checks how scanning.LoadDataBase fills the static state of Scan and Allsettings from the test
 * database. The tests cover a fresh database, a licence taken from an encrypted Activation row,
 * and a row that cannot be decrypted. They also check that passwords are stored as salted hashes,
 * and that Othersettings.WebRequestTest returns "run" only while the configured web service
 * address answers.
 */
using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using drasara.classes;
using drasara.Implementation;
using SQLiteHelper;
using Xunit;

namespace drasara.Tests
{
    public class DatabaseTests : TestData
    {
        /// <summary>
        /// Encrypts the Activation columns in the form LoadDataBase must decrypt. It also produces
        /// the reversible encryption of a password, which must not be what is stored.
        /// </summary>
        private const string Key = "ENCRYPTION_KEY_PLACEHOLDER";

        [Fact]
        public void FreshDatabaseLoadsSettingsAndDemoLicence()
        {
            Assert.Equal(6, Scan.tbl_settings.Rows.Count);
            Assert.Equal("True", Scan.tbl_settings.Select("setting_key='Compress_Scan'")[0]["setting_value"]);
            // Reads Setting_value with a capital S. DataRow falls back to a case-insensitive
            // column lookup, so this still finds setting_value.
            Assert.Equal("Is_Mannualset", Scan.tbl_settings.Select("setting_key='Autoupdate_Signature'")[0]["Setting_value"]);
            Assert.Equal("1.0", Scan.Soft_Version);
            Assert.Single(Scan.tbl_software_settings.Rows);
            // With no Activation row, both licence fields read "Demo Version" and the email is
            // empty.
            Assert.Equal("Demo Version", Scan.registertype);
            Assert.Equal("Demo Version", Allsettings.expirystatus);
            Assert.Equal("", Scan.email);
        }

        [Theory]
        [InlineData(30, "Paid Version", "")]
        [InlineData(-1, "Expired Version", "expiry")]
        public void LicenceStateFollowsTheActivationRow(int validDays, string registertype, string expirystatus)
        {
            // The row as Activation.activate_now writes it.
            string expiry = DateTime.Now.AddDays(validDays).ToString("yyyy-MM-dd HH:mm:ss.123123");
            // The two cases differ only in Expiry_Date. Thirty days ahead gives "Paid Version" and
            // an empty expiry status, while one day back gives "Expired Version" and "expiry".
            // Email is stored unencrypted and read back unchanged.
            db.ExecuteNonQuery("insert into Activation(id,Install_date,Program_Name,Code,Expiry_Date,Status,valid_days,Email,Is_Track,Name,Contact_no) values(1000,'"
                + EncryptStrings.Encrypt(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss.123123"), Key) + "','" + EncryptStrings.Encrypt("Paid Version", Key) + "','"
                + EncryptStrings.Encrypt("KEY-1", Key) + "','" + EncryptStrings.Encrypt(expiry, Key) + "','0','30','user@mail.example','0','User','123')");
            scanning.LoadDataBase();
            Assert.Equal(registertype, Scan.registertype);
            Assert.Equal(expirystatus, Allsettings.expirystatus);
            Assert.Equal("user@mail.example", Scan.email);
        }

        [Fact]
        public void UnreadableActivationRowCountsAsExpired()
        {
            // Plain values that the key cannot decrypt are treated as expired, even with an expiry
            // far in the future.
            db.ExecuteNonQuery("insert into Activation(id,Program_Name,Expiry_Date,Email) values(1000,'Paid Version','2999-01-01 00:00:00','')");
            scanning.LoadDataBase();
            Assert.Equal("Expired Version", Scan.registertype);
            Assert.Equal("expiry", Allsettings.expirystatus);
        }

        [Fact]
        public void PasswordIsStoredAsASaltedHash()
        {
            SQLiteOperations SQL_opt = new SQLiteOperations();
            // Security.credentialInfo's create, look-up and change SQL.
            string pwd = EncryptStrings.HashPassword("secret");
            string q = ";Insert into user_details(password,cnf_password) values('" + pwd.Replace("'", "''") + "','" + EncryptStrings.HashPassword("secret").Replace("'", "''") + "')";
            // SQLite skips the empty statements between semicolons. Clearing the table first
            // leaves exactly one row.
            q = "delete from user_details;VACUUM;" + ";" + q;
            Assert.True(db.ExecuteNonQuery(q) >= 0);
            DataTable rows = SQL_opt.operation_Select("select * from user_details");
            Assert.Single(rows.Rows);
            string stored = rows.Rows[0]["password"].ToString();
            Assert.True(EncryptStrings.VerifyPassword("secret", stored));
            Assert.False(EncryptStrings.VerifyPassword("wrong", stored));
            // Not the reversible encryption, which the look-up still tries for older rows.
            Assert.Empty(SQL_opt.operation_Select("select * from user_details where password='" + EncryptStrings.Encrypt("secret", Key).Replace("'", "''") + "'").Rows);
            // A new hash of the same password differs from the stored one, which shows each hash
            // carries its own salt.
            Assert.NotEqual(EncryptStrings.HashPassword("secret"), stored);

            string changed = EncryptStrings.HashPassword("changed");
            db.ExecuteNonQuery("update User_details set password='" + changed + "',cnf_password='" + changed + "'");
            Assert.True(EncryptStrings.VerifyPassword("changed", SQL_opt.operation_Select("select * from user_details").Rows[0]["password"].ToString()));
        }

        [Fact]
        public void WebRequestTestAnswersRunOnlyWhenTheAddressAnswers()
        {
            // Port 0 lets the OS choose a free port. Stopping the listener right away leaves that
            // port closed, so the first request is refused.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            Properties.Settings.Default["WebServiceUrl"] = url;
            try
            {
                // Nothing listens on the address yet, so the result must not be "run".
                Assert.NotEqual("run", Othersettings.WebRequestTest());
                using (HttpListener listener = new HttpListener())
                {
                    listener.Prefixes.Add(url);
                    listener.Start();
                    // Answers exactly one request with an empty response, which is enough for
                    // WebRequestTest to succeed.
                    Thread server = new Thread(() => listener.GetContext().Response.Close());
                    server.Start();
                    Assert.Equal("run", Othersettings.WebRequestTest());
                    // The timeout keeps the test from hanging if no request ever arrives.
                    server.Join(5000);
                }
            }
            finally
            {
                // Reload discards the in-memory URL change, so later tests see the saved setting.
                Properties.Settings.Default.Reload();
            }
        }
    }
}
