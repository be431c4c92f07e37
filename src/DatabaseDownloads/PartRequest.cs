/*
 * Pulls rows of the ZPT_PART_REQT table from an SAP system through the generic RFC_READ_TABLE
 * function and loads them into a DataTable, reporting progress through a BackgroundWorker as each
 * row is added. Both public methods share one DataTable field and reset it on entry, so a table
 * returned earlier changes when either method runs again on the same instance. GetPartRequest
 * fetches 27 fields split on semicolons, hands the table to the Json helper and returns the row
 * count. GetPartRequestAll fetches a 10-field subset split on vertical bars into a 16-column table
 * and returns the table itself.
 */
using Newtonsoft.Json;
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SAP_NET_App.DatabaseDownloads
{
    /// <summary>
    /// Instances hold one worker and one result table, so two calls running at once on one instance
    /// would both write the same table.
    /// </summary>
    class PartRequest : SAPConnectorInterface
    {
        /// <summary>
        /// Set from the named destination at the start of each call and used only within that call.
        /// </summary>
        private RfcDestination rfcDestination;
        /// <summary>
        /// Receives one progress report per downloaded row; ReportProgress throws
        /// InvalidOperationException unless the worker's WorkerReportsProgress is true.
        /// </summary>
        public BackgroundWorker bw;

        /// <summary>
        /// Built from the NAME app setting; GetPartRequest passes its finished table to it along
        /// with the table name.
        /// </summary>
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);

        /// <summary>
        /// Shared result table: each method calls Reset, which drops all rows, columns and
        /// constraints, then adds the columns it needs.
        /// </summary>
        DataTable dt = new DataTable();

        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        /// <summary>
        /// Keeps the worker that both methods report progress to.
        /// </summary>
        public PartRequest(BackgroundWorker worker)
        {
            bw = worker;
        }

        //RFC_READ_TABLE
        public int GetPartRequest(CustomProgressBar pb, string destinationName, int pbSections)
        {
            // Row counter and return value; it stays 0 when the destination lookup gives null or
            // the query returns no rows.
            int i = 0;
            //Create Column Names
            dt.Reset();
            // Rows are filled by column name, so this column order only affects how the table is
            // laid out, not which value lands where.
            dt.Columns.Add("ARKTX");
            dt.Columns.Add("CONTA");
            dt.Columns.Add("DCHECK");
            dt.Columns.Add("DISASSEMBLE_CHECK");
            dt.Columns.Add("EBELN");
            dt.Columns.Add("GRDATE");
            dt.Columns.Add("HANDUN");
            dt.Columns.Add("KBAUS");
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
            dt.Columns.Add("SBDKZ");
            dt.Columns.Add("SR");
            dt.Columns.Add("STUF");
            dt.Columns.Add("TBDAT");
            dt.Columns.Add("TDDAT");
            dt.Columns.Add("VBELN");
            dt.Columns.Add("VBELN_D");
            dt.Columns.Add("VBELP");
            try
            {
                // A failure inside the lookup is caught below and rethrown with the table name in
                // the message.
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                // When no destination is returned the block is skipped, leaving an empty table
                // with its 27 columns and a return value of 0.
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;
                    IRfcFunction bapiEQUIGetList = rfcRepository.CreateFunction("RFC_READ_TABLE");

                    // RFC_READ_TABLE returns each row as one text line in the WA field, with the
                    // selected fields joined by DELIMITER; NO_DATA is left blank so the data rows
                    // are returned.
                    bapiEQUIGetList.SetValue("QUERY_TABLE", "ZPT_PART_REQT");
                    bapiEQUIGetList.SetValue("DELIMITER", ";");
                    bapiEQUIGetList.SetValue("NO_DATA", "");

                    // Each Append adds a row and makes it current, so the next SetValue names that
                    // row's field; the order of this list fixes the position of every value inside
                    // WA.
                    IRfcTable Fields = bapiEQUIGetList.GetTable("FIELDS");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "ARKTX");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "CONTA");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "DCHECK");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "DISASSEMBLE_CHECK");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "EBELN");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "GRDATE");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "HANDUN");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "KBAUS");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "LFDAT");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "LGORT");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "MANDT");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "MARK");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "MATNR");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "MENGE");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "PACKGRP");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "PDATE");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "PGI");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "PO_ITEM");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "POSNR");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "SBDKZ");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "SR");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "STUF");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "TBDAT");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "TDDAT");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "VBELN");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "VBELN_D");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "VBELP");

                    // Runs the call synchronously; communication or ABAP errors surface as
                    // exceptions and are rewrapped by the catch below.
                    bapiEQUIGetList.Invoke(rfcDestination);

                    IRfcTable items = bapiEQUIGetList.GetTable("DATA");

                    int ListCount = items.Count;
                    // Each row advances progress by pbSections divided by the row count, e.g.
                    // pbSections 10 and 3 rows give c = 3.333..., and Convert.ToInt32 rounds the
                    // running total to reports of 3, 7 and 10; the zero check avoids dividing by
                    // zero on an empty result.
                    decimal c = ListCount == 0 ? 0 : Convert.ToDecimal(pbSections) / Convert.ToDecimal(ListCount);
                    // Starts at one step rather than zero, so the first report already counts the
                    // first row.
                    decimal f = c;

                    foreach (IRfcStructure item in items)
                    {
                        string row = item.GetValue("WA").ToString();
                        // The split gives one entry per requested field, indexes 0 to 26 in FIELDS
                        // order; a line with fewer pieces throws IndexOutOfRangeException, which
                        // ends the load through the catch.
                        string[] rowFields = row.Split(new char[] { ';' });

                        DataRow dr;
                        dr = dt.NewRow();

                        // Some values are trimmed and others keep any surrounding spaces from the
                        // returned text.
                        dr["ARKTX"] = rowFields[0].ToString().Trim();
                        dr["CONTA"] = rowFields[1].ToString().Trim();
                        dr["DCHECK"] = rowFields[2].ToString().Trim();
                        dr["DISASSEMBLE_CHECK"] = rowFields[3].ToString();
                        dr["EBELN"] = rowFields[4].ToString().Trim();
                        dr["GRDATE"] = rowFields[5].ToString().Trim();
                        dr["HANDUN"] = rowFields[6].ToString().Trim();
                        dr["KBAUS"] = rowFields[7].ToString();
                        dr["LFDAT"] = rowFields[8].ToString();
                        dr["LGORT"] = rowFields[9].ToString();
                        dr["MANDT"] = rowFields[10].ToString();
                        dr["MARK"] = rowFields[11].ToString();
                        dr["MATNR"] = rowFields[12].ToString().Trim();
                        dr["MENGE"] = rowFields[13].ToString().Trim();
                        dr["PACKGRP"] = rowFields[14].ToString().Trim();
                        dr["PDATE"] = rowFields[15].ToString();
                        dr["PGI"] = rowFields[16].ToString().Trim();
                        dr["PO_ITEM"] = rowFields[17].ToString();
                        dr["POSNR"] = rowFields[18].ToString();
                        dr["SBDKZ"] = rowFields[19].ToString();
                        dr["SR"] = rowFields[20].ToString().Trim();
                        dr["STUF"] = rowFields[21].ToString().Trim();
                        dr["TBDAT"] = rowFields[22].ToString();
                        dr["TDDAT"] = rowFields[23].ToString();
                        dr["VBELN"] = rowFields[24].ToString();
                        dr["VBELN_D"] = rowFields[25].ToString().Trim();
                        dr["VBELP"] = rowFields[26].ToString();

                        dt.Rows.Add(dr);

                        i++;

                        // Reported after the row is added, so the last report reaches pbSections,
                        // give or take rounding.
                        bw.ReportProgress(Convert.ToInt32(f));
                        f += c;
                    }
                    // Reached only after every row is added, so a row failure leaves nothing
                    // passed to the Json helper; GetPartRequestAll does not do this step.
                    json.serialize(dt, "ZPT_PART_REQT");
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception carrying the original message prefixed with the
                // table name.
                throw new Exception("Get part request (ZPT_PART_REQT) error: " + ex.Message);
            }
            return i;
        }

        //RFC_READ_TABLE
        public DataTable GetPartRequestAll(CustomProgressBar pb, string destinationName, int pbSections)
        {
            //Create Column Names
            dt.Reset();
            // SR is typed int so the table compares and sorts it numerically; every other column
            // holds strings.
            dt.Columns.Add("SR",typeof(int));
            dt.Columns.Add("MATNR");
            dt.Columns.Add("ARKTX");
            dt.Columns.Add("MENGE");
            dt.Columns.Add("DCHECK");
            dt.Columns.Add("SBDKZ");
            dt.Columns.Add("VBELN_D");
            // STOCKTYPE, STOCKAVAIL, STOCKLOC, HU, STATUS and EXIDV2 are not filled by this
            // method, so new rows hold DBNull in them.
            dt.Columns.Add("STOCKTYPE");
            dt.Columns.Add("STOCKAVAIL");
            dt.Columns.Add("STOCKLOC");
            dt.Columns.Add("VBELN");
            dt.Columns.Add("POSNR");
            dt.Columns.Add("HU");
            dt.Columns.Add("STATUS");
            dt.Columns.Add("EXIDV2");
            dt.Columns.Add("EBELN");
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;
                    IRfcFunction bapiEQUIGetList = rfcRepository.CreateFunction("RFC_READ_TABLE");

                    bapiEQUIGetList.SetValue("QUERY_TABLE", "ZPT_PART_REQT");
                    // Uses a vertical bar instead of a semicolon; the split below must use the
                    // same character.
                    bapiEQUIGetList.SetValue("DELIMITER", "|");
                    bapiEQUIGetList.SetValue("NO_DATA", "");

                    // Only 10 fields are requested, and their order here, not the DataTable column
                    // order, sets the rowFields indexes, so VBELN is index 6 and VBELN_D index 8.
                    IRfcTable Fields = bapiEQUIGetList.GetTable("FIELDS");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "SR");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "MATNR"); 
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "ARKTX"); 
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "MENGE");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "DCHECK");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "SBDKZ");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "VBELN");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "POSNR");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "VBELN_D");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "EBELN");

                    bapiEQUIGetList.Invoke(rfcDestination);

                    IRfcTable items = bapiEQUIGetList.GetTable("DATA");

                    int ListCount = items.Count;
                    // Same progress step as in GetPartRequest: pbSections shared evenly across the
                    // returned rows, or 0 when none come back.
                    decimal c = ListCount == 0 ? 0 : Convert.ToDecimal(pbSections) / Convert.ToDecimal(ListCount);
                    decimal f = c;

                    foreach (IRfcStructure item in items)
                    {
                        string row = item.GetValue("WA").ToString();
                        string[] rowFields = row.Split(new char[] { '|' });

                        DataRow dr;
                        dr = dt.NewRow();

                        // int.Parse accepts surrounding spaces in the SR text but throws on an
                        // empty or non-numeric value, which aborts the whole load through the
                        // catch.
                        dr["SR"] = int.Parse(rowFields[0]);
                        dr["MATNR"] = rowFields[1].ToString().Trim();
                        dr["ARKTX"] = rowFields[2].ToString().Trim();
                        dr["MENGE"] = rowFields[3].ToString().Trim(); 
                        dr["DCHECK"] = rowFields[4].ToString().Trim();
                        dr["SBDKZ"] = rowFields[5].ToString().Trim();                        
                        dr["VBELN"] = rowFields[6].ToString().Trim();
                        dr["POSNR"] = rowFields[7].ToString().Trim();
                        dr["VBELN_D"] = rowFields[8].ToString().Trim();
                        dr["EBELN"] = rowFields[9].ToString().Trim();


                        dt.Rows.Add(dr);

                        // One report per row, with the running total rounded to a whole number.
                        bw.ReportProgress(Convert.ToInt32(f));
                        f += c;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get part requests (ZPT_PART_REQT) error: " + ex.Message);
            }
            // Sits after the try block, so this final report, percent 0 with a status message as
            // userState, is sent even when no destination was found.
            bw.ReportProgress(0, "Part Request table done!");
            // Returns the shared field itself, so a later call to either method on this instance
            // resets the table the caller holds.
            return dt;
        }
    }
}
