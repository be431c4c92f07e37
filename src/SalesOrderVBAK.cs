/*
 * Reads VBAK header fields through RFC_READ_TABLE, always limited to the same VBELN range.
 * GetSalesOrders parses seven fields into dt and serializes them as VBAK. The GetSalesOrderList
 * overload with a progress bar does the same and also returns the VBELN values. The parameterless
 * overload asks only for VBELN and returns the list without serializing or reporting progress. All
 * three reset the one dt field, so whichever ran last decides its columns.
 */
using SAP.Middleware.Connector;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Windows.Forms;

namespace SAP_NET_App
{
    class SalesOrderVBAK : SAPConnectorInterface
    {
        RfcDestination rfcDestination;
        public BackgroundWorker bw;
        /// <summary>
        /// Both GetSalesOrderList overloads use this field. GetSalesOrders takes its own
        /// destinationName parameter, which hides this field inside that method.
        /// </summary>
        string destinationName = ConfigurationManager.AppSettings["NAME"];
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public SalesOrderVBAK(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// VBAK RFC READ TABLE DOWNLOAD
        /// </summary>
        /// <param name="pb"></param>
        public void GetSalesOrders(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int table_count = 0;
            // Rebuilding the columns after Reset lets the shared dt be reused after a list method
            // changed its schema.
            dt.Reset();
            dt.Columns.Add("VBELN");
            dt.Columns.Add("VKORG");
            dt.Columns.Add("AUDAT");
            dt.Columns.Add("BSTDK");
            dt.Columns.Add("BSTNK");
            dt.Columns.Add("KUNNR");
            dt.Columns.Add("VSBED");
            try
            {
                // This lookup uses the destinationName argument, not the configured field.
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction rfm = repo.CreateFunction("RFC_READ_TABLE");

                    rfm.SetValue("QUERY_TABLE", "VBAK");
                    rfm.SetValue("DELIMITER", ";");
                    rfm.SetValue("NO_DATA", "");

                    IRfcTable dlrdata = rfm.GetTable("FIELDS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "VBELN");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "VKORG");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "AUDAT");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "BSTDK");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "BSTNK");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "KUNNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "VSBED");

                    IRfcTable tin = rfm.GetTable("OPTIONS");
                    tin.Append();
                    // Same single-line WHERE clause as both list methods, so all three read the
                    // same set of documents.
                    tin.SetValue("TEXT", "VBELN BETWEEN '0498000000' AND '0498999999'");

                    rfm.Invoke(rfcDestination);

                    IRfcTable dtin = rfm.GetTable("DATA");
                    int t = dtin.Count;
                    // Worked step: 10 sections over 4 rows gives 2.5 per row, reported as 2, 5, 8,
                    // 10, since Convert.ToInt32 rounds halves to even.
                    decimal prs = t > 0 ? pbSections / (decimal)t : 0;
                    decimal pcount = prs;
                    foreach (IRfcStructure iRfcStructure in dtin)
                    {
                        string current_salesOrder = iRfcStructure.GetValue("WA").ToString();
                        string[] stringArray = current_salesOrder.Split(';');
                        DataRow dr = dt.NewRow();
                        // Only BSTDK is trimmed; the other six values are stored exactly as split
                        // from WA.
                        dr["VBELN"] = stringArray[0].ToString();
                        dr["VKORG"] = stringArray[1].ToString();
                        dr["AUDAT"] = stringArray[2].ToString();
                        dr["BSTDK"] = stringArray[3].ToString().Trim();
                        dr["BSTNK"] = stringArray[4].ToString();
                        dr["KUNNR"] = stringArray[5].ToString();
                        dr["VSBED"] = stringArray[6].ToString();
                        dt.Rows.Add(dr);
                        table_count++;
                        System.Diagnostics.Debug.WriteLine("VBAK row: " + table_count);
                        bw.ReportProgress(Convert.ToInt32(pcount));
                        pcount += prs;
                    }

                    // Serialized under VBAK, the same key the progress-bar list overload uses.
                    json.serialize(dt, "VBAK");
                }
            }
            catch(Exception ex)
            {
                throw new Exception("Get sales orders error: " + ex.Message);
            }
        }

