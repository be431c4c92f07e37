/*
 * Reads change master records from the AENR table over RFC, for numbers that match a few fixed
 * patterns or one exact number, and hands them to the Json helper under the name AENR.
 * getChangeMaster splits each delimited row into six columns, allows semicolons inside the text
 * column, reports progress through the worker given to the constructor and returns the row count.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using SAP.Middleware.Connector;

namespace SAP_NET_App.DownloadClasses
{
    class ChangeMaster : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;

        public System.ComponentModel.BackgroundWorker bw;

        Json json = new Json(ConfigurationManager.AppSettings.Get("NAME"));
        DataTable dt = new DataTable();

        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ChangeMaster(System.ComponentModel.BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// The destination name comes from the caller. Returns 0 without serialising when the
        /// destination is null, and rethrows any failure in the try as a plain Exception that
        /// carries only the message.
        /// </summary>
        public int getChangeMaster(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int numRowsRead = 0;
            dt.Reset();
            dt.Columns.Add("AENNR");
            dt.Columns.Add("AENBE");
            dt.Columns.Add("AETXT");
            dt.Columns.Add("ANNAM");
            dt.Columns.Add("DATUV");
            dt.Columns.Add("AEGRU");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    IRfcFunction rfcfunc = repo.CreateFunction("RFC_READ_TABLE");

                    // specify the table and the conditions for filtering in the function
                    rfcfunc.SetValue("QUERY_TABLE", "AENR");
                    rfcfunc.SetValue("DELIMITER", ";");
                    rfcfunc.SetValue("NO_DATA", "");

                    IRfcTable fields = rfcfunc.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AENNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AENBE");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AETXT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ANNAM");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "DATUV");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AEGRU");

                    IRfcTable options = rfcfunc.GetTable("OPTIONS");
                    options.Append();
                    // The four OPTIONS rows join into one WHERE clause, and each row but the last
                    // ends in OR plus a space so the next condition follows cleanly. In these LIKE
                    // patterns the underscore is itself a one-character wildcard.
                    options.SetValue("TEXT", "AENNR LIKE 'PT_ECO%' OR ");
                    options.Append();
                    options.SetValue("TEXT", "AENNR LIKE 'PT_KMAT%' OR ");
                    options.Append();
                    options.SetValue("TEXT", "AENNR LIKE 'CS_%' OR ");
                    options.Append();
                    options.SetValue("TEXT", "AENNR EQ 'KMAT_CUTOVER'");

                    // Call the function with destination
                    rfcfunc.Invoke(rfcDestination);

                    IRfcTable data = rfcfunc.GetTable("DATA");
                    int total = data.Count;
                    // Reports climb by pbSections divided by the row count and end at pbSections;
                    // with no rows nothing is reported.
                    decimal step = total > 0 ? (decimal)pbSections / total : 0;
                    decimal progress = step;

                    foreach (IRfcStructure line in data)
                    {
                        string row = line.GetValue("WA").ToString();
                        string[] split = row.Split(new[] { ';' });
                        DataRow newRow = dt.NewRow();
                        newRow["AENNR"] = split[0].ToString().Trim();
                        newRow["AENBE"] = split[1].ToString().Trim();
                        // AETXT sits between two leading and three trailing fields and may hold
                        // semicolons, so every piece from index 2 up to the last three is joined
                        // back. For N1;B;fix;a;b;U1;D1;G1 there are 8 pieces, Join takes 3
                        // starting at index 2 and gives fix;a;b, and ANNAM, DATUV and AEGRU come
                        // from pieces 5, 6 and 7. A row with fewer than five pieces gives a
                        // negative count and Join throws.
                        newRow["AETXT"] = string.Join(";", split, 2, split.Length - 5).Trim();
                        newRow["ANNAM"] = split[split.Length - 3].ToString().Trim();
                        newRow["DATUV"] = split[split.Length - 2].ToString().Trim();
                        newRow["AEGRU"] = split[split.Length - 1].ToString().Trim();
                        dt.Rows.Add(newRow);
                        numRowsRead++;

                        // Changes progress bar by given amount:
                        bw.ReportProgress(Convert.ToInt32(progress));
                        progress += step;
                    }

                    json.serialize(dt, "AENR");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get all disassembled parts (ZPT_DISASS_PARTS) error: " + ex.Message);
            }

            return numRowsRead;
        }
    }
}
