/*
 * Collects MARC rows for plant 5451, limited to the material numbers that MARC lists under plant
 * 545V. loadMaterial5451 first calls LoadMaterial545VArray to fetch those material numbers. It
 * then calls GetMaterialMaster5451 once for each material, and every such call is a separate
 * RFC_READ_TABLE round trip. The rows from each call are merged into a local table, which is
 * serialized as MARC_5451. GetMaterialMaster5451 fills and returns the shared field dt and clears
 * it at the start of each call, so each result must be merged before the next call is made.
 */
using SAP.Middleware.Connector;
using System;
using System.Configuration; // need to manually import this assembly
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel; // BackgroundWorker
using System.Collections.Generic; // List<>

namespace SAP_NET_App
{
    class MaterialMasterMARC_5451 : SAPConnectorInterface
    {
        RfcDestination rfcDestination = null;
        /// <summary>
        /// Holds only the last material number parsed by LoadMaterial545VArray.
        /// </summary>
        string material;
        public BackgroundWorker bw;
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// loadMaterial5451 adds the column schema to this table, and GetMaterialMaster5451 then
        /// reuses it as the buffer for each material's result.
        /// </summary>
        DataTable dt = new DataTable();

        public MaterialMasterMARC_5451(BackgroundWorker worker)
        {
            bw = worker;
        }// main constructor
        
        /// <summary>
        /// Returns the trimmed MATNR of every MARC row whose WERKS is 545V, in the order SAP
        /// returns them. Duplicates are kept. The list is empty when the destination is null or
        /// when no row matches.
        /// </summary>
        private List<String> LoadMaterial545VArray(String destinationName)
        {
            List<String> materialArray = new List<String>();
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
                    // Each OPTIONS row holds WHERE-clause text in ABAP syntax, which
                    // RFC_READ_TABLE applies on the SAP side.
                    IRfcTable option = rfcFunction.GetTable("OPTIONS");
                    option.Append();
                    option.SetValue("TEXT", "WERKS EQ '545V'");
                    rfcFunction.Invoke(rfcDestination);
                    IRfcTable materialTable = rfcFunction.GetTable("DATA");
                    foreach (IRfcStructure line in materialTable)
                    {
                        String tempLine = line.GetValue("WA").ToString();
                        String[] splitLine = tempLine.Split(';');
                        material = splitLine[0].ToString().Trim();
                        materialArray.Add(material);
                    }// for-loop
                }
            }
            catch (RfcCommunicationException ex)
            {
                // Each catch in this chain rethrows a plain Exception with the same message
                // prefix, so callers see one exception type and only the original message.
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcLogonException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapRuntimeException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapBaseException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (Exception sysEx)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + sysEx.Message);
            }
            return materialArray;
        }// LoadMaterial545VArray

        /// <summary>
        /// Returns the number of 545V materials looked up, not the number of 5451 rows found. A
        /// material with no 5451 row adds nothing to the output. Run time grows with the material
        /// count, because each material costs one RFC call.
        /// </summary>
        public int loadMaterial5451(CustomProgressBar pb, String destinationName, Int32 pbSections)
        {
            // materialArray contains the Material numbers of 545V material numbers
            List<String> materialArray = new List<string>();
            // init dt/dt2 columns
            DataTable dt1 = new DataTable();
            // Collects the merged results from every material; this table is the one that gets
            // serialized.
            DataTable dt2 = new DataTable();
            // The columns go on the field dt, which GetMaterialMaster5451 fills. dt2 receives the
            // same names so that Merge lines the columns up by name.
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
            dt2.Columns.Add("MATNR");
            dt2.Columns.Add("WERKS");
            dt2.Columns.Add("PSTAT");
            dt2.Columns.Add("MMSTA");
            dt2.Columns.Add("DISMM");
            dt2.Columns.Add("BESKZ");
            dt2.Columns.Add("SOBSL");
            dt2.Columns.Add("SERNP");
            dt2.Columns.Add("SBDKZ");
            dt2.Columns.Add("KZAUS");
            dt2.Columns.Add("AUSDT");
            dt2.Columns.Add("NFMAT");
            dt2.Columns.Add("HERKL");
            dt2.Columns.Add("HERKR");
            // dt1 contains the plant 5451 rows of one material.
            // dt1 order is MATNR, WERKS, PSTAT, MMSTA, DISMM, BESKZ, SOBSL, SERNP, SBDKZ
            materialArray = LoadMaterial545VArray(destinationName);
            Int32 matCount = materialArray.Count;
            // The progress step is per material, not per row: 60 sections over 120 materials give
            // 0.5 per material.
            decimal pbStep = matCount > 0 ? (decimal)pbSections / matCount : 0;
            decimal pbValue = pbStep;
            for (Int32 i = 0; i < materialArray.Count; i++) 
            {
                // dt1 ends up referring to the same object as the field dt, not to a separate
                // table.
                dt1 = GetMaterialMaster5451(destinationName, materialArray[i], "5451");
                bw.ReportProgress(Convert.ToInt32(pbValue));
                pbValue += pbStep;
                if (dt1 != null)
                {
                    // Merge copies the rows into dt2. This has to happen before the next
                    // iteration, because that call clears dt.
                    dt2.Merge(dt1);
                }// if-statement
                // i is zero-based, so the last line printed reads "n-1 of n".
                Debug.WriteLine(i.ToString() + " of " + materialArray.Count().ToString());
            }// for-loop

            json.serialize(dt2, "MARC_5451");
            return materialArray.Count;
        }// loadMaterial5451

        /// <summary>
        /// Fills the shared dt with the MARC rows that match one material and one plant. It expects
        /// dt to already have the 14 columns added by loadMaterial5451; without them the dr
        /// assignments throw.
        /// </summary>
        private DataTable GetMaterialMaster5451(String destinationName, String material545V, String plant)
        {
            // Clear removes the previous material's rows but keeps the columns.
            dt.Clear();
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
                    // literal. Material AB'1 at plant 5451 gives: MATNR EQ 'AB''1' AND WERKS EQ
                    // '5451'.
                    option.SetValue("TEXT", "MATNR EQ '" + (material545V ?? "").Replace("'", "''") + "' " + "AND WERKS EQ '" + (plant ?? "").Replace("'", "''") + "'");
                    rfcFunction.Invoke(rfcDestination);
                    IRfcTable materialTable = rfcFunction.GetTable("DATA");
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
                    }
                }// if-statement
            }
            catch (Exception ex)
            {
                throw new Exception("Get material master (MARC 5451) error: " + ex.Message);
            }
            // Returns the shared dt itself, not a copy. The table is empty when nothing matched or
            // when the destination was null.
            return dt;
        }// GetMaterialMaster5451
    }// MaterialMasterMARC_5451
}// SAP_NET_App