        /// <summary>
        /// Requests the same seven fields as GetSalesOrders, fills dt and serializes it. It also
        /// returns each row's VBELN in the order the rows arrive.
        /// </summary>
        public List<string> GetSalesOrderList(CustomProgressBar pb, int pbSections)
        {
            List<string> list = new List<string>();
            list.Clear();
            int table_count = 0;
            dt.Reset();
            dt.Columns.Add("VBELN");
            dt.Columns.Add("VKORG");
            dt.Columns.Add("AUDAT");
            dt.Columns.Add("BSTDK");
            dt.Columns.Add("BSTNK");
            dt.Columns.Add("KUNNR");
            dt.Columns.Add("VSBED");
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction rfm = repo.CreateFunction("RFC_READ_TABLE");

                    rfm.SetValue("QUERY_TABLE", "VBAK");
                    rfm.SetValue("DELIMITER", ";");
                    rfm.SetValue("NO_DATA", "");
                    
                    IRfcTable dlrdata = rfm.GetTable("FIELDS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "VBELN");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "VKORG");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "AUDAT");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "BSTDK");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "BSTNK");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "KUNNR");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "VSBED");

                    IRfcTable tin = rfm.GetTable("OPTIONS");
                    tin.Append();
                    tin.SetValue("TEXT", "VBELN BETWEEN '0498000000' AND '0498999999'");

                    rfm.Invoke(rfcDestination);

                    IRfcTable dtin = rfm.GetTable("DATA");
                    int t = dtin.Count;
                    decimal prs = t > 0 ? pbSections / (decimal)t : 0;
                    decimal pcount = prs;
                    foreach (IRfcStructure iRfcStructure in dtin)
                    {
                        string current_salesOrder = iRfcStructure.GetValue("WA").ToString();
                        string[] stringArray = current_salesOrder.Split(';');
                        table_count++;
                        // Index 0 is VBELN because VBELN is the first FIELDS entry.
                        list.Add(stringArray[0].ToString());
                        // The whole split array becomes the row's values by position, without
                        // trimming. A line with fewer than seven parts leaves the remaining
                        // columns at their default. One with more than seven throws
                        // ArgumentException, which the catch rewraps.
                        dt.Rows.Add(stringArray);
                        System.Diagnostics.Debug.WriteLine("VBAK row: " + table_count);
                        bw.ReportProgress(Convert.ToInt32(pcount));
                        pcount += prs;
                    }

                    json.serialize(dt, "VBAK");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get sales orders error: " + ex.Message);
            }

            return list;
        }

        /// <summary>
        /// Requests only VBELN, reports no progress and serializes nothing. It still resets dt to a
        /// single VBELN column, though it adds no rows to it.
        /// </summary>
        public List<string> GetSalesOrderList()
        {
            List<string> list = new List<string>();
            list.Clear();
            dt.Reset();
            dt.Columns.Add("VBELN");
            try
            {
                // Uses the configured destination; a null lookup returns an empty list instead of
                // throwing.
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction rfm = repo.CreateFunction("RFC_READ_TABLE");

                    rfm.SetValue("QUERY_TABLE", "VBAK");
                    rfm.SetValue("DELIMITER", ";");
                    rfm.SetValue("NO_DATA", "");

                    IRfcTable dlrdata = rfm.GetTable("FIELDS");
                    dlrdata.Append();
                    dlrdata.SetValue("FIELDNAME", "VBELN");

                    IRfcTable tin = rfm.GetTable("OPTIONS");
                    tin.Append();
                    tin.SetValue("TEXT", "VBELN BETWEEN '0498000000' AND '0498999999'");

                    rfm.Invoke(rfcDestination);

                    IRfcTable dtin = rfm.GetTable("DATA");
                    foreach (IRfcStructure iRfcStructure in dtin)
                    {
                        string current_salesOrder = iRfcStructure.GetValue("WA").ToString();
                        string[] stringArray = current_salesOrder.Split(';');
                        // With one requested field, the WA line holds just VBELN, so index 0 is
                        // the whole value, untrimmed.
                        list.Add(stringArray[0].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the remote call, reaches the caller as a new Exception
                // that carries only the original message.
                throw new Exception("Get sales orders error: " + ex.Message);
            }

            return list;
        }
    }
}
