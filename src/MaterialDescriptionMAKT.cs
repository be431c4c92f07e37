/*
 * Reads material numbers and English descriptions from MAKT through RFC_READ_TABLE for a fixed set
 * of MATNR prefixes. It fills the dt field with one row per returned line and reports progress to
 * the BackgroundWorker per row. It then hands the table to the Json helper under "MAKT" and
 * returns the row count.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;

namespace SAP_NET_App
{
    class MaterialDescriptionMAKT : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();

        public MaterialDescriptionMAKT(BackgroundWorker worker)
        {
            bw = worker;
        }

        public int GetMaterialDescription(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int i = 0;

            dt.Reset();
            dt.Columns.Add("MATNR");
            dt.Columns.Add("MAKTX");            

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepo = rfcDestination.Repository;
                    IRfcFunction rfcGetDataFromTable = rfcRepo.CreateFunction("RFC_READ_TABLE");
                    rfcGetDataFromTable.SetValue("QUERY_TABLE", "MAKT");
                    rfcGetDataFromTable.SetValue("DELIMITER", ";");
                    rfcGetDataFromTable.SetValue("NO_DATA", "");

                    IRfcTable createFields = rfcGetDataFromTable.GetTable("FIELDS");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "MATNR");
                    createFields.Append();
                    createFields.SetValue("FIELDNAME", "MAKTX");                    

                    IRfcTable criteriaOptions = rfcGetDataFromTable.GetTable("OPTIONS");
                    criteriaOptions.Append();
                    // The four OPTIONS lines form one WHERE clause; the parentheses group the five
                    // LIKE tests so the final AND SPRAS EQ 'E' applies to all of them, and without
                    // them AND would bind only to the last LIKE.
                    criteriaOptions.SetValue("TEXT", "(MATNR LIKE 'PT%' OR MATNR LIKE 'VC%' OR ");
                    criteriaOptions.Append();
                    criteriaOptions.SetValue("TEXT", "MATNR LIKE 'PRO%' OR MATNR LIKE 'PRTE%' OR ");
                    criteriaOptions.Append();
                    criteriaOptions.SetValue("TEXT", "MATNR LIKE 'PSP%') ");
                    criteriaOptions.Append();
                    criteriaOptions.SetValue("TEXT", "AND SPRAS EQ 'E'");

                    rfcGetDataFromTable.Invoke(rfcDestination);

                    IRfcTable data = rfcGetDataFromTable.GetTable("DATA");
                    int allRecords = data.Count;
                    // The guard avoids dividing by zero when no rows come back; with pbSections 30
                    // and 60 rows, x is 0.5 and the last row reports 30.
                    decimal x = allRecords > 0 ? (decimal)pbSections / allRecords : 0;
                    decimal y = x;

                    foreach (IRfcStructure row in data)
                    {
                        string createRowData = row.GetValue("WA").ToString();

                        string[] rowArray = createRowData.Split(';');

                        DataRow workRow = dt.NewRow();
                        workRow["MATNR"] = rowArray[0].ToString().Trim();
                        // MAKTX is stored untrimmed and keeps any trailing padding from the WA
                        // line.
                        workRow["MAKTX"] = rowArray[1].ToString();                        
                        dt.Rows.Add(workRow);                        
                        i++;
                        bw.ReportProgress(Convert.ToInt32(y));
                        y = y + x;
                    }
                    // Reached only after every row is added; a null destination or an exception in
                    // the loop skips it.
                    json.serialize(dt, "MAKT");
                }
            }
            catch (Exception ex)
            {
                // Failures reach the caller as a plain Exception carrying the original message.
                throw new Exception("Get material description (MAKT) error: " + ex.Message);
            }
            return i;
        }
    }
}
