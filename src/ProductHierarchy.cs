/*
 * Downloads product hierarchy data from SAP through two RFC_READ_TABLE queries and hands each
 * result to the Json helper. GetHierarchy runs GetHierarchyBRF and then GetNodeDetails. The first
 * fills dt from ZSD_PH_HIER_BRF with a filtered query; the second fills dt1 from ZSD_PH_NODE with
 * no filter. Both use the destination named by the NAME app setting and trim every value. Both
 * report progress through the worker passed to the constructor, each counting from near zero up to
 * pbSections again.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using SAP.Middleware.Connector;

namespace SAP_NET_App {
    internal class ProductHierarchy : SAPConnectorInterface {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        /// <summary>
        /// Unlike the other readers in this namespace, the destination name comes from
        /// configuration rather than a parameter; it is read once when the instance is created.
        /// </summary>
        private String destinationName = ConfigurationManager.AppSettings["NAME"];
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        /// <summary>
        /// Kept apart from dt so the hierarchy rows survive while GetNodeDetails fills this table.
        /// </summary>
        private DataTable dt1 = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ProductHierarchy(BackgroundWorker worker) {
            bw = worker;
        }

        /// <summary>
        /// If GetHierarchyBRF throws, GetNodeDetails is not run, so node details are only read
        /// after the hierarchy query has finished.
        /// </summary>
        public void GetHierarchy(CustomProgressBar pb, Int32 pbSections) {
            GetHierarchyBRF(pb, pbSections);
            GetNodeDetails(pb, pbSections);
        } // GetHierarchy

        public void GetHierarchyBRF(CustomProgressBar pb, Int32 pbSections) {
            Int32 recordCount = 0;

            // Reset clears rows and columns, so repeated calls rebuild the schema instead of
            // failing on duplicate column names.
            dt.Reset();
            dt.Columns.Add("MATNR");
            dt.Columns.Add("SALES_KMAT");
            dt.Columns.Add("MAIN_PART_NO");
            dt.Columns.Add("HIER_L0");
            dt.Columns.Add("HIER_L1");
            dt.Columns.Add("HIER_L2");
            dt.Columns.Add("HIER_L3");
            dt.Columns.Add("HIER_L4");
            dt.Columns.Add("HIER_L5");
            dt.Columns.Add("SHELL_PART");

            try {
                // READ A SUBSET OF ZSD_PH_HIER_BRF

                rfcDestination = RfcDestinationManager.GetDestination(destinationName); // get the RFC destination
                if (rfcDestination != null) { // check we have a destination
                    #region RFC INVOKE
                    // execute the RFC_READ_TABLE call
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction readTableFunc = repo.CreateFunction("RFC_READ_TABLE");
                    readTableFunc.SetValue("QUERY_TABLE", "ZSD_PH_HIER_BRF");
                    readTableFunc.SetValue("DELIMITER", ";");
                    readTableFunc.SetValue("NO_DATA", "");

                    // Each value's position in WA follows this order, which the fields[0] to
                    // fields[9] indexes in the loop rely on.
                    IRfcTable retFields = readTableFunc.GetTable("FIELDS"); // these are OUTPUT fields
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "MATNR");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "SALES_KMAT");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "MAIN_PART_NO");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "HIER_L0");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "HIER_L1");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "HIER_L2");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "HIER_L3");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "HIER_L4");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "HIER_L5");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "SHELL_PART");

                    IRfcTable reqOptions = readTableFunc.GetTable("OPTIONS"); // these are INPUT filters
                    reqOptions.Append();
                    // OPTIONS rows are concatenated into one WHERE clause, so this row and the
                    // next read as MATNR LIKE 'PRO%' OR SALES_KMAT EQ 'VC_PROBEAM'. Without the
                    // trailing space, OR would run into SALES_KMAT.
                    reqOptions.SetValue("TEXT", "MATNR LIKE 'PRO%' OR ");
                    reqOptions.Append();
                    reqOptions.SetValue("TEXT", "SALES_KMAT EQ 'VC_PROBEAM'");

                    readTableFunc.Invoke(rfcDestination);

                    IRfcTable data = readTableFunc.GetTable("DATA"); // this table holds the results
                    Int32 x = data.Count;

                    // For pbSections 50 and 4 rows, step is 12.5. Convert.ToInt32 rounds halves to
                    // even, so the reports are 12, 25, 38 and 50.
                    Decimal step = x > 0 ? (Decimal)pbSections / x : 0;
                    Decimal runStep = step;

                    foreach (IRfcStructure row in data) {
                        String wa = row.GetValue("WA").ToString();
                        String[] fields = wa.Split(new Char[] {';'});

                        DataRow datarow = dt.NewRow();
                        // Trim strips the padding that fixed-width work-area values carry; each
                        // row needs ten parts, or indexing throws and the catch rewraps the error.
                        datarow["MATNR"] = fields[0].ToString().Trim();
                        datarow["SALES_KMAT"] = fields[1].ToString().Trim();
                        datarow["MAIN_PART_NO"] = fields[2].ToString().Trim();
                        datarow["HIER_L0"] = fields[3].ToString().Trim();
                        datarow["HIER_L1"] = fields[4].ToString().Trim();
                        datarow["HIER_L2"] = fields[5].ToString().Trim();
                        datarow["HIER_L3"] = fields[6].ToString().Trim();
                        datarow["HIER_L4"] = fields[7].ToString().Trim();
                        datarow["HIER_L5"] = fields[8].ToString().Trim();
                        datarow["SHELL_PART"] = fields[9].ToString().Trim();

                        dt.Rows.Add(datarow);

                        recordCount = recordCount + 1;
                        Debug.WriteLine("ZSD_PH_HIER_BRF row: " + recordCount);
                        bw.ReportProgress(Convert.ToInt32(runStep));
                        runStep = runStep + step;
                    } // foreach
                    #endregion
                    // write the JSON
                    json.serialize(dt, "ZSD_PH_HIER_BRF");
                } // if (rfcDestination != null)
            } catch (Exception ex) { throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message); }

        } // GetHierarchyBRF

        public void GetNodeDetails(CustomProgressBar pb, Int32 pbSections) {
            Int32 recordCount = 0;

            // Resetting dt1 rebuilds its schema on every call, independent of dt.
            dt1.Reset();
            dt1.Columns.Add("PH_NODE");
            dt1.Columns.Add("PH_NODE_DESC");
            dt1.Columns.Add("PH_LEVEL");
            dt1.Columns.Add("INACTIVE");

            try {
                // READ A SUBSET OF ZSD_PH_NODE

                rfcDestination = RfcDestinationManager.GetDestination(destinationName); // get the RFC destination
                if (rfcDestination != null) { // check we have a destination
                    #region RFC INVOKE
                    // execute the RFC_READ_TABLE call
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction readTableFunc = repo.CreateFunction("RFC_READ_TABLE");
                    readTableFunc.SetValue("QUERY_TABLE", "ZSD_PH_NODE");
                    readTableFunc.SetValue("DELIMITER", ";");
                    readTableFunc.SetValue("NO_DATA", "");

                    // No OPTIONS rows are added after this list, so no WHERE filter is applied to
                    // ZSD_PH_NODE.
                    IRfcTable retFields = readTableFunc.GetTable("FIELDS"); // these are OUTPUT fields
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PH_NODE");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PH_NODE_DESC");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PH_LEVEL");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "INACTIVE");

                    readTableFunc.Invoke(rfcDestination);

                    IRfcTable data = readTableFunc.GetTable("DATA"); // this table holds the results
                    Int32 x = data.Count;

                    // Progress restarts from step rather than continuing from where
                    // GetHierarchyBRF left the bar.
                    Decimal step = x > 0 ? (Decimal)pbSections / x : 0;
                    Decimal runStep = step;

                    foreach (IRfcStructure row in data) {
                        String wa = row.GetValue("WA").ToString();
                        String[] fields = wa.Split(new Char[] {';'});

                        DataRow datarow = dt1.NewRow();
                        datarow["PH_NODE"] = fields[0].ToString().Trim();
                        datarow["PH_NODE_DESC"] = fields[1].ToString().Trim();
                        datarow["PH_LEVEL"] = fields[2].ToString().Trim();
                        datarow["INACTIVE"] = fields[3].ToString().Trim();

                        dt1.Rows.Add(datarow);

                        recordCount = recordCount + 1;
                        Debug.WriteLine("ZSD_PH_HIER_BRF row: " + recordCount);
                        // Same ReportProgress requirement as above: the worker must allow progress
                        // reports, or the call throws inside the try.
                        bw.ReportProgress(Convert.ToInt32(runStep));
                        runStep = runStep + step;
                    } // foreach
                    #endregion
                    // write the JSON
                    json.serialize(dt1, "ZSD_PH_NODE");
                } // if (rfcDestination != null)
            } catch (Exception ex) { throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message); }

        } // GetNodeDetails
    } // class
} // namespace
