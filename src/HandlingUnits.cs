/*
 * Reads handling-unit data from an SAP system through the RFC_READ_TABLE remote function and turns
 * the semicolon-delimited result lines into DataTable rows. The sales-order path reads VEPO rows
 * by SONUM prefix. For each of those rows it makes a second VEKP read by VENUM, which adds EXIDV,
 * STATUS and EXIDV2 to the row. Two bulk paths read VEKP and VEPO with fixed filters, report
 * progress to the BackgroundWorker once per row and then pass the filled table to the Json helper.
 * Each method resolves the destination by name itself and reuses one table field that it resets on
 * entry.
 */
using SAP.Middleware.Connector;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;

namespace SAP_NET_App
{
    class HandlingUnits : SAPConnectorInterface
    {
        /// <summary>
        /// Overwritten by every method before use, including by GetHandlingUnitByIntHUID inside the
        /// sales-order loop; the loop already holds its DATA table, so the reassignment does not
        /// change the rows being iterated.
        /// </summary>
        private RfcDestination rfcDestination;
        /// <summary>
        /// Receives per-row progress from the two bulk methods; BackgroundWorker.ReportProgress
        /// throws InvalidOperationException unless the worker's WorkerReportsProgress is true.
        /// </summary>
        public BackgroundWorker bw;
        /// <summary>
        /// Receives the VEKP and VEPO tables from the bulk methods; the sales-order path never
        /// calls it.
        /// </summary>
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Filled by GetAllHandlingUnitContentSince2020, while dt2 belongs to
        /// GetAllHandlingUnitSince2020 and dtS to GetHandlingUnitBySalesOrder; each is reset on
        /// entry, so a table a caller received earlier from this instance is emptied and rebuilt by
        /// the next call of the same method.
        /// </summary>
        private DataTable dt = new DataTable();
        private DataTable dt2 = new DataTable();
        private DataTable dtS = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        /// <summary>
        /// The worker is only stored; the sales-order methods never touch it, while the bulk
        /// methods call ReportProgress on it for every row.
        /// </summary>
        public HandlingUnits(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Returns VEPO rows whose SONUM starts with '0' followed by salesOrder, each enriched with
        /// EXIDV (stored as EXTID), STATUS and EXIDV2 from VEKP; the result is the dtS field
        /// itself, and one extra RFC round trip is made per row.
        /// </summary>
        public DataTable GetHandlingUnitBySalesOrder(string destinationName, string salesOrder)
        {
            int i = 0;

            // Reset drops both rows and columns, so the schema is re-added on every call; without
            // it the Columns.Add calls would throw DuplicateNameException on a second call.
            dtS.Reset();
            List<string> rowM = new List<string>();
            dtS.Columns.Add("VENUM");
            dtS.Columns.Add("EXTID");
            dtS.Columns.Add("STATUS");
            dtS.Columns.Add("EXIDV2");
            dtS.Columns.Add("VEPOS");
            dtS.Columns.Add("VBELN");
            dtS.Columns.Add("POSNR");
            dtS.Columns.Add("VEMNG");
            dtS.Columns.Add("MATNR");
            dtS.Columns.Add("LGORT");
            dtS.Columns.Add("SOBKZ");
            dtS.Columns.Add("SONUM");
            dtS.Columns.Add("SERAIL");
            
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepo = rfcDestination.Repository;
                    // RFC_READ_TABLE returns each selected record as one text line in the WA field
                    // of its DATA table, with the requested fields in FIELDS order separated by
                    // DELIMITER.
                    IRfcFunction rfcGetDataFromTable = rfcRepo.CreateFunction("RFC_READ_TABLE");
                    rfcGetDataFromTable.SetValue("QUERY_TABLE", "VEPO");
                    rfcGetDataFromTable.SetValue("DELIMITER", ";");
                    // A blank NO_DATA asks for the rows themselves and not only the field
                    // descriptions.
                    rfcGetDataFromTable.SetValue("NO_DATA", "");

                    // The append order fixes the positions read from rowArray below: VENUM is
                    // index 0, VEPOS 1, up to SERAIL at 9, so reordering or inserting a field
                    // means renumbering those indexes.
                    IRfcTable createFields = rfcGetDataFromTable.GetTable("FIELDS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VENUM");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VEPOS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VBELN");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "POSNR");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VEMNG");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "MATNR");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "LGORT");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "SOBKZ");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "SONUM");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "SERAIL");


                    IRfcTable criteriaOptions = rfcGetDataFromTable.GetTable("OPTIONS");
                    criteriaOptions.Append();
                    // Single quotes are doubled so the value stays inside the ABAP literal, and
                    // null becomes empty; for salesOrder "12345" the clause is SONUM LIKE
                    // '012345%', and for null it is SONUM LIKE '0%'.
                    criteriaOptions.SetValue("TEXT", "SONUM LIKE '0" + (salesOrder ?? "").Replace("'", "''") + "%'");

                    rfcGetDataFromTable.Invoke(rfcDestination);

                    IRfcTable data = rfcGetDataFromTable.GetTable("DATA");

                    // An empty DATA leaves dtS with its columns and no rows.
                    foreach (IRfcStructure row in data)
                    {
                        string createRowData = row.GetValue("WA").ToString();

                        string[] rowArray = createRowData.Split(';');

                        DataRow workRow = dtS.NewRow();
                        workRow["VENUM"] = rowArray[0].ToString().Trim();
                        // One VEKP read per VEPO row; the list holds four values per matched VEKP
                        // row, and only the first match's EXIDV, STATUS and EXIDV2 are used.
                        rowM = GetHandlingUnitByIntHUID(destinationName, rowArray[0].ToString().Trim());
                        // If the VEKP read matched nothing, the list is empty and this index
                        // throws ArgumentOutOfRangeException, which the catch below wraps, so the
                        // whole call fails and no table is returned.
                        workRow["EXTID"] = rowM[1];
                        workRow["STATUS"] = rowM[2];
                        workRow["EXIDV2"] = rowM[3];
                        workRow["VEPOS"] = rowArray[1].ToString().Trim();
                        // VBELN, SOBKZ, SONUM and SERAIL are stored untrimmed and keep any padding
                        // the fixed-width WA line carries.
                        workRow["VBELN"] = rowArray[2].ToString();
                        workRow["POSNR"] = rowArray[3].ToString().Trim();
                        workRow["VEMNG"] = rowArray[4].ToString().Trim();
                        workRow["MATNR"] = rowArray[5].ToString().Trim();
                        workRow["LGORT"] = rowArray[6].ToString().Trim();
                        workRow["SOBKZ"] = rowArray[7].ToString();
                        workRow["SONUM"] = rowArray[8].ToString();
                        workRow["SERAIL"] = rowArray[9].ToString();
                        dtS.Rows.Add(workRow);
                        i++;
                        Debug.WriteLine("VEPO row: " + i.ToString());
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Every failure, whether from the RFC call, a short line or a missing VEKP match,
                // reaches the caller as a plain Exception carrying only the original message.
                throw new Exception("Get sales order items error: " + ex.Message);
            }
            return dtS;
        }

        /// <summary>
        /// Reads VEKP for one VENUM and returns VENUM, EXIDV, STATUS and EXIDV2 as a flat list in
        /// that order; several matches add four entries each, and no match or a null destination
        /// gives an empty list.
        /// </summary>
        public List<string> GetHandlingUnitByIntHUID(string destinationName, string huid)
        {
            string venum = "";
            string exidv = "";
            string status = "";
            string exidv2 = "";
            List<string> row = new List<string>();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepo = rfcDestination.Repository;
                    IRfcFunction rfcGetDataFromTable = rfcRepo.CreateFunction("RFC_READ_TABLE");
                    rfcGetDataFromTable.SetValue("QUERY_TABLE", "VEKP");
                    rfcGetDataFromTable.SetValue("DELIMITER", ";");
                    rfcGetDataFromTable.SetValue("NO_DATA", "");

                    IRfcTable createFields = rfcGetDataFromTable.GetTable("FIELDS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VENUM");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "EXIDV");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "STATUS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "EXIDV2");

                    IRfcTable criteriaOptions = rfcGetDataFromTable.GetTable("OPTIONS");
                    criteriaOptions.Append();
                    // Quotes are doubled and null is treated as empty, so huid "0000012345" yields
                    // VENUM EQ '0000012345', an exact match.
                    criteriaOptions.SetValue("TEXT", "VENUM EQ '" + (huid ?? "").Replace("'", "''") + "'");

                    rfcGetDataFromTable.Invoke(rfcDestination);

                    IRfcTable data = rfcGetDataFromTable.GetTable("DATA");

                    foreach (IRfcStructure r in data)
                    {
                        string createRowData = r.GetValue("WA").ToString();

                        string[] rowArray = createRowData.Split(';');
                        // Indexes follow the FIELDS order above: VENUM, EXIDV, STATUS, EXIDV2.
                        venum = rowArray[0].ToString().Trim(); //huid
                        exidv = rowArray[1].ToString().Trim(); //sapHU(ID)
                        status = rowArray[2].ToString().Trim();
                        exidv2 = rowArray[3].ToString().Trim();
                        row.Add(venum);
                        row.Add(exidv);
                        row.Add(status);
                        row.Add(exidv2);

                        Debug.WriteLine("HU: " + venum + "/" + exidv + "/" + status + "/" + exidv2);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get sales order items error: " + ex.Message);
            }
            return row;
        }

        /// <summary>
        /// Reads VEKP rows matching the fixed EXIDV and WERKS filters into dt2, reports progress
        /// once per row, passes dt2 to json under the name "VEKP" and returns the number of rows
        /// read, or 0 when the destination is null.
        /// </summary>
        public int GetAllHandlingUnitSince2020(CustomProgressBar pb, string destinationName, int pbSections)
        {            
            int i = 0;

            // Reset clears rows and columns, so the four columns can be added again without a
            // duplicate-name error.
            dt2.Reset();
            dt2.Columns.Add("VENUM");
            dt2.Columns.Add("EXIDV");
            dt2.Columns.Add("VSTEL");
            dt2.Columns.Add("VHILM");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepo = rfcDestination.Repository;
                    IRfcFunction rfcGetDataFromTable = rfcRepo.CreateFunction("RFC_READ_TABLE");
                    rfcGetDataFromTable.SetValue("QUERY_TABLE", "VEKP");
                    rfcGetDataFromTable.SetValue("DELIMITER", ";");
                    rfcGetDataFromTable.SetValue("NO_DATA", "");

                    IRfcTable createFields = rfcGetDataFromTable.GetTable("FIELDS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VENUM");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "EXIDV");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VSTEL");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VHILM");

                    IRfcTable criteriaOptions = rfcGetDataFromTable.GetTable("OPTIONS");
                    criteriaOptions.Append();
                    // The WHERE clause spans two OPTIONS lines; the trailing AND on the first line
                    // joins it to the WERKS test on the second, and both conditions must hold.
                    criteriaOptions.SetValue("TEXT", "(EXIDV > '000000000070000005*') AND ");
                    criteriaOptions.Append();
                    criteriaOptions.SetValue("TEXT", "(WERKS EQ '5451')");

                    rfcGetDataFromTable.Invoke(rfcDestination);

                    IRfcTable data = rfcGetDataFromTable.GetTable("DATA");
                    int allRecords = data.Count;
                    
                    // x is the share of pbSections each row stands for, and the guard avoids
                    // dividing by zero on an empty DATA; with pbSections 100 and 400 rows, x is
                    // 0.25, rows 1 to 4 report 0, 0, 1, 1 (Convert.ToInt32 rounds halves to even)
                    // and the last row reports 100.
                    decimal x = allRecords > 0 ? (decimal)pbSections / allRecords : 0;
                    decimal y = x;

                    foreach (IRfcStructure row in data)
                    {
                        string createRowData = row.GetValue("WA").ToString();

                        string[] rowArray = createRowData.Split(';');

                        DataRow workRow = dt2.NewRow();
                        workRow["VENUM"] = rowArray[0].ToString().Trim();
                        workRow["EXIDV"] = rowArray[1].ToString().Trim();
                        workRow["VSTEL"] = rowArray[2].ToString();
                        workRow["VHILM"] = rowArray[3].ToString().Trim();
                        dt2.Rows.Add(workRow);
                        i++;
                        Debug.WriteLine("VEPO row: " + i.ToString());
                        // Progress is sent before y grows, so row k reports k times x, rounded,
                        // and the final report equals pbSections.
                        bw.ReportProgress(Convert.ToInt32(y));
                        y = y + x;
                    }
                    // Reached only after every row is in dt2; a null destination or any exception
                    // in the loop skips it.
                    json.serialize(dt2, "VEKP");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get sales order items error: " + ex.Message);
            }
            // Equals dt2.Rows.Count at this point.
            return i;
        }

        /// <summary>
        /// Same flow as GetAllHandlingUnitSince2020 applied to VEPO: fills dt, reports progress per
        /// row, passes dt to json under "VEPO" and returns the row count.
        /// </summary>
        public int GetAllHandlingUnitContentSince2020(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int i = 0;

            dt.Reset();
            dt.Columns.Add("VENUM");
            dt.Columns.Add("VEPOS");
            dt.Columns.Add("VBELN");
            dt.Columns.Add("POSNR");
            dt.Columns.Add("VEMNG");
            dt.Columns.Add("MATNR");
            dt.Columns.Add("LGORT");
            dt.Columns.Add("SOBKZ");
            dt.Columns.Add("SONUM");
            dt.Columns.Add("SERAIL");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepo = rfcDestination.Repository;
                    IRfcFunction rfcGetDataFromTable = rfcRepo.CreateFunction("RFC_READ_TABLE");
                    rfcGetDataFromTable.SetValue("QUERY_TABLE", "VEPO");
                    rfcGetDataFromTable.SetValue("DELIMITER", ";");
                    rfcGetDataFromTable.SetValue("NO_DATA", "");

                    IRfcTable createFields = rfcGetDataFromTable.GetTable("FIELDS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VENUM");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VEPOS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VBELN");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "POSNR");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "VEMNG");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "MATNR");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "LGORT");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "SOBKZ");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "SONUM");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "SERAIL");

                    IRfcTable criteriaOptions = rfcGetDataFromTable.GetTable("OPTIONS");
                    criteriaOptions.Append();
                    // Two OPTIONS lines joined by the trailing AND, filtering on VENUM and WERKS
                    // together.
                    criteriaOptions.SetValue("TEXT", "(VENUM > '0001712100') AND ");
                    criteriaOptions.Append();
                    criteriaOptions.SetValue("TEXT", "(WERKS EQ '5451')");

                    rfcGetDataFromTable.Invoke(rfcDestination);

                    IRfcTable data = rfcGetDataFromTable.GetTable("DATA");
                    int allRecords = data.Count;

                    decimal x = allRecords > 0 ? (decimal)pbSections / allRecords : 0;
                    decimal y = x;

                    foreach (IRfcStructure row in data)
                    {
                        string createRowData = row.GetValue("WA").ToString();

                        string[] rowArray = createRowData.Split(';');

                        DataRow workRow = dt.NewRow();
                        workRow["VENUM"] = rowArray[0].ToString().Trim();
                        workRow["VEPOS"] = rowArray[1].ToString().Trim();
                        workRow["VBELN"] = rowArray[2].ToString();
                        workRow["POSNR"] = rowArray[3].ToString().Trim();
                        // VEMNG and MATNR are stored untrimmed here, unlike in the sales-order
                        // table, so the same item can differ in padding between dt and dtS.
                        workRow["VEMNG"] = rowArray[4].ToString();
                        workRow["MATNR"] = rowArray[5].ToString();
                        workRow["LGORT"] = rowArray[6].ToString().Trim();
                        workRow["SOBKZ"] = rowArray[7].ToString();
                        workRow["SONUM"] = rowArray[8].ToString();
                        workRow["SERAIL"] = rowArray[9].ToString();
                        dt.Rows.Add(workRow);
                        i++;
                        Debug.WriteLine("VEPO row: " + i.ToString());
                        bw.ReportProgress(Convert.ToInt32(y));
                        y = y + x;
                    }
                    // Runs after the loop completes, so json receives the full table or nothing.
                    json.serialize(dt, "VEPO");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get sales order items error: " + ex.Message);
            }
            return i;
        }
    }
}
