/*
 * Reads time-recording rows from SAP table CATSDB through RFC_READ_TABLE, limited by a WHERE
 * clause to a range of RNPLNR values. It stores nine fields per row in a DataTable that is then
 * serialized under the name CATSDB. The table schema is built once in the constructor, and each
 * GetLabor call clears only the rows. Progress is reported to the BackgroundWorker for every row,
 * each row is also logged to the debug output, and the row count is returned.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

namespace SAP_NET_App
{
    class EFRE : SAPConnectorInterface
    {
        RfcDestination rfcDestination;
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public EFRE(BackgroundWorker worker)
        {
            // The columns are added only in this constructor, so GetLabor must clear rows rather
            // than reset the table, or its name-based assignments would find no columns.
            bw = worker;

            // define the column headings:
            dt.Columns.Add(@"PERNR");           // Personnel number
            dt.Columns.Add(@"RNPLNR");          // Subnetwork number
            dt.Columns.Add(@"WORKDATE");        // Date
            dt.Columns.Add(@"APNAM");           // Planned operation number
            dt.Columns.Add(@"APDAT");           // Approval date
            dt.Columns.Add(@"CATSHOURS");       // Time mgmt capture record: charge quantity
            dt.Columns.Add(@"ZZFIELD1");        // extended record work
            dt.Columns.Add(@"ZZFIELD2");        // extended record work
            dt.Columns.Add(@"STATUS");          // Status: approved/rejected etc.
        }

        public int GetLabor(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int counter = 0;
            // Clear keeps the columns from the constructor and removes rows left by a previous
            // call.
            dt.Clear();

            Decimal sections = 0;
            // Both stay 0 unless rows come back, so an empty result never divides by zero.
            Decimal cur = 0;

            try
            {
                RfcRepository repo;
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    repo = rfcDestination.Repository;
                    IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");

                    iRfcFunction.SetValue("QUERY_TABLE", @"CATSDB");

                    iRfcFunction.SetValue("DELIMITER", ";");
                    iRfcFunction.SetValue("NO_DATA", "");
                    // This FIELDNAME order, with APDAT last, fixes the value order in WA; it
                    // differs from the column order, which is harmless because rows are filled by
                    // column name.
                    IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"PERNR");                 // Personnel number
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"RNPLNR");                // Subnetwork number
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"WORKDATE");              // Date
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"APNAM");                 // Planned operation number
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"CATSHOURS");             // Time mgmt capture record: charge quantity
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"ZZFIELD1");              // extended record work
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"ZZFIELD2");              // extended record work
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"STATUS");                // Status: approved/rejected etc.
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"APDAT");                 // Approval date

                    // Restriction WHERE
                    IRfcTable options = iRfcFunction.GetTable("OPTIONS");
                    options.Append();
                    // The WHERE clause filters on the SAP side, so only rows in this RNPLNR range
                    // are transferred.
                    options.SetValue("TEXT", @"RNPLNR BETWEEN '000004367801' AND '000004367803'");

                    iRfcFunction.Invoke(rfcDestination);

                    IRfcTable data = iRfcFunction.GetTable("DATA");
                    int count = data.Count;

                    if (count > 0)
                    {
                        // Example: pbSections 50 and 4 rows give 12.5 per row; cur runs 12.5, 25,
                        // 37.5, 50 and is reported as 12, 25, 38, 50 after rounding halves to
                        // even.
                        sections = pbSections / (Decimal)count;
                        cur = sections;
                    }

                    foreach (IRfcStructure row in data)
                    {
                        string whole_data = row.GetValue("WA").ToString();

                        string[] parts = whole_data.Split(';');
                        DataRow r = dt.NewRow();
                                                                                         
                        // Only APNAM, ZZFIELD1 and ZZFIELD2 are trimmed; the other values are
                        // stored with whatever padding WA carries.
                        r[@"PERNR"] = parts[0].ToString();                          // Personnel number
                        r[@"RNPLNR"] = parts[1].ToString();                         // Subnetwork number
                        r[@"WORKDATE"] = parts[2].ToString();                       // Date
                        r[@"APNAM"] = parts[3].ToString().Trim();                   // Planned operation number, Fault representation number, Assignment String
                        r[@"CATSHOURS"] = parts[4].ToString();                      // Time mgmt capture record: charge quantity
                        r[@"ZZFIELD1"] = parts[5].ToString().Trim();                // extended record work
                        r[@"ZZFIELD2"] = parts[6].ToString().Trim();                // extended record work
                        r[@"STATUS"] = parts[7].ToString();                         // Status: approved/rejected etc.
                        r[@"APDAT"] = parts[8].ToString();                          // Approval date

                        dt.Rows.Add(r);
                        counter++;
                        Debug.WriteLine("CATSDB row: " + counter.ToString());

                        bw.ReportProgress(Convert.ToInt32(cur));
                        cur += sections;
                    }

                    // Runs only after the loop finishes, so an error on any row leaves nothing
                    // serialized.
                    json.serialize(dt, "CATSDB");


                }
            }
            catch (Exception e)
            {
                // The new exception carries the original message but not its type or stack trace.
                throw new Exception(@"Get Labor (CATSDB) error: " + e.Message);
            }          

            return (counter);

        }


    }
}
