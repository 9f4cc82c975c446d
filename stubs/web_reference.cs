// Stand-in for the vendor's SOAP web service (update check, licence server, customer record),
// which cannot be had. One class serves the main and fallback addresses that the screens name,
// the three namespaces below. The licence server always refuses.
using System;
using System.Data;
using System.Net;

namespace drasara.web_reference
{
    public class service_standin
    {
        /// <summary>
        /// The latest-release record: a DataSet written as XML whose first table's row holds
        /// latestversion, path, filename and virus_sign_version, read from the file or URL that
        /// the ReleaseRecord setting names (a relative path is taken from the program's folder).
        /// </summary>
        public DataSet AAM_CheckVersion()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(new Uri(new Uri(AppDomain.CurrentDomain.BaseDirectory), Properties.Settings.Default.ReleaseRecord).AbsoluteUri);
            return ds;
        }

        /// <summary>
        /// The licence server refuses every key: a table of Keys, Status and Validity with no rows.
        /// </summary>
        public DataSet AAM_registration(string key, string system)
        {
            DataSet ds = new DataSet();
            DataTable dt = ds.Tables.Add();
            dt.Columns.Add("Keys");
            dt.Columns.Add("Status");
            dt.Columns.Add("Validity");
            return ds;
        }

        /// <summary>
        /// The customer record is refused too.
        /// </summary>
        public string AAM_InsertNewsRecord(string id, string scantime, string systemname, string value4, string value5, string value6,
            string email, string contact, string value9, string uid, string name, string activationKey, string macAddress)
        {
            throw new WebException("The licence server refused the customer record.");
        }
    }
}

namespace drasara.web_reference.WSPCsecurity
{
    public class activate : service_standin
    {
    }
}

namespace drasara.web_reference.WSUltrahealIP
{
    public class activate : service_standin
    {
    }
}

namespace drasara.web_reference.WSGarrozoIP
{
    public class activate : service_standin
    {
    }
}
