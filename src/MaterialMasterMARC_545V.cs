/*
 * Downloads the MARC rows for the plant code the caller passes, with fourteen columns, through
 * RFC_READ_TABLE and a WHERE condition on WERKS. It serializes the result under MARC_ followed by
 * the plant code. GetMaterialMaster resets the shared DataTable, sends the FIELDS list, splits
 * each returned WA string by position, and reports progress to the BackgroundWorker after each
 * row.
 */
using SAP.Middleware.Connector;
using System;
using System.Configuration; // need to manually import this assembly
using System.Data;
using System.ComponentModel; // BackgroundWorker

namespace SAP_NET_App
{
    class MaterialMasterMARC_545V : SAPConnectorInterface
    {
        RfcDestination rfcDestination = null;
        public BackgroundWorker bw;
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Reset at the start of each GetMaterialMaster call, so one instance can be called again.
        /// </summary>
        DataTable dt = new DataTable();

        public MaterialMasterMARC_545V(BackgroundWorker worker)
        {
            bw = worker;
        }// main constructor

        /// <summary>
        /// plant is used both in the WHERE condition and in the output name: plant 545V gives a
        /// filter WERKS EQ '545V' and the name MARC_545V. pb is not read here.
        /// </summary>
        public Int32 GetMaterialMaster(CustomProgressBar pb, String destinationName, Int32 pbSections, String plant)
        {
            Int32 x = 0;
            // Reset clears the rows and the columns, so the Adds below do not meet existing column
            // names.
            dt.Reset();
            dt.Columns.Add("MATNR");
            dt.Columns.Add("WERKS");
            dt.Columns.Add("PSTAT");
            dt.Columns.Add("MMSTA");
            dt.Columns.Add("DISMM");
            dt.Columns.Add("BESKZ");
            dt.Columns.Add("SOBSL");
            dt.Columns.Add("SERNP");
            dt.Columns.Add("SBDKZ");
            dt.Columns.Add("KZAUS");
            dt.Columns.Add("AUSDT");
            dt.Columns.Add("NFMAT");
            dt.Columns.Add("HERKL");
            dt.Columns.Add("HERKR");
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcrepo = rfcDestination.Repository;
                    IRfcFunction rfcFunction = rfcrepo.CreateFunction("RFC_READ_TABLE");
                    rfcFunction.SetValue("QUERY_TABLE", "MARC");
                    rfcFunction.SetValue("DELIMITER", ";");
                    rfcFunction.SetValue("NO_DATA", "");
                    IRfcTable fields = rfcFunction.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "WERKS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PSTAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MMSTA");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "DISMM");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "BESKZ");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "SOBSL");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "SERNP");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "SBDKZ");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "KZAUS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AUSDT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "NFMAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "HERKL");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "HERKR");
                    IRfcTable option = rfcFunction.GetTable("OPTIONS");
                    option.Append();
                    // Null becomes an empty string and single quotes are doubled for the ABAP
                    // literal, so O'1 is sent as 'O''1'.
                    option.SetValue("TEXT", "WERKS EQ '" + (plant ?? "").Replace("'", "''") + "'");
                    rfcFunction.Invoke(rfcDestination);
                    IRfcTable materialTable = rfcFunction.GetTable("DATA");
                    Int32 y = materialTable.Count;
                    // Spreads pbSections over the returned rows: 30 sections over 120 rows give
                    // 0.25 per row. With zero rows the step is 0, which avoids a division by zero.
                    decimal pbStep = y > 0 ? (decimal)pbSections / y : 0;
                    decimal pbValue = pbStep;
                    foreach (IRfcStructure line in materialTable)
                    {
                        String tempLine = line.GetValue("WA").ToString();
                        String[] splitLine = tempLine.Split(';');
                        DataRow dr = dt.NewRow();
                        // The positions follow the FIELDS order above. Only some values are
                        // trimmed; the others keep SAP's padding.
                        dr["MATNR"] = splitLine[0].ToString().Trim();
                        dr["WERKS"] = splitLine[1].ToString();
                        dr["PSTAT"] = splitLine[2].ToString().Trim();
                        dr["MMSTA"] = splitLine[3].ToString();
                        dr["DISMM"] = splitLine[4].ToString();
                        dr["BESKZ"] = splitLine[5].ToString();
                        dr["SOBSL"] = splitLine[6].ToString().Trim();
                        dr["SERNP"] = splitLine[7].ToString().Trim();
                        dr["SBDKZ"] = splitLine[8].ToString();
                        dr["KZAUS"] = splitLine[9].ToString();
                        dr["AUSDT"] = splitLine[10].ToString();
                        dr["NFMAT"] = splitLine[11].ToString().Trim();
                        dr["HERKL"] = splitLine[12].ToString().Trim();
                        dr["HERKR"] = splitLine[13].ToString();
                        dt.Rows.Add(dr);
                        // Each report is rounded to an integer, and the value reaches pbSections
                        // after the last row.
                        bw.ReportProgress(Convert.ToInt32(pbValue));
                        pbValue += pbStep;
                    }
                    // Runs only when the destination was found, and only after every row has been
                    // added.
                    json.serialize(dt, "MARC_" + plant);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying only the original message.
                throw new Exception("Get material master (MARC 545V) error: " + ex.Message);
            }
            return x;
        }// GetMaterialMaster
    }// MaterialMasterMARC_545V
}// SAP_NET_App
