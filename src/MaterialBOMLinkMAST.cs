/*
 * Reads MAST rows with fixed MATNR, WERKS and STLAN filters through RFC_READ_TABLE into a
 * four-column DataTable, reporting progress to a BackgroundWorker once per row. GetMaterialBOMLink
 * uses a destination name given by the caller, passes the table to the Json helper and returns the
 * row count. GetMaterialBOMLinkAsDataTable uses the name from AppSettings "NAME" and returns the
 * table itself without serializing. Both methods fill and reset the same dt field.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;

namespace SAP_NET_App
{
    class MaterialBOMLinkMAST : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        /// <summary>
        /// Read only by GetMaterialBOMLinkAsDataTable; GetMaterialBOMLink's parameter of the same
        /// name hides it.
        /// </summary>
        private string destinationName = ConfigurationManager.AppSettings["NAME"];
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Shared by both methods and reset on each call, so a table returned by
        /// GetMaterialBOMLinkAsDataTable is emptied by the next call of either method.
        /// </summary>
        private DataTable dt = new DataTable();

        /// <summary>
        /// Leaves bw null; both methods call bw.ReportProgress for each returned row, so with this
        /// constructor any non-empty read throws NullReferenceException, which the catch wraps.
        /// </summary>
        public MaterialBOMLinkMAST()
        {

        }
        public MaterialBOMLinkMAST(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Fills dt from MAST, reports progress per row, hands dt to json under "MAST" and returns
        /// the row count, or 0 when the destination is null; pb is not read.
        /// </summary>
        public int GetMaterialBOMLink(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int i = 0;

            dt.Reset();
            dt.Columns.Add("MATNR");
            dt.Columns.Add("WERKS");
            dt.Columns.Add("STLAN");
            dt.Columns.Add("STLNR");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepo = rfcDestination.Repository;
                    IRfcFunction rfcGetDataFromTable = rfcRepo.CreateFunction("RFC_READ_TABLE");
                    rfcGetDataFromTable.SetValue("QUERY_TABLE", "MAST");
                    rfcGetDataFromTable.SetValue("DELIMITER", ";");
                    rfcGetDataFromTable.SetValue("NO_DATA", "");

                    // The append order fixes rowArray indexes: MATNR 0, WERKS 1, STLAN 2, STLNR 3.
                    IRfcTable createFields = rfcGetDataFromTable.GetTable("FIELDS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "MATNR");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "WERKS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "STLAN");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "STLNR");

                    IRfcTable criteriaOptions = rfcGetDataFromTable.GetTable("OPTIONS");
                    criteriaOptions.Append();
                    // The whole condition fits in a single OPTIONS TEXT line of 72 characters, so
                    // no continuation line is needed.
                    criteriaOptions.SetValue("TEXT", "MATNR LIKE 'VC%' AND WERKS EQ '545V' AND STLAN EQ '1'");

                    rfcGetDataFromTable.Invoke(rfcDestination);

                    IRfcTable data = rfcGetDataFromTable.GetTable("DATA");
                    int allRecords = data.Count;
                    // Guarded against an empty DATA; with pbSections 20 and 40 rows, x is 0.5 and
                    // the fortieth row reports 20.
                    decimal x = allRecords > 0 ? (decimal)pbSections / allRecords : 0;
                    decimal y = x;

                    foreach (IRfcStructure row in data)
                    {
                        string createRowData = row.GetValue("WA").ToString();

                        string[] rowArray = createRowData.Split(';');

                        DataRow workRow = dt.NewRow();
                        workRow["MATNR"] = rowArray[0].ToString().Trim();
                        // Only MATNR is trimmed; WERKS, STLAN and STLNR keep any padding from the
                        // WA line.
                        workRow["WERKS"] = rowArray[1].ToString();
                        workRow["STLAN"] = rowArray[2].ToString();
                        workRow["STLNR"] = rowArray[3].ToString();
                        dt.Rows.Add(workRow);
                        i++;
                        bw.ReportProgress(Convert.ToInt32(y));
                        y = y + x;
                    }
                    // Serializes only after all rows are added; any exception in the loop skips
                    // it.
                    json.serialize(dt, "MAST");
                }
            }
            catch (Exception ex)
            {
                // Failures reach the caller as a plain Exception with the original message
                // appended.
                throw new Exception("Get material BOM link (MAST) error: " + ex.Message);
            }
            return i;
        }

        /// <summary>
        /// Same read as GetMaterialBOMLink, but the destination comes from the destinationName
        /// field, nothing is serialized, and dt itself is returned.
        /// </summary>
        public DataTable GetMaterialBOMLinkAsDataTable(int pbSections)
        {
            int i = 0;

            dt.Reset();
            dt.Columns.Add("MATNR");
            dt.Columns.Add("WERKS");
            dt.Columns.Add("STLAN");
            dt.Columns.Add("STLNR");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepo = rfcDestination.Repository;
                    IRfcFunction rfcGetDataFromTable = rfcRepo.CreateFunction("RFC_READ_TABLE");
                    rfcGetDataFromTable.SetValue("QUERY_TABLE", "MAST");
                    rfcGetDataFromTable.SetValue("DELIMITER", ";");
                    rfcGetDataFromTable.SetValue("NO_DATA", "");

                    IRfcTable createFields = rfcGetDataFromTable.GetTable("FIELDS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "MATNR");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "WERKS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "STLAN");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "STLNR");

                    IRfcTable criteriaOptions = rfcGetDataFromTable.GetTable("OPTIONS");
                    criteriaOptions.Append();
                    criteriaOptions.SetValue("TEXT", "MATNR LIKE 'VC%' AND WERKS EQ '545V' AND STLAN EQ '1'");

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
                        workRow["MATNR"] = rowArray[0].ToString().Trim();
                        workRow["WERKS"] = rowArray[1].ToString();
                        workRow["STLAN"] = rowArray[2].ToString();
                        workRow["STLNR"] = rowArray[3].ToString();
                        dt.Rows.Add(workRow);
                        i++;
                        bw.ReportProgress(Convert.ToInt32(y));
                        y = y + x;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get material BOM link (MAST) error: " + ex.Message);
            }
            // Returns the shared dt instance, which a later call on this object resets.
            return dt;
        }
    }
}
