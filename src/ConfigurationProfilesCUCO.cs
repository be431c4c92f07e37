/*
 * Reads configuration profile rows from the CUCO table over RFC and hands them to the Json helper
 * under the name CUCO. LoadConfigurationProfiles uses the destination named by the NAME app
 * setting, read when the object is created, not one passed by the caller, and returns the number
 * of rows parsed. Rows are split on semicolons into seven columns, in the order the FIELDS rows
 * are appended, and progress is reported through the worker given to the constructor.
 */
using Newtonsoft.Json;
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SAP_NET_App
{
    class ConfigurationProfilesCUCO : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;

        public System.ComponentModel.BackgroundWorker bw;

        /// <summary>
        /// The same setting also configures json, so one config value picks both the RFC
        /// destination and the Json helper.
        /// </summary>
        private string destinationName = ConfigurationManager.AppSettings.Get("NAME");
        Json json = new Json(ConfigurationManager.AppSettings.Get("NAME"));
        DataTable dt = new DataTable();

        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ConfigurationProfilesCUCO(System.ComponentModel.BackgroundWorker worker)
        {
            bw = worker;
        }

        public void GetConfigurationProfiles(int pbSections)
        {
            MaterialBOMLinkMAST mbl = new MaterialBOMLinkMAST();
            DataTable MaterialBOMLinkList = mbl.GetMaterialBOMLinkAsDataTable(1);
        }

        /// <summary>
        /// Returns 0 and serialises nothing when the destination is null. Any failure inside the
        /// try, including a row with fewer than seven pieces, is rethrown as a plain Exception that
        /// carries only the message.
        /// </summary>
        public int LoadConfigurationProfiles(CustomProgressBar pb, int pbSections)
        {
            int numRowsRead = 0;
            dt.Reset();
            dt.Columns.Add("OBJEK");
            dt.Columns.Add("KLART");
            dt.Columns.Add("KNOBJ");
            dt.Columns.Add("AENNR");
            dt.Columns.Add("APIDS");
            dt.Columns.Add("PRFID");
            dt.Columns.Add("VALEV");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    IRfcFunction rfcfunc = repo.CreateFunction("RFC_READ_TABLE");

                    // specify the table and the conditions for filtering in the function
                    rfcfunc.SetValue("QUERY_TABLE", "CUCO");
                    rfcfunc.SetValue("DELIMITER", ";");
                    rfcfunc.SetValue("NO_DATA", "");

                    IRfcTable fields = rfcfunc.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "OBJEK");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "KLART");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "KNOBJ");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AENNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "APIDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PRFID");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VALEV");

                    IRfcTable options = rfcfunc.GetTable("OPTIONS");
                    options.Append();
                    // Keeps only rows whose OBTAB is MARA and whose OBJEK starts with VC; in LIKE,
                    // % matches any run of characters.
                    options.SetValue("TEXT", "OBTAB EQ 'MARA' AND OBJEK LIKE 'VC%'");

                    // Call the function with destination
                    rfcfunc.Invoke(rfcDestination);

                    IRfcTable data = rfcfunc.GetTable("DATA");
                    int total = data.Count;
                    // The last report equals pbSections: pbSections 6 over 3 rows gives step 2 and
                    // reports 2, 4 and 6. With no rows nothing is reported and an empty table is
                    // still serialised.
                    decimal step = total > 0 ? (decimal)pbSections / total : 0;
                    decimal progress = step;

                    foreach (IRfcStructure line in data)
                    {
                        string row = line.GetValue("WA").ToString();
                        string[] split = row.Split(new[] { ';' });
                        DataRow newRow = dt.NewRow();
                        // Indexes 0 to 6 follow the FIELDS order above, so adding or reordering a
                        // field means changing these indexes too.
                        newRow["OBJEK"] = split[0].ToString().Trim();
                        newRow["KLART"] = split[1].ToString().Trim();
                        newRow["KNOBJ"] = split[2].ToString().Trim();
                        newRow["AENNR"] = split[3].ToString().Trim();
                        newRow["APIDS"] = split[4].ToString().Trim();
                        newRow["PRFID"] = split[5].ToString().Trim();
                        newRow["VALEV"] = split[6].ToString().Trim();
                        dt.Rows.Add(newRow);
                        numRowsRead++;

                        // Changes progress bar by given amount:
                        bw.ReportProgress(Convert.ToInt32(progress));
                        progress += step;
                    }

                    json.serialize(dt, "CUCO");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get document desciption (DRAT) error: " + ex.Message);
            }

            return numRowsRead;
        }
    }
}
