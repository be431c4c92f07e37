/*
 * Downloads every row of the ZTPT_PART_REQT table from SAP with the RFC_READ_TABLE function
 * module, rebuilds each row as a DataRow in a 26-column DataTable, and passes the finished table
 * to the Json helper under the table name. The caller supplies the BackgroundWorker at
 * construction, and GetPartRequest reports progress through it after each row, so the method is
 * meant to run on that worker's thread. Three lists must stay in the same order: the DataTable
 * columns, the FIELDS list sent to SAP, and the split-index mapping. Each returned row arrives as
 * one delimited string and is taken apart by position, not by name.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;

namespace SAP_NET_App
{
    class MPartRequest : SAPConnectorInterface
    {
        /// <summary>
        /// Assigned anew from the destination name on every GetPartRequest call and used only
        /// within that call.
        /// </summary>
        RfcDestination rfcDestination = null;
        public BackgroundWorker bw;
        /// <summary>
        /// Built once per instance from the AppSettings "NAME" value; GetPartRequest hands it the
        /// filled table through serialize.
        /// </summary>
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Reused across calls, which is why GetPartRequest resets it before adding columns.
        /// </summary>
        DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        /// <summary>
        /// The worker must have WorkerReportsProgress enabled, because
        /// BackgroundWorker.ReportProgress throws InvalidOperationException otherwise and this
        /// class calls it for every row.
        /// </summary>
        public MPartRequest(BackgroundWorker worker)
        {
            bw = worker;
        }// main constructor

        /// <summary>
        /// Returns the number of rows read. It returns 0 when the destination lookup gives null,
        /// and in that case nothing is serialized. pbSections is the part of the progress range
        /// this download fills; pb is not read here.
        /// </summary>
        public Int32 GetPartRequest(CustomProgressBar pb, String destinationName, Int32 pbSections)
        {
            Int32 x = 0;
            // Reset drops both the rows and the columns of an earlier call. Clear would keep the
            // columns, and the Adds below would then throw on duplicate column names.
            dt.Reset();
            dt.Columns.Add("ARKTX");
            dt.Columns.Add("DEFECT");
            dt.Columns.Add("EBELN");
            dt.Columns.Add("ECO");
            dt.Columns.Add("GRDATE");
            dt.Columns.Add("LFDAT");
            dt.Columns.Add("LGORT");
            dt.Columns.Add("MANDT");
            dt.Columns.Add("MARK");
            dt.Columns.Add("MATNR");
            dt.Columns.Add("MENGE");
            dt.Columns.Add("PACKGRP");
            dt.Columns.Add("PDATE");
            dt.Columns.Add("PGI");
            dt.Columns.Add("PO_ITEM");
            dt.Columns.Add("POSNR");
            dt.Columns.Add("REQUSR");
            dt.Columns.Add("ROOTC");
            dt.Columns.Add("SR");
            dt.Columns.Add("SUBSYS");
            dt.Columns.Add("TBDAT");
            dt.Columns.Add("TDDAT");
            dt.Columns.Add("VBELN");
            dt.Columns.Add("VBELN_D");
            dt.Columns.Add("VBELP");
            dt.Columns.Add("WERKS");
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcrepo = rfcDestination.Repository;
                    IRfcFunction rfcFunction = rfcrepo.CreateFunction("RFC_READ_TABLE");
                    rfcFunction.SetValue("QUERY_TABLE", "ZTPT_PART_REQT");
                    // RFC_READ_TABLE joins the requested fields with this delimiter into the WA
                    // field of each DATA row. Leaving NO_DATA empty makes it return the rows
                    // themselves and not just field descriptions.
                    rfcFunction.SetValue("DELIMITER", ";");
                    rfcFunction.SetValue("NO_DATA", "");
                    IRfcTable fields = rfcFunction.GetTable("FIELDS");
                    // Each Append adds a blank row and makes it current, so the following SetValue
                    // fills that row. No OPTIONS row is set, so the whole table is read.
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ARKTX");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "DEFECT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "EBELN");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ECO");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "GRDATE");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "LFDAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "LGORT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MANDT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MARK");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MENGE");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PACKGRP");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PDATE");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PGI");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PO_ITEM");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "POSNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "REQUSR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ROOTC");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "SR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "SUBSYS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "TBDAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "TDDAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELN");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELN_D");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELP");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "WERKS");
                    // The FIELDS table must be complete before Invoke, because the request sent to
                    // SAP is built from it at this point.
                    rfcFunction.Invoke(rfcDestination);
                    IRfcTable materialTable = rfcFunction.GetTable("DATA");
                    Int32 y = materialTable.Count;
                    // Spreads pbSections evenly over the rows: 50 sections and 200 rows give 0.25
                    // per row. With no rows the step is 0, which avoids a division by zero.
                    decimal pbStep = y > 0 ? (decimal)pbSections / y : 0;
                    // Starts at one step so that the first report already counts the first row;
                    // after the last row the reported value reaches pbSections.
                    decimal pbValue = pbStep;
                    foreach (IRfcStructure line in materialTable)
                    {
                        String tempLine = line.GetValue("WA").ToString();
                        String[] splitLine = tempLine.Split(';');
                        DataRow dr = dt.NewRow();
                        // Parts are read by position, matching the FIELDS order above. Only some
                        // values are trimmed of the padding SAP adds; the rest keep their trailing
                        // spaces.
                        dr["ARKTX"] = splitLine[0].ToString().Trim();
                        dr["DEFECT"] = splitLine[1].ToString().Trim();
                        dr["EBELN"] = splitLine[2].ToString().Trim();
                        dr["ECO"] = splitLine[3].ToString().Trim();
                        dr["GRDATE"] = splitLine[4].ToString();
                        dr["LFDAT"] = splitLine[5].ToString();
                        dr["LGORT"] = splitLine[6].ToString();
                        dr["MANDT"] = splitLine[7].ToString();
                        dr["MARK"] = splitLine[8].ToString();
                        dr["MATNR"] = splitLine[9].ToString().Trim();
                        dr["MENGE"] = splitLine[10].ToString().Trim();
                        dr["PACKGRP"] = splitLine[11].ToString().Trim();
                        dr["PDATE"] = splitLine[12].ToString();
                        dr["PGI"] = splitLine[13].ToString();
                        dr["PO_ITEM"] = splitLine[14].ToString();
                        dr["POSNR"] = splitLine[15].ToString();
                        dr["REQUSR"] = splitLine[16].ToString().Trim();
                        dr["ROOTC"] = splitLine[17].ToString().Trim();
                        dr["SR"] = splitLine[18].ToString().Trim();
                        dr["SUBSYS"] = splitLine[19].ToString().Trim();
                        dr["TBDAT"] = splitLine[20].ToString();
                        dr["TDDAT"] = splitLine[21].ToString();
                        dr["VBELN"] = splitLine[22].ToString();
                        dr["VBELN_D"] = splitLine[23].ToString().Trim();
                        dr["VBELP"] = splitLine[24].ToString();
                        dr["WERKS"] = splitLine[25].ToString();
                        dt.Rows.Add(dr);
                        x++;
                        Debug.WriteLine("ZTPT_PART_REQT row: " + x.ToString());
                        // Convert.ToInt32 rounds a decimal to the nearest integer, and exact
                        // halves go to the even neighbour. With a step of 0.25 the reports run 0,
                        // 0, 1, 1, 1, 2 and so on, ending at 50 after 200 rows.
                        bw.ReportProgress(Convert.ToInt32(pbValue));
                        pbValue += pbStep;
                    }
                    // Serialization happens only after the last row, so a failure midway leaves
                    // nothing written by this call.
                    json.serialize(dt, "ZTPT_PART_REQT");
                }
            }
            catch (Exception ex)
            {
                // Every failure, from SAP or from parsing, is rethrown as a plain Exception that
                // keeps only the message, with this table name as a prefix.
                throw new Exception("Get M.-Part Request (ZTPT_PART_REQT) error: " + ex.Message);
            }
            return x;
        }// GetPartRequest
    }// MPartRequest
}// SAP_NET_App
