/*
 * Reads template data from SAP with two RFC_READ_TABLE queries and passes each result to the Json
 * helper. GetPsTemplateWBS loads rows from PRPSS, filtered on one PSPHI value, into dt and names
 * the output PS_TEMPLATE. GetPsTemplateNetwork loads rows from PLPO, filtered on PLNNR and PLNTY,
 * into dt1 and names the output PS_TEMPLATE_NETWORK. Each method sets rfcDestination itself from
 * the name its caller passes, so either can run alone. Each returns its own row count and reports
 * progress through the constructor's worker.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using SAP.Middleware.Connector;

namespace SAP_NET_App {
    class ProjectPROJSTemplate : SAPConnectorInterface {

        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        /// <summary>
        /// A separate table, so the PLPO rows and the PRPSS rows in dt can be held at the same
        /// time.
        /// </summary>
        private DataTable dt1 = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ProjectPROJSTemplate(BackgroundWorker worker) {
            bw = worker;
        }

        public Int32 GetPsTemplateWBS(CustomProgressBar pb, String destinationName, Int32 pbSections) {
            Int32 recordCount = 0;

            // Reset drops the previous schema and rows, so repeated calls do not fail on duplicate
            // column names.
            dt.Reset();
            dt.Columns.Add("PSPNR");
            dt.Columns.Add("POST1");
            dt.Columns.Add("POSKI");
            dt.Columns.Add("PLAKZ");
            dt.Columns.Add("BELKZ");
            dt.Columns.Add("FAKKZ");
            dt.Columns.Add("WERKS");
            dt.Columns.Add("ERNAM");
            dt.Columns.Add("ERDAT");
            dt.Columns.Add("AENAM");
            dt.Columns.Add("AEDAT");
            dt.Columns.Add("ABGSL");

            try {
                // READ TEMPLATE FROM PRPSS

                rfcDestination = RfcDestinationManager.GetDestination(destinationName); // get the RFC destination
                if (rfcDestination != null) { // check we have a destination
                    #region RFC INVOKE
                    // execute the RFC_READ_TABLE call
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction readTableFunc = repo.CreateFunction("RFC_READ_TABLE");
                    readTableFunc.SetValue("QUERY_TABLE", "PRPSS");
                    readTableFunc.SetValue("DELIMITER", ";");
                    readTableFunc.SetValue("NO_DATA", "");

                    // This order, not the column order of dt, sets each value's position in WA.
                    // WERKS is added to dt seventh but requested eleventh, so it is read from
                    // fields[10]; values are stored by column name, so the two orders may differ.
                    IRfcTable retFields = readTableFunc.GetTable("FIELDS"); // these are OUTPUT fields
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PSPNR");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "POST1"); // PS TEMPLATE DESCRIPTION
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "POSKI"); // STRUCTURE CODE
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PLAKZ"); // INDICATOR - NETWORK EXISTS - X IF NETWORK EXISTS - USE CAUTION AS THIS IS NOT POPULATED
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "BELKZ"); // INDICATOR - CAN HAVE ACCOUNT ASSIGNMENTS - X WHEN CAN BE USED
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "FAKKZ");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "ERNAM");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "ERDAT");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "AENAM");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "AEDAT");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "WERKS");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "ABGSL");

                    IRfcTable importOptions = readTableFunc.GetTable("OPTIONS"); // these are INPUT filters
                    importOptions.Append();
                    // This single OPTIONS row is the whole WHERE clause; the value is compared as
                    // written, leading zeros included.
                    importOptions.SetValue("TEXT", "PSPHI EQ '00000002'");

                    readTableFunc.Invoke(rfcDestination);

                    IRfcTable projects = readTableFunc.GetTable("DATA"); // this table holds the results
                    Int32 x = projects.Count;

                    // For pbSections 7 and 2 rows, step is 3.5; Convert.ToInt32 rounds 3.5 to the
                    // even 4, so the reports are 4 and 7.
                    Decimal step = x > 0 ? (Decimal)pbSections / x : 0;
                    Decimal runStep = step;

                    foreach (IRfcStructure project in projects) {
                        String wa = project.GetValue("WA").ToString();
                        String[] fields = wa.Split(new Char[] {';'});

                        DataRow row = dt.NewRow();
                        // Every value is trimmed; each row must split into at least twelve parts,
                        // or indexing throws and the catch rewraps the error.
                        row["PSPNR"] = fields[0].ToString().Trim();
                        row["POST1"] = fields[1].ToString().Trim();
                        row["POSKI"] = fields[2].ToString().Trim();
                        row["PLAKZ"] = fields[3].ToString().Trim(); 
                        row["BELKZ"] = fields[4].ToString().Trim(); 
                        row["FAKKZ"] = fields[5].ToString().Trim(); 
                        row["ERNAM"] = fields[6].ToString().Trim(); 
                        row["ERDAT"] = fields[7].ToString().Trim(); 
                        row["AENAM"] = fields[8].ToString().Trim(); 
                        row["AEDAT"] = fields[9].ToString().Trim(); 
                        row["WERKS"] = fields[10].ToString().Trim(); 
                        row["ABGSL"] = fields[11].ToString().Trim(); 

                        dt.Rows.Add(row);

                        recordCount = recordCount + 1;
                        Debug.WriteLine("PROJ row: " + recordCount);
                        bw.ReportProgress(Convert.ToInt32(runStep));
                        runStep = runStep + step;
                    } // foreach
                    #endregion
                    // write the JSON
                    json.serialize(dt, "PS_TEMPLATE");
                } // if (rfcDestination != null)
            } catch (Exception ex) { throw new Exception("Get projects error: " + ex.Message); }

            // 0 when the destination is null or no PRPSS row matches.
            return recordCount;

        } // GetPsTemplateWBS

        public Int32 GetPsTemplateNetwork(CustomProgressBar pb, String destinationName, Int32 pbSections) {
            Int32 recordCount = 0;

            // Only dt1 is reset, so rows loaded into dt by GetPsTemplateWBS stay intact.
            dt1.Reset();
            dt1.Columns.Add("VORNR");
            dt1.Columns.Add("LTXA1");
            dt1.Columns.Add("PSPNR");

            try {
                // READ TEMPLATE FROM PLPO

                rfcDestination = RfcDestinationManager.GetDestination(destinationName); // get the RFC destination
                if (rfcDestination != null) { // check we have a destination
                    #region RFC INVOKE
                    // execute the RFC_READ_TABLE call
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction readTableFunc = repo.CreateFunction("RFC_READ_TABLE");
                    readTableFunc.SetValue("QUERY_TABLE", "PLPO");
                    readTableFunc.SetValue("DELIMITER", ";");
                    readTableFunc.SetValue("NO_DATA", "");

                    // PSPNR is requested last, so it is read from fields[2]; inserting fields
                    // before it would shift that index.
                    IRfcTable retFields = readTableFunc.GetTable("FIELDS"); // these are OUTPUT fields
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "VORNR");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "LTXA1");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PSPNR");

                    IRfcTable importOptions = readTableFunc.GetTable("OPTIONS"); // these are INPUT filters
                    importOptions.Append();
                    // The two OPTIONS rows concatenate into PLNNR EQ '10000114' AND PLNTY EQ '0';
                    // the trailing space keeps AND apart from PLNTY.
                    importOptions.SetValue("TEXT", "PLNNR EQ '10000114' AND ");
                    importOptions.Append();
                    importOptions.SetValue("TEXT", "PLNTY EQ '0'");

                    readTableFunc.Invoke(rfcDestination);

                    IRfcTable data = readTableFunc.GetTable("DATA"); // this table holds the results
                    Int32 x = data.Count;

                    // Progress restarts from step here, independent of any earlier call on the
                    // same worker.
                    Decimal step = x > 0 ? (Decimal)pbSections / x : 0;
                    Decimal runStep = step;

                    foreach (IRfcStructure network in data) {
                        String wa = network.GetValue("WA").ToString();
                        String[] fields = wa.Split(new Char[] {';'});

                        DataRow row = dt1.NewRow();
                        row["VORNR"] = fields[0].ToString().Trim();
                        row["LTXA1"] = fields[1].ToString().Trim();
                        row["PSPNR"] = fields[2].ToString().Trim();

                        dt1.Rows.Add(row);

                        recordCount = recordCount + 1;
                        Debug.WriteLine("PLPO row: " + recordCount);
                        // ReportProgress throws when the worker does not allow progress reports;
                        // the catch then rewraps the error as a network error.
                        bw.ReportProgress(Convert.ToInt32(runStep));
                        runStep = runStep + step;
                    } // foreach
                    #endregion
                    // write the JSON
                    json.serialize(dt1, "PS_TEMPLATE_NETWORK");
                } // if (rfcDestination != null)
            } catch (Exception ex) { throw new Exception("Get network error: " + ex.Message); }

            // 0 when the destination is null or no PLPO row matches both conditions.
            return recordCount;

        } // GetPsTemplateNetwork
    } // class
} // namespace
