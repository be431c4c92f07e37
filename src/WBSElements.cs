/*
 * Downloads WBS element rows from PRPS whose POSID begins with K through RFC_READ_TABLE. Each
 * semicolon-delimited result line becomes a six-column DataTable row, progress goes to the
 * supplied BackgroundWorker after every row, and the table is passed to the Json helper under the
 * name PRPS. The method returns how many rows were read, or 0 when no destination is returned.
 */
using SAP.Middleware.Connector;
using System;
using System.Data;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;


namespace SAP_NET_App
{
    class WBSElements : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public WBSElements(BackgroundWorker worker)
        {
            bw = worker;
        }

        public int GetWBSElements(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int rowsExported = 0;
            // Reset clears columns as well as rows, so the columns below can be added again when
            // the instance is reused.
            dt.Reset();

            dt.Columns.Add("PSPNR");
            dt.Columns.Add("POSID");
            dt.Columns.Add("POST1");
            dt.Columns.Add("OBJNR");
            dt.Columns.Add("PBUKR");
            dt.Columns.Add("WERKS");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {

                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction func = repo.CreateFunction("RFC_READ_TABLE");

                    func.SetValue("QUERY_TABLE", "PRPS");
                    func.SetValue("DELIMITER", ";");
                    func.SetValue("NO_DATA", "");

                    // The FIELDS order sets the column positions in each WA line: rowData[0] is
                    // PSPNR and so on through rowData[5] as WERKS. Reordering here means changing
                    // the loop too.
                    IRfcTable fields = func.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PSPNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "POSID");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "POST1");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "OBJNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PBUKR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "WERKS");

                    IRfcTable options = func.GetTable("OPTIONS");
                    options.Append();
                    // K% is a LIKE pattern, so any POSID whose first character is K matches.
                    options.SetValue("TEXT", "POSID LIKE 'K%'");

                    func.Invoke(rfcDestination);

                    IRfcTable data = func.GetTable("DATA");

                    int count = data.Count;

                    // Gives each row's share of pbSections: 4 rows and pbSections 20 give a step
                    // of 5, so the reports run 5, 10, 15, 20.
                    decimal percentSegment = count > 0 ? pbSections / (decimal)count : 0;
                    decimal percent = percentSegment;

                    foreach (IRfcStructure structure in data)
                    {

                        String rowString = structure.GetValue("WA").ToString();

                        String[] rowData = rowString.Split(';');

                        DataRow dr = dt.NewRow();
                        // The first four values are trimmed of padding; PBUKR and WERKS are stored
                        // as returned.
                        dr["PSPNR"] = rowData[0].ToString().Trim();
                        dr["POSID"] = rowData[1].ToString().Trim();
                        dr["POST1"] = rowData[2].ToString().Trim();
                        dr["OBJNR"] = rowData[3].ToString().Trim();
                        dr["PBUKR"] = rowData[4].ToString();
                        dr["WERKS"] = rowData[5].ToString();
                        dt.Rows.Add(dr);
                        rowsExported++;
                        bw.ReportProgress(Convert.ToInt32(percent));
                        percent = percent + percentSegment;

                    }

                    json.serialize(dt, "PRPS");
                }

                return rowsExported;
            }
            catch (Exception ex)
            {
                // Wraps any failure, including an index error from a row with too few parts, under
                // the PRPS prefix; only the message text is kept.
                throw new Exception("Get WBS Elements (PRPS) error: " + ex.Message);
            }
        }
    }
}
