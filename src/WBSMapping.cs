/*
 * Copies the whole custom mapping table ZTFI_PT_WBS_MAP from the remote system through
 * RFC_READ_TABLE, with no row filter, into a five-column DataTable. It then passes the table to
 * the Json helper under the table's own name. Progress goes to the supplied BackgroundWorker after
 * each row, and the number of rows read is returned.
 */
using SAP.Middleware.Connector;
using System;
using System.Data;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;


namespace SAP_NET_App
{
    class WBSMapping : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public WBSMapping(BackgroundWorker worker)
        {
            bw = worker;
        }

        public int GetMapping(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int rowsExported = 0;
            // Reset removes columns as well as rows, so this method can be called again on the
            // same instance.
            dt.Reset();

            dt.Columns.Add("MATNR");
            dt.Columns.Add("PLANT_IND");
            dt.Columns.Add("ATWRT");
            dt.Columns.Add("WBS_POST_FIX");
            dt.Columns.Add("WBS_CHANGE");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {

                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction func = repo.CreateFunction("RFC_READ_TABLE");

                    func.SetValue("QUERY_TABLE", "ZTFI_PT_WBS_MAP");
                    func.SetValue("DELIMITER", ";");
                    func.SetValue("NO_DATA", "");

                    // Values come back in this order, so MATNR is rowData[0] and WBS_CHANGE is
                    // rowData[4]; the two lists must stay in step.
                    IRfcTable fields = func.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PLANT_IND");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ATWRT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "WBS_POST_FIX");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "WBS_CHANGE");

                    // No OPTIONS line is appended before the call, so no WHERE condition is sent
                    // and every row of the table is requested.
                    func.Invoke(rfcDestination);

                    IRfcTable data = func.GetTable("DATA");

                    int count = data.Count;

                    // A zero count gives a zero step instead of a division by zero. With
                    // pbSections 100 and 8 rows the step is 12.5, and the first report is
                    // Convert.ToInt32(12.5), which rounds to even and gives 12.
                    decimal percentSegment = count > 0 ? pbSections / (decimal)count : 0;
                    decimal percent = percentSegment;

                    foreach (IRfcStructure structure in data)
                    {

                        String rowString = structure.GetValue("WA").ToString();

                        String[] rowData = rowString.Split(';');

                        DataRow dr = dt.NewRow();
                        // MATNR and ATWRT are trimmed; PLANT_IND, WBS_POST_FIX and WBS_CHANGE keep
                        // the text as returned.
                        dr["MATNR"] = rowData[0].ToString().Trim();
                        dr["PLANT_IND"] = rowData[1].ToString();
                        dr["ATWRT"] = rowData[2].ToString().Trim();
                        dr["WBS_POST_FIX"] = rowData[3].ToString();
                        dr["WBS_CHANGE"] = rowData[4].ToString();
                        dt.Rows.Add(dr);
                        rowsExported++;
                        bw.ReportProgress(Convert.ToInt32(percent));
                        percent = percent + percentSegment;

                    }

                    json.serialize(dt, "ZTFI_PT_WBS_MAP");
                }

                return rowsExported;
            }
            catch (Exception ex)
            {
                throw new Exception("Get WBS Mapping (ZTFI_PT_WBS_MAP) error: " + ex.Message);
            }
        }
    }
}
