/*
 * Downloads order headers of type PT01 from the SAP table AUFK through RFC_READ_TABLE and passes
 * them to the Json helper under the name "AUFK". The constructor stores the BackgroundWorker.
 * loadOrders then rebuilds the shared DataTable field, runs the remote query, splits each returned
 * line into four columns and reports progress through that worker after each row. The destination
 * name comes from the NAME app setting.
 */
using System;
using System.Windows.Forms;

// Using statements needed for SAP dll's
using SAP.Middleware.Connector;

using System.Configuration;
using System.ComponentModel;
using System.Data;
using Newtonsoft.Json;

namespace SAP_NET_App
{
    class OrderMasterDataAUFK : SAPConnectorInterface
    {
        RfcDestination rfcDestination;
        /// <summary>
        /// Every processed row calls ReportProgress on this worker, so the constructor must set it
        /// and WorkerReportsProgress must be enabled; otherwise ReportProgress throws
        /// InvalidOperationException.
        /// </summary>
        public BackgroundWorker bw;
        string destinationName = ConfigurationManager.AppSettings["NAME"];

        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);

        DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        // =======  Constructor - BackgroundWorker Setter
        public OrderMasterDataAUFK(BackgroundWorker worker)
        {
            bw = worker;
        }

        public void loadOrders(CustomProgressBar pb, int pbSections)
        {
            int count = 0;

            // Reset drops both rows and columns, so a second call rebuilds the schema instead of
            // adding duplicate columns to this shared table.
            dt.Reset();
            dt.Columns.Add("AUFNR");    // Columns to fill
            dt.Columns.Add("AUART");    // Order type
            dt.Columns.Add("KDAUF");    // Sales order
            dt.Columns.Add("KDPOS");    // Sales order item

            try
            {
                // Grab destination parameters from App.Config for connection
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    // Create function 
                    IRfcFunction bapiQuery = rfcRepository.CreateFunction("RFC_READ_TABLE");

                    // Set Query Parameters
                    bapiQuery.SetValue("QUERY_TABLE", "AUFK");     // Query table
                    bapiQuery.SetValue("DELIMITER", ";");           // Use ; for parsing data inside string
                    bapiQuery.SetValue("NO_DATA", "");

                    // Select fields for what to get from the query
                    IRfcTable fields_in = bapiQuery.GetTable("FIELDS");
                    // The order of these four FIELDS entries sets the order of values inside each
                    // returned WA string, which the split below reads by index 0 to 3.
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "AUFNR");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "AUART");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "KDAUF");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "KDPOS");

                    // Add Order Type Search Options
                    IRfcTable options_in = bapiQuery.GetTable("OPTIONS");
                    options_in.Append();
                    options_in.SetValue("TEXT", "AUART EQ 'PT01'");

                    bapiQuery.Invoke(rfcDestination);

                    IRfcTable results = bapiQuery.GetTable("DATA");
                    int rowCount = results.Count;

                    // Progress step per row. For example, pbSections 10 and 4 rows give a step of
                    // 2.5, and the reports are 2, 5, 8 and 10 because Convert.ToInt32 rounds
                    // halves to even. With no rows the step is 0 and the loop never runs.
                    decimal d = rowCount > 0 ? (decimal)pbSections / rowCount : 0;
                    decimal dd = d;

                    foreach (IRfcStructure row in results)
                    {
                        var values = row.GetValue("WA");
                        string value = values.ToString();

                        // Data structure is split by a delimiter
                        string[] customerData = value.Split(';');
                        DataRow dr2 = dt.NewRow();

                        dr2["AUFNR"] = customerData[0].ToString().Trim();      // Order No
                        dr2["AUART"] = customerData[1].ToString().Trim();      // Order type
                        dr2["KDAUF"] = customerData[2].ToString().Trim();           // Sales order
                        dr2["KDPOS"] = customerData[3].ToString().Trim();           // Sales order item

                        dt.Rows.Add(dr2);

                        count++;
                        bw.ReportProgress(Convert.ToInt32(dd));
                        dd += d;
                    }

                    // Reached only after the query runs; a null destination skips both the
                    // download and this call without raising an error.
                    json.serialize(dt, "AUFK");
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from the Json helper, comes out as a plain Exception
                // whose message is the original message prefixed with "Download error: ".
                throw new Exception("Download error: " + e.Message);
            }
        }

    } // End of Class
}
