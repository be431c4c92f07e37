/*
 * Downloads three SAP tables through the RFC_READ_TABLE function module and passes each result to
 * Json.serialize under that table's name. loadPLPO, loadPLKO and loadMAPL share one pattern. Each
 * rebuilds a DataTable's columns, asks for a fixed field list with a WHERE clause, splits each
 * ';'-delimited WA line into those columns by position, and reports progress through the
 * BackgroundWorker given to the constructor. loadAll runs the three downloads in that order on the
 * caller's thread.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Windows.Forms;

namespace SAP_NET_App
{
    /// <summary>
    /// Each load method fills its own DataTable field (dt, dt1, dt2), so the three downloads never
    /// overwrite each other's rows. rfcDestination is reassigned on every call.
    /// </summary>
    class RoutingsPLPO : SAPConnectorInterface
    {
        RfcDestination rfcDestination;
        /// <summary>
        /// Every parsed row calls ReportProgress on this worker, which throws
        /// InvalidOperationException unless the worker's WorkerReportsProgress is true.
        /// </summary>
        public BackgroundWorker bw;
        DataTable dt = new DataTable();
        DataTable dt1 = new DataTable();
        DataTable dt2 = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        /// <summary>
        /// The destination lookup and the Json writer are both keyed by the NAME app setting, which
        /// is read once when the instance is created.
        /// </summary>
        string destinationName = ConfigurationManager.AppSettings["NAME"];
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);

        public RoutingsPLPO(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Each download reports progress from near zero up to pbSections on its own, so one
        /// progress bar fills three times. An exception stops the downloads after it: a PLKO
        /// failure leaves MAPL undone while PLPO is already serialized.
        /// </summary>
        public void loadAll(CustomProgressBar pb, int pbSections)
        {
            loadPLPO(pb, pbSections);
            loadPLKO(pb, pbSections);
            loadMAPL(pb, pbSections);
        }

        public void loadPLPO(CustomProgressBar pb, int pbSections)
        {
            int table_count = 0;
            // Reset drops rows and columns; without it, a second call would throw
            // DuplicateNameException on the first Columns.Add. The column order matches the FIELDS
            // order below, which parsing by position relies on.
            dt.Reset();
            dt.Columns.Add("PLNTY");
            dt.Columns.Add("PLNNR");
            dt.Columns.Add("PLNKN");
            dt.Columns.Add("ZAEHL");
            dt.Columns.Add("WERKS");
            dt.Columns.Add("LTXA1");

            try
            {
                // The destination is looked up again on every call. If the lookup yields null, the
                // whole body is skipped, no rows are read and nothing is serialized.
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction rfm = repo.CreateFunction("RFC_READ_TABLE");

                    // DELIMITER makes the server join each row's requested fields with ';' into
                    // the WA string. NO_DATA is left blank so the DATA rows are returned.
                    rfm.SetValue("QUERY_TABLE", "PLPO");
                    rfm.SetValue("DELIMITER", ";");
                    rfm.SetValue("NO_DATA", "");

                    // These FIELDNAME entries fix the value order in each WA line: index 0 is
                    // PLNTY through index 5, LTXA1.
                    IRfcTable dlrdata = rfm.GetTable("FIELDS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNTY");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNKN");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "ZAEHL");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "WERKS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "LTXA1");

                    // OPTIONS lines are joined into one WHERE clause, so the first line ends with
                    // "AND " including the trailing space. The result keeps PLNTY 'N' rows whose
                    // WERKS is one of the two listed values.
                    IRfcTable tin = rfm.GetTable("OPTIONS");
                    tin.Append();
                    tin.SetValue("TEXT", "PLNTY EQ 'N' AND ");
                    tin.Append();
                    tin.SetValue("TEXT", "(WERKS EQ '545V' OR WERKS EQ '245V')");

                    // The call blocks until the server answers; a communication or server-side
                    // error arrives as an exception, which the catch below rewraps.
                    rfm.Invoke(rfcDestination);

                    IRfcTable dtin = rfm.GetTable("DATA");
                    int t = dtin.Count;
                    // Progress step per row: with pbSections 100 and 400 rows, prs is 0.25 and
                    // reported values go 0, 0, 1, 1 and on up to 100. Convert.ToInt32 rounds
                    // halves to even, so 0.5 becomes 0. With no rows, prs is 0, which avoids
                    // dividing by zero.
                    decimal prs = t > 0 ? pbSections / (decimal)t : 0;
                    decimal pcount = prs;
                    foreach (IRfcStructure iRfcStructure in dtin)
                    {
                        // Values are read by position after the split. A line with fewer than six
                        // parts throws IndexOutOfRangeException, which the catch turns into a
                        // download error.
                        string current_salesOrder = iRfcStructure.GetValue("WA").ToString();
                        string[] stringArray = current_salesOrder.Split(';');
                        DataRow dr = dt.NewRow();
                        dr["PLNTY"] = stringArray[0].ToString().Trim();
                        dr["PLNNR"] = stringArray[1].ToString().Trim();
                        dr["PLNKN"] = stringArray[2].ToString().Trim();
                        dr["ZAEHL"] = stringArray[3].ToString().Trim();
                        dr["WERKS"] = stringArray[4].ToString().Trim();
                        dr["LTXA1"] = stringArray[5].ToString().Trim();
                        dt.Rows.Add(dr);
                        table_count++;
                        bw.ReportProgress(Convert.ToInt32(pcount));
                        pcount += prs;
                    }

                    // This line is reached only after every row has parsed, so if any row fails
                    // nothing is serialized for PLPO.
                    json.serialize(dt, "PLPO");
                }
            }
            catch (Exception ex)
            {
                // Only the message carries into the new exception; the original type and stack
                // trace are not kept as an inner exception.
                throw new Exception("Download error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same steps as loadPLPO, against PLKO, filling dt1. WA positions 0 to 7 follow the FIELDS
        /// order PLNTY, PLNNR, PLNAL, ZAEHL, WERKS, DATUV, AENNR, KTEXT, and the WHERE clause
        /// matches PLPO's.
        /// </summary>
        public void loadPLKO(CustomProgressBar pb, int pbSections)
        {
            int table_count = 0;
            dt1.Reset();
            dt1.Columns.Add("PLNTY");
            dt1.Columns.Add("PLNNR");
            dt1.Columns.Add("PLNAL");
            dt1.Columns.Add("ZAEHL");
            dt1.Columns.Add("WERKS");
            dt1.Columns.Add("DATUV");
            dt1.Columns.Add("AENNR");
            dt1.Columns.Add("KTEXT");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction rfm = repo.CreateFunction("RFC_READ_TABLE");

                    rfm.SetValue("QUERY_TABLE", "PLKO");
                    rfm.SetValue("DELIMITER", ";");
                    rfm.SetValue("NO_DATA", "");

                    IRfcTable dlrdata = rfm.GetTable("FIELDS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNTY");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNAL");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "ZAEHL");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "WERKS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "DATUV");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "AENNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "KTEXT");

                    IRfcTable tin = rfm.GetTable("OPTIONS");
                    tin.Append();
                    tin.SetValue("TEXT", "PLNTY EQ 'N' AND ");
                    tin.Append();
                    tin.SetValue("TEXT", "(WERKS EQ '545V' OR WERKS EQ '245V')");

                    rfm.Invoke(rfcDestination);

                    IRfcTable dtin = rfm.GetTable("DATA");
                    int t = dtin.Count;
                    // pbSections is spread over this table's own row count; the step is zero when
                    // no rows come back.
                    decimal prs = t > 0 ? pbSections / (decimal)t : 0;
                    decimal pcount = prs;
                    foreach (IRfcStructure iRfcStructure in dtin)
                    {
                        string current_salesOrder = iRfcStructure.GetValue("WA").ToString();
                        string[] stringArray = current_salesOrder.Split(';');
                        DataRow dr = dt1.NewRow();
                        dr["PLNTY"] = stringArray[0].ToString().Trim();
                        dr["PLNNR"] = stringArray[1].ToString().Trim();
                        dr["PLNAL"] = stringArray[2].ToString().Trim();
                        dr["ZAEHL"] = stringArray[3].ToString().Trim();
                        dr["WERKS"] = stringArray[4].ToString().Trim();
                        dr["DATUV"] = stringArray[5].ToString().Trim();
                        dr["AENNR"] = stringArray[6].ToString().Trim();
                        dr["KTEXT"] = stringArray[7].ToString().Trim();
                        dt1.Rows.Add(dr);
                        table_count++;
                        bw.ReportProgress(Convert.ToInt32(pcount));
                        pcount += prs;
                    }

                    json.serialize(dt1, "PLKO");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Download error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern for MAPL, filling dt2. The WHERE clause tests WERKS first and adds MATNR
        /// LIKE 'VC%', which keeps only MATNR values that begin with VC.
        /// </summary>
        public void loadMAPL(CustomProgressBar pb, int pbSections)
        {
            int table_count = 0;
            dt2.Reset();
            dt2.Columns.Add("MATNR");
            dt2.Columns.Add("WERKS");
            dt2.Columns.Add("PLNTY");
            dt2.Columns.Add("PLNNR");
            dt2.Columns.Add("PLNAL");
            dt2.Columns.Add("ZKRIZ");
            dt2.Columns.Add("ZAEHL");
            dt2.Columns.Add("DATUV");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction rfm = repo.CreateFunction("RFC_READ_TABLE");

                    rfm.SetValue("QUERY_TABLE", "MAPL");
                    rfm.SetValue("DELIMITER", ";");
                    rfm.SetValue("NO_DATA", "");

                    IRfcTable dlrdata = rfm.GetTable("FIELDS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "MATNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "WERKS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNTY");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PLNAL");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "ZKRIZ");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "ZAEHL");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "DATUV");

                    IRfcTable tin = rfm.GetTable("OPTIONS");
                    tin.Append();
                    // The parentheses keep the OR inside the WERKS test; without them AND binds
                    // tighter, and the MATNR filter would apply only to the second WERKS value.
                    tin.SetValue("TEXT", "(WERKS EQ '545V' OR WERKS EQ '245V') AND ");
                    tin.Append();
                    tin.SetValue("TEXT", "MATNR LIKE 'VC%'");

                    rfm.Invoke(rfcDestination);

                    IRfcTable dtin = rfm.GetTable("DATA");
                    int t = dtin.Count;
                    decimal prs = t > 0 ? pbSections / (decimal)t : 0;
                    decimal pcount = prs;
                    foreach (IRfcStructure iRfcStructure in dtin)
                    {
                        string current_salesOrder = iRfcStructure.GetValue("WA").ToString();
                        string[] stringArray = current_salesOrder.Split(';');
                        DataRow dr = dt2.NewRow();
                        dr["MATNR"] = stringArray[0].ToString().Trim();
                        dr["WERKS"] = stringArray[1].ToString().Trim();
                        dr["PLNTY"] = stringArray[2].ToString().Trim();
                        dr["PLNNR"] = stringArray[3].ToString().Trim();
                        dr["PLNAL"] = stringArray[4].ToString().Trim();
                        dr["ZKRIZ"] = stringArray[5].ToString().Trim();
                        dr["ZAEHL"] = stringArray[6].ToString().Trim();
                        dr["DATUV"] = stringArray[7].ToString().Trim();

                        dt2.Rows.Add(dr);
                        table_count++;
                        bw.ReportProgress(Convert.ToInt32(pcount));
                        pcount += prs;
                    }

                    json.serialize(dt2, "MAPL");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Download error: " + ex.Message);
            }
        }
    }
}
