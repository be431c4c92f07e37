/*
 * Reads project keys and descriptions from the PROJ table in SAP via RFC_READ_TABLE, loads them
 * into a DataTable and passes it to the Json helper under the name PROJ. GetProjects takes the
 * destination name from its caller, rebuilds the table, runs the filtered query, parses each
 * ';'-delimited row, reports progress through the constructor's worker and returns how many rows
 * it loaded.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using SAP.Middleware.Connector;

namespace SAP_NET_App {
    internal class ProjectPROJ : SAPConnectorInterface {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ProjectPROJ(BackgroundWorker worker) {
            bw = worker;
        }

        public Int32 GetProjects(CustomProgressBar pb, String destinationName, Int32 pbSections) {
            Int32 recordCount = 0;

            // Reset is needed so a second call can add the same two columns again.
            dt.Reset();
            dt.Columns.Add("PSPID_EDIT");
            dt.Columns.Add("POST1");
            
            try {
                // READ A SUBSET OF PROJ

                rfcDestination = RfcDestinationManager.GetDestination(destinationName); // get the RFC destination
                if (rfcDestination != null) { // check we have a destination
                    #region RFC INVOKE
                    // execute the RFC_READ_TABLE call
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction readTableFunc = repo.CreateFunction("RFC_READ_TABLE");
                    readTableFunc.SetValue("QUERY_TABLE", "PROJ");
                    readTableFunc.SetValue("DELIMITER", ";");
                    readTableFunc.SetValue("NO_DATA", "");

                    IRfcTable retFields = readTableFunc.GetTable("FIELDS"); // these are OUTPUT fields
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "PSPID_EDIT");
                    retFields.Append();
                    retFields.SetValue("FIELDNAME", "POST1");
                    
                    IRfcTable importOptions = readTableFunc.GetTable("OPTIONS"); // these are INPUT filters
                    importOptions.Append();
                    // The filter tests PSPID, which is not among the returned fields; rows are
                    // kept when PSPID lies between the two quoted values.
                    importOptions.SetValue("TEXT", "PSPID BETWEEN 'K000000000' AND 'K999990000'"); 

                    readTableFunc.Invoke(rfcDestination);

                    IRfcTable projects = readTableFunc.GetTable("DATA"); // this table holds the results
                    Int32 x = projects.Count;

                    // For pbSections 10 and 4 rows, step is 2.5, and the reports are 2, 5, 8 and
                    // 10 after rounding halves to even.
                    Decimal step = x > 0 ? (Decimal)pbSections / x : 0;
                    Decimal runStep = step;

                    foreach (IRfcStructure project in projects) {
                        String wa = project.GetValue("WA").ToString();       
                        String[] fields = wa.Split(new Char[] {';'});    

                        DataRow row = dt.NewRow();
                        // Only the key is trimmed; POST1 keeps any padding from the work area.
                        row["PSPID_EDIT"] = fields[0].ToString().Trim();
                        row["POST1"] = fields[1].ToString();

                        dt.Rows.Add(row);

                        recordCount = recordCount + 1;
                        Debug.WriteLine("PROJ row: " + recordCount);     
                        bw.ReportProgress(Convert.ToInt32(runStep));
                        runStep = runStep + step;
                    } // foreach
                    #endregion
                    // write the JSON
                    json.serialize(dt, "PROJ");
                } // if (rfcDestination != null)
            } catch (Exception ex) { throw new Exception("Get projects error: " + ex.Message); }
            
            // 0 when the destination is null or no project matches the filter.
            return recordCount;

        } // GetProjects
    } // class
} // namespace
