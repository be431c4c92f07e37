/*
 * Reads the MATNR column of SAP table ZPT_DISASS_PARTS through the standard RFC_READ_TABLE
 * function and loads each value into an in-memory DataTable. The finished table goes to
 * Json.serialize under the table's name. Progress is reported to the supplied BackgroundWorker
 * once per row, and the number of rows read is returned.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Windows.Forms;

namespace SAP_NET_App
{
    class DisassembledParts : SAPConnectorInterface
    {
        RfcDestination rfcDestination;
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public DisassembledParts(BackgroundWorker worker)
        {
            bw = worker;
        }

        public int GetDisassembledParts(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int counter = 0;
            // Reset removes rows and columns, so re-adding MATNR below does not throw a
            // duplicate-column error on repeated calls.
            dt.Reset();

            // define the column headings:
            dt.Columns.Add(@"MATNR");

            try
            {
                RfcRepository repo;
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                // If no destination is returned, nothing is read or serialized and 0 is returned.
                if (rfcDestination != null)
                {
                    repo = rfcDestination.Repository;
                    IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");

                    iRfcFunction.SetValue("QUERY_TABLE", @"ZPT_DISASS_PARTS");

                    iRfcFunction.SetValue("DELIMITER", ";");
                    iRfcFunction.SetValue("NO_DATA", "");
                    // Open Data Layout
                    IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"MATNR");

                    iRfcFunction.Invoke(rfcDestination);

                    IRfcTable data = iRfcFunction.GetTable("DATA");

                    int count = data.Count;
                    // Each row advances progress by pbSections/count; with 100 and 3 rows, cur is
                    // 33.33, 66.67, 100, reported as 33, 67, 100, and zero rows skip the loop.
                    Decimal sections = count > 0 ? pbSections / (Decimal)count : 0;
                    Decimal cur = sections;

                    foreach (IRfcStructure row in data)
                    {
                        string whole_data = row.GetValue("WA").ToString();

                        string[] parts = whole_data.Split(';');
                        DataRow r = dt.NewRow();

                        r[@"MATNR"] = parts[0].ToString().Trim();

                        dt.Rows.Add(r);
                        counter++;

                        bw.ReportProgress(Convert.ToInt32(cur));
                        cur += sections;
                    }

                    json.serialize(dt, "ZPT_DISASS_PARTS");

                }
            }
            catch (Exception e)
            {
                // The wrapper keeps only the message text, not the original exception.
                throw new Exception(@"Get all disassembled parts (ZPT_DISASS_PARTS) error: " + e.Message);
            }

            return (counter);
        }
    }
}
