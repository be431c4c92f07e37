/*
 * Downloads schedule lines for document numbers 0498000000 to 0498999999 from the remote VBEP
 * table through RFC_READ_TABLE. Each returned semicolon-delimited line becomes a row of a
 * four-column DataTable, progress goes to the supplied BackgroundWorker after each row, and the
 * finished table is handed to the Json helper under the name VBEP. The number of rows read is
 * returned to the caller, or 0 when no destination is returned.
 */
using SAP.Middleware.Connector;
using System;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;


namespace SAP_NET_App
{
    class ScheduleLinesVBEP : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ScheduleLinesVBEP(BackgroundWorker worker)
        {
            bw = worker;
        }

        public int GetScheduleLines(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int rowsExported = 0;
            // Reset drops the columns as well as the rows, so the Columns.Add calls below do not
            // fail with duplicate names when the same instance is used again.
            dt.Reset();

            dt.Columns.Add("VBELN");
            dt.Columns.Add("POSNR");
            dt.Columns.Add("ETENR");
            dt.Columns.Add("ETTYP");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {

                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction func = repo.CreateFunction("RFC_READ_TABLE");

                    func.SetValue("QUERY_TABLE", "VBEP");
                    func.SetValue("DELIMITER", ";");
                    func.SetValue("NO_DATA", "");

                    // Append adds a row and makes it current, so each SetValue fills the entry
                    // just appended. This order fixes the order of values in every returned WA
                    // line, and with it the rowData indexes used in the loop.
                    IRfcTable fields = func.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELN");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "POSNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ETENR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ETTYP");

                    IRfcTable options = func.GetTable("OPTIONS");
                    options.Append();
                    options.SetValue("TEXT", "VBELN BETWEEN '0498000000' AND '0498999999'");
                   

                    func.Invoke(rfcDestination);

                    IRfcTable data = func.GetTable("DATA");

                    int count = data.Count;

                    // Spreads pbSections over the rows: with pbSections 100 and 3 rows each step
                    // is 33.33…, so the worker sees 33, 67 and 100. With no rows the step is 0 and
                    // the loop does not run.
                    decimal percentSegment = count > 0 ? pbSections / (decimal)count : 0;
                    decimal percent = percentSegment;

                    foreach (IRfcStructure structure in data)
                    {
                       
                        String rowString = structure.GetValue("WA").ToString();

                        String[] rowData = rowString.Split(';');

                        DataRow dr = dt.NewRow();
                        dr["VBELN"] = rowData[0].ToString();
                        dr["POSNR"] = rowData[1].ToString();
                        dr["ETENR"] = rowData[2].ToString();
                        dr["ETTYP"] = rowData[3].ToString();
                        dt.Rows.Add(dr);
                        rowsExported++;
                        Debug.WriteLine("VBEP row: " + rowsExported.ToString());
                        // ReportProgress requires the worker to have WorkerReportsProgress
                        // enabled.
                        bw.ReportProgress(Convert.ToInt32(percent));
                        percent = percent + percentSegment;
                    }

                    json.serialize(dt, "VBEP");
                }

                return rowsExported;
            }
            catch (Exception ex)
            {
                throw new Exception("Get schedule lines error: " + ex.Message);
            }
        }
    }
}
