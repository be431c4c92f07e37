/*
 * Reads selected columns of the AFPO table from an SAP system through RFC_READ_TABLE, loads each
 * returned row into a DataTable and passes that table to the Json helper under the name AFPO.
 * GetProdOrders rebuilds the table schema, builds the remote call's field list and WHERE filter,
 * invokes it, and splits each delimited work area into columns. It reports progress through the
 * BackgroundWorker given to the constructor and returns the number of rows loaded.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using SAP.Middleware.Connector;

namespace SAP_NET_App {
    internal class ProdOrderAFPO : SAPConnectorInterface {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Shared by every call on this instance; each call resets it, so only the last call's rows
        /// remain.
        /// </summary>
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ProdOrderAFPO(BackgroundWorker worker) {
            bw = worker;
        }

        public Int32 GetProdOrders(CustomProgressBar pb, String destinationName, Int32 pbSections) {
            Int32 recordCount = 0;

            // Reset drops both rows and columns, so a repeated call starts from an empty schema;
            // without it the Columns.Add calls below would fail on duplicate names.
            dt.Reset();
            dt.Columns.Add("AUFNR");
            dt.Columns.Add("PROJN");
            dt.Columns.Add("KDAUF");
            dt.Columns.Add("KDPOS");
            dt.Columns.Add("MATNR");
            dt.Columns.Add("STRMP");
            dt.Columns.Add("PLNUM");
            dt.Columns.Add("KNTTP");

            try {
                // READ A SUBSET OF AFPO

                rfcDestination = RfcDestinationManager.GetDestination(destinationName); // get the RFC destination
                if (rfcDestination != null) { // check we have a destination
                    #region RFC INVOKE
                    // execute the RFC_READ_TABLE call
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction readTableFunc = repo.CreateFunction("RFC_READ_TABLE");
                    readTableFunc.SetValue("QUERY_TABLE", "AFPO");
                    readTableFunc.SetValue("DELIMITER", ";");
                    readTableFunc.SetValue("NO_DATA", "");

                    // The order here sets each value's position in the WA string, and the fields[]
                    // indexes in the loop depend on it.
                    IRfcTable retFields = readTableFunc.GetTable("FIELDS"); // these are OUTPUT fields
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "AUFNR");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PROJN");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "KDAUF");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "KDPOS");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "MATNR");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "STRMP");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PLNUM");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "KNTTP");

                    IRfcTable importOptions = readTableFunc.GetTable("OPTIONS"); // these are INPUT filters
                    importOptions.Append();
                    // RFC_READ_TABLE joins OPTIONS rows into one WHERE clause; this single row
                    // keeps only items whose KDAUF lies between the quoted values.
                    importOptions.SetValue("TEXT", "KDAUF BETWEEN '0498000000' AND '0498999999'");

                    readTableFunc.Invoke(rfcDestination);

                    IRfcTable prod_orders = readTableFunc.GetTable("DATA"); // this table holds the results
                    Int32 x = prod_orders.Count;

                    // Spreads pbSections of progress evenly over the rows. For pbSections 100 and
                    // 3 rows, step is 33.33…, and the reports are 33, 67 and 100. With no rows,
                    // the guard avoids dividing by zero and nothing is reported.
                    Decimal step = x > 0 ? (Decimal)pbSections / x : 0;
                    Decimal runStep = step;

                    foreach (IRfcStructure prod_order in prod_orders) {
                        String wa = prod_order.GetValue("WA").ToString();
                        // Values are not trimmed in this method, so each keeps any padding the
                        // work area carries; a row with fewer than eight parts throws an index
                        // error.
                        String[] fields = wa.Split(new Char[] {';'});

                        DataRow row = dt.NewRow();
                        row["AUFNR"] = fields[0].ToString();
                        row["PROJN"] = fields[1].ToString();
                        row["KDAUF"] = fields[2].ToString();
                        row["KDPOS"] = fields[3].ToString();
                        row["MATNR"] = fields[4].ToString();
                        row["STRMP"] = fields[5].ToString();
                        row["PLNUM"] = fields[6].ToString();
                        row["KNTTP"] = fields[7].ToString();

                        dt.Rows.Add(row);
                        
                        recordCount = recordCount + 1;
                        Debug.WriteLine("AFPO row: " + recordCount);
                        // ReportProgress throws unless the worker has WorkerReportsProgress set;
                        // that error is rewrapped by the catch below.
                        bw.ReportProgress(Convert.ToInt32(runStep));
                        runStep = runStep + step;
                    } // foreach
                    #endregion
                    // write the JSON
                    json.serialize(dt, "AFPO");
                } // if (rfcDestination != null)
            } catch (Exception ex) { throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message); }

            // Stays 0 when the destination is null (no JSON is written then) or when the query
            // returns no rows.
            return recordCount;

        } // GetProdOrders
    } // class
} // namespace
