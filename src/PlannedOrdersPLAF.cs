/*
 * Downloads from the SAP table PLAF, through RFC_READ_TABLE, the planned orders whose sales order
 * number starts with 0498. It keeps nine fields per row in a DataTable and passes that table to
 * the Json helper under the name "PLAF". After the constructor stores a BackgroundWorker,
 * GetPlannedOrders connects to the destination its caller names, splits each ';'-delimited result
 * line by position, reports progress per row and returns how many rows it read.
 */
using System;
using System.Windows.Forms;

// Using statements needed for SAP dll's
using SAP.Middleware.Connector;

using System.Configuration;
using System.ComponentModel;
using System.Data;
using Newtonsoft.Json;
using System.Diagnostics;

namespace SAP_NET_App
{
    class PlannedOrdersPLAF : SAPConnectorInterface
    {
        RfcDestination rfcDestination;
        /// <summary>
        /// ReportProgress is called on this worker for every row, so the constructor must set it
        /// and WorkerReportsProgress must be on.
        /// </summary>
        public BackgroundWorker bw;

        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);

        DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        // =======  Constructor - BackgroundWorker Setter
        public PlannedOrdersPLAF(BackgroundWorker worker)
        {
            bw = worker;
        }

        public int GetPlannedOrders(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int count = 0;

            // Reset clears columns as well as rows, so calling GetPlannedOrders again rebuilds the
            // nine-column schema on the shared table instead of failing on duplicate column names.
            dt.Reset();
            dt.Columns.Add("PLNUM");    // Columns to fill
            dt.Columns.Add("MATNR");
            dt.Columns.Add("PLWRK");
            dt.Columns.Add("PWWRK");
            dt.Columns.Add("PAART");
            dt.Columns.Add("KDAUF");
            dt.Columns.Add("KDPOS");
            dt.Columns.Add("SOBKZ");
            dt.Columns.Add("PSPEL");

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
                    bapiQuery.SetValue("QUERY_TABLE", "PLAF");     // Query table
                    bapiQuery.SetValue("DELIMITER", ";");           // Use ; for parsing data inside string
                    bapiQuery.SetValue("NO_DATA", "");

                    // Select fields for what to get from the query
                    IRfcTable fields_in = bapiQuery.GetTable("FIELDS");
                    // These nine FIELDS entries set the position of each value in the WA string;
                    // the assignments below read indexes 0 to 8 in this same order, so adding or
                    // reordering a field means changing both places.
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "PLNUM");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "MATNR");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "PLWRK");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "PWWRK");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "PAART");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "KDAUF");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "KDPOS");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "SOBKZ");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "PSPEL");

                    // Add Sales Order Search Options
                    IRfcTable options_in = bapiQuery.GetTable("OPTIONS");
                    options_in.Append();
                    // The % wildcard makes this match any KDAUF beginning with 0498, and this
                    // single OPTIONS line holds the whole WHERE condition.
                    options_in.SetValue("TEXT", "KDAUF LIKE '0498%'");


                    bapiQuery.Invoke(rfcDestination);

                    IRfcTable results = bapiQuery.GetTable("DATA");
                    int rowCount = results.Count;

                    // Per-row progress step. For example, pbSections 9 and 6 rows give 1.5, and
                    // the reports are 2, 3, 4, 6, 8 and 9 because Convert.ToInt32 rounds halves to
                    // even. Zero rows give a step of 0 and no reports.
                    decimal d = rowCount > 0 ? (decimal)pbSections / rowCount : 0;
                    decimal dd = d;

                    foreach (IRfcStructure row in results)
                    {
                        var values = row.GetValue("WA");
                        string value = values.ToString();

                        // Data structure is split by a delimiter
                        string[] customerData = value.Split(';');
                        DataRow dr2 = dt.NewRow();

                        dr2["PLNUM"] = customerData[0].ToString().Trim();      // Planned order No
                        dr2["MATNR"] = customerData[1].ToString().Trim();      // Material No
                        // PLWRK, PAART, KDAUF, SOBKZ and PSPEL are stored without Trim, so they
                        // keep any spaces around them in the WA text, unlike the trimmed columns.
                        dr2["PLWRK"] = customerData[2].ToString();
                        dr2["PWWRK"] = customerData[3].ToString().Trim();
                        dr2["PAART"] = customerData[4].ToString();
                        dr2["KDAUF"] = customerData[5].ToString();
                        dr2["KDPOS"] = customerData[6].ToString().Trim();
                        dr2["SOBKZ"] = customerData[7].ToString();
                        dr2["PSPEL"] = customerData[8].ToString();

                        dt.Rows.Add(dr2);

                        count++;
                        // Debug.WriteLine is compiled only into builds with DEBUG defined, so this
                        // per-row trace is absent from release builds.
                        Debug.WriteLine("PLAF row: " + count);
                        bw.ReportProgress(Convert.ToInt32(dd));
                        dd += d;
                    }

                    json.serialize(dt, "PLAF");
                }

            }
            catch (Exception e)
            {
                // Failures from the connection, the query or the Json helper are rethrown as a
                // plain Exception whose message is the original message prefixed with "Get planned
                // orders error: ".
                throw new Exception("Get planned orders error: " + e.Message);
            }

            // Equals the number of rows added to the table; it is 0 both when the query returns
            // nothing and when the destination is null.
            return count;
        }

    } // End of Class
}
