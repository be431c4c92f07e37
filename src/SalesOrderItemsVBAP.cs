/*
 * Downloads selected VBAP fields for one VBELN range through RFC_READ_TABLE and parses each
 * ';'-delimited WA line into a DataTable. It then serializes the table under the name VBAP and
 * returns the row count. The destination name comes from the caller, while progress goes to the
 * BackgroundWorker passed in at construction.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;

namespace SAP_NET_App
{
    class SalesOrderItemsVBAP : SAPConnectorInterface
    {
        RfcDestination rfcDestination;
        public BackgroundWorker bw;
        /// <summary>
        /// The Json writer is keyed by the NAME app setting, even when GetSalesOrderItems is given
        /// a different destination name.
        /// </summary>
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public SalesOrderItemsVBAP(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// VBAP RFC_READ_TABLE DOWNLOAD
        /// </summary>
        /// <param name="pb"></param>
        public int GetSalesOrderItems(CustomProgressBar pb, string destinationName, int pbSections)
        {
            // This count is what the method returns. It is 0 both for an empty result and when the
            // destination lookup yields null.
            int table_count = 0;
            // Reset clears the earlier schema and rows, so repeated calls do not collide on column
            // names. The twelve columns follow the FIELDS order used for parsing.
            dt.Reset();
            dt.Columns.Add("KMPMG");
            dt.Columns.Add("MATNR");
            dt.Columns.Add("MEINS");
            dt.Columns.Add("POSNR");
            dt.Columns.Add("PS_PSP_PNR");
            dt.Columns.Add("PSTYV");
            dt.Columns.Add("ROUTE");
            dt.Columns.Add("WERKS");
            dt.Columns.Add("VBELN");
            dt.Columns.Add("ARKTX");
            dt.Columns.Add("ABGRU");
            dt.Columns.Add("CUOBJ");
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction rfm = repo.CreateFunction("RFC_READ_TABLE");

                    rfm.SetValue("QUERY_TABLE", "VBAP");
                    rfm.SetValue("DELIMITER", ";");
                    rfm.SetValue("NO_DATA", "");

                    IRfcTable dlrdata = rfm.GetTable("FIELDS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "KMPMG");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "MATNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "MEINS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "POSNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PS_PSP_PNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "PSTYV");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "ROUTE");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "WERKS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "VBELN");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "ARKTX");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "ABGRU");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "CUOBJ");

                    IRfcTable tin = rfm.GetTable("OPTIONS");
                    tin.Append();
                    // One OPTIONS line holds the whole WHERE clause, so no trailing AND is needed.
                    // BETWEEN includes both bounds.
                    tin.SetValue("TEXT", "VBELN BETWEEN '0498000000' AND '0498999999'");

                    rfm.Invoke(rfcDestination);

                    IRfcTable dtin = rfm.GetTable("DATA");
                    int t = dtin.Count;
                    // prs spreads pbSections across the rows: 50 sections over 200 rows gives 0.25
                    // per row. It is 0 when nothing comes back, which avoids dividing by zero.
                    decimal prs = t > 0 ? pbSections / (decimal)t : 0;
                    decimal pcount = prs;
                    foreach (IRfcStructure iRfcStructure in dtin)
                    {
                        string current_salesOrder = iRfcStructure.GetValue("WA").ToString();
                        string[] stringArray = current_salesOrder.Split(';');
                        DataRow dr = dt.NewRow();
                        // Only KMPMG, MATNR, POSNR and ROUTE are trimmed. The other values keep
                        // whatever padding the server put into WA, so comparisons against them
                        // must allow for it.
                        dr["KMPMG"] = stringArray[0].ToString().Trim();
                        dr["MATNR"] = stringArray[1].ToString().Trim();
                        dr["MEINS"] = stringArray[2].ToString();
                        dr["POSNR"] = stringArray[3].ToString().Trim();
                        dr["PS_PSP_PNR"] = stringArray[4].ToString();
                        dr["PSTYV"] = stringArray[5].ToString();
                        dr["ROUTE"] = stringArray[6].ToString().Trim();
                        dr["WERKS"] = stringArray[7].ToString();
                        dr["VBELN"] = stringArray[8].ToString();
                        dr["ARKTX"] = stringArray[9].ToString();
                        dr["ABGRU"] = stringArray[10].ToString();
                        dr["CUOBJ"] = stringArray[11].ToString();
                        dt.Rows.Add(dr);
                        table_count++;
                        // Debug.WriteLine is compiled only into DEBUG builds, so release builds
                        // skip this per-row log.
                        System.Diagnostics.Debug.WriteLine("VBAP row: " + table_count);
                        bw.ReportProgress(Convert.ToInt32(pcount));
                        pcount += prs;
                    }

                    json.serialize(dt, "VBAP");
                }
            }
            catch(Exception ex)
            {
                // The exception is rewrapped with only its message, so the caller sees the text
                // but not the original exception type.
                throw new Exception("Get sales order items error: " + ex.Message);
            }

            return table_count;
        }

        public DataTable ReadFromFile(string salesOrder)
        {
            DataTable dt = new DataTable();
            return dt;
        }
    }
}
