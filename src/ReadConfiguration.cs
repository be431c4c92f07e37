/*
 * Collects configured BOM explosions for sales order items from SAP and passes the combined result
 * to json.serialize. loadConfiguration drives the work. LoadCustomerConfigs first reads order
 * number, item, material and CUOBJ from VBAP through RFC_READ_TABLE. ReadConfigurableBOM then runs
 * CS_BOM_EXPL_MAT_V2_RFC once per item for plant 545V, copies the STB result with
 * GetDataTableFromRFCTable and tags every row with its order and item. The per-item tables are
 * merged, so the combined schema grows to the union of their columns. Connection, logon and ABAP
 * runtime errors stop the run; other errors during one explosion only leave that item out.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using SAP.Middleware.Connector;
using System.Data;
using SAP_NET_App.DatabaseDownloads;
using System.Diagnostics;

namespace SAP_NET_App
{
    class ReadConfiguration : SAPConnectorInterface
    {
        /// <summary>
        /// Reassigned from the destination name on every RFC call made by this class.
        /// </summary>
        private RfcDestination rfcDestination;
        /// <summary>
        /// Used by both loadConfiguration and ReadConfigurableBOM to report progress, so
        /// WorkerReportsProgress must be true.
        /// </summary>
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ReadConfiguration(BackgroundWorker worker)
        {
            this.bw = worker;
        }

        /// <summary>
        /// Returns the number of VBAP lines found, not the number of BOM rows. An item whose
        /// explosion failed still counts.
        /// </summary>
        public int loadConfiguration(CustomProgressBar pb, string destinationName, int pbSections)
        {
            DataTable dtBOM = new DataTable();
            // Starts with no columns. Merge adds any column it lacks, so the first non-empty
            // result sets the schema and later ones extend it.
            DataTable dtBOMcurrent = new DataTable();

            List<CustomerConfig> customerConfigs = LoadCustomerConfigs(pb, destinationName);
            int iTotalConfigs = customerConfigs.Count;
            // Progress per sales order item: pbSections 40 and 16 items give 2.5 per item,
            // reported as 2, 5, 8, 10, with halves rounding to even.
            decimal fraction = iTotalConfigs > 0 ? (decimal)pbSections / iTotalConfigs : 0;
            decimal temp = fraction;

            for (int i = 0; i < customerConfigs.Count; i++)
            {
                // ReadConfigurableBOM also reports through bw, on its own 0 to 100 scale per BOM.
                // The worker therefore sees those values interleaved with this running total.
                dtBOM = ReadConfigurableBOM(destinationName, customerConfigs[i]);

                if(dtBOM != null)
                {
                    dtBOMcurrent.Merge(dtBOM);
                } else
                {
                    Debug.WriteLine("dtBOM is null ");
                }
                bw.ReportProgress(Convert.ToInt32(temp));
                temp += fraction;
                Debug.WriteLine("E BOM exported: " + i.ToString());
            }
            // Written once, after every item has been processed.
            json.serialize(dtBOMcurrent, "CUSTOMER_CONFIGS");
            return customerConfigs.Count;
        }


        /// <summary>
        /// Returns one CustomerConfig per matching VBAP line, or an empty list when no destination
        /// is found. pb is only passed on to dd.SetProgressBar.
        /// </summary>
        public List<CustomerConfig> LoadCustomerConfigs(CustomProgressBar pb, string destinationName)
        {
            string SO;
            string POS;
            string material;
            string configuration;
            List<CustomerConfig> customerConfigs = new List<CustomerConfig>();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction oFunction = repo.CreateFunction("RFC_READ_TABLE");
                    oFunction.SetValue("QUERY_TABLE", "VBAP");
                    oFunction.SetValue("DELIMITER", ";");
                    oFunction.SetValue("NO_DATA", "");
                    // The fields are requested in the order VBELN, POSNR, MATNR, CUOBJ, which is
                    // the order the split values are read into SO, POS, material and
                    // configuration.
                    IRfcTable targetFields = oFunction.GetTable("FIELDS");

                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "VBELN");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "POSNR");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "MATNR");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "CUOBJ");


                    IRfcTable options = oFunction.GetTable("OPTIONS");

                    // The OPTIONS lines are joined into one WHERE clause, so every line but the
                    // last must end in AND. Together they require MATNR starting with VC, PSTYV
                    // equal to Z004, and VBELN from 0498000000 to 0498999999.
                    options.Append();
                    options.SetValue("TEXT", "(MATNR LIKE 'VC%') AND ");
                    options.Append();
                    options.SetValue("TEXT", "(PSTYV EQ 'Z004') AND ");
                    options.Append();
                    options.SetValue("TEXT", "(VBELN BETWEEN '0498000000' AND '0498999999')");

                    oFunction.Invoke(rfcDestination);

                    IRfcTable targetTable = oFunction.GetTable("DATA");
                    // Integer division: 4 rows give 25 and 300 rows give 0. The guard avoids
                    // dividing by zero when nothing is returned.
                    int percentageToShow = targetTable.Count > 0 ? 100 / targetTable.Count : 0;

                    foreach (IRfcStructure row in targetTable)
                    {
                        // Called for every row, before that row is parsed.
                        dd.SetProgressBar(pb, percentageToShow, "Loading");
                        string strData = row.GetValue("WA").ToString();
                        string[] values = strData.Split(';');
                        // All four values are trimmed. The CUOBJ value becomes Configuration,
                        // which ReadConfigurableBOM sends as its CUOBJ input.
                        SO = values[0].ToString().Trim();
                        POS = values[1].ToString().Trim();
                        material = values[2].ToString().Trim();
                        configuration = values[3].ToString().Trim();

                        CustomerConfig cc = new CustomerConfig(SO, POS, material, configuration);
                        percentageToShow = percentageToShow++;
                        customerConfigs.Add(cc);
                    }
                }
            }
            catch (RfcCommunicationException e)
            {
                // All five catches rethrow a plain Exception with the same prefix, so a failure
                // here stops loadConfiguration before any BOM is read.
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcLogonException e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcAbapRuntimeException e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcAbapBaseException e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }

            return customerConfigs;
        }

        /// <summary>
        /// Explodes the BOM of one configured material and returns it with VBELN and POS columns
        /// added. The table comes back empty when no destination is found or when one of the two
        /// logging catches below is hit.
        /// </summary>
        public DataTable ReadConfigurableBOM(string destinationName, CustomerConfig configuration)
        {
            DataTable outputTable = new DataTable();
            
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = rfcDestination.Repository;
                if (rfcDestination != null)
                {
                    IRfcFunction oFunction = repo.CreateFunction("CS_BOM_EXPL_MAT_V2_RFC");

                    // The inputs CAPID PP01, EMENG 1, MEHRS 1, STLAN 1 and WERKS 545V are fixed.
                    // Only CUOBJ and MTNRV vary, taken from the VBAP line, and DATUV is the
                    // current local date and time.
                    oFunction.SetValue("CAPID", "PP01");
                    oFunction.SetValue("CUOBJ", configuration.Configuration);
                    oFunction.SetValue("DATUV", Convert.ToDateTime(DateTime.Now));
                    oFunction.SetValue("EMENG", "1");
                    oFunction.SetValue("MEHRS", "1");
                    oFunction.SetValue("MTNRV", configuration.Material);
                    oFunction.SetValue("STLAN", "1");
                    oFunction.SetValue("WERKS", "545V");


                    oFunction.Invoke(rfcDestination);

                    // Every STB field becomes a string column named after that field.
                    IRfcTable targetTable = oFunction.GetTable("STB");
                    DataTable dtTemp = GetDataTableFromRFCTable(targetTable);
                    int totalItems = targetTable.Count;
                    // Progress per BOM row on a 0 to 100 scale: 8 rows give 12.5, reported as 12,
                    // 25, 38, 50, 62, 75, 88, 100 because halves round to even.
                    decimal fraction = totalItems > 0 ? (decimal)100 / totalItems : 0;
                    decimal temp = fraction;


                    // Added after the copy, so the STB columns keep their order. If STB already
                    // had a field with one of these names, Add would throw and the generic catch
                    // would return an empty table.
                    dtTemp.Columns.Add("VBELN");
                    dtTemp.Columns.Add("POS");

                    foreach (DataRow row in dtTemp.Rows)
                    {
                        row["VBELN"] = configuration.SalesOrder;
                        row["POS"] = configuration.SalesOrderItem;
                        bw.ReportProgress(Convert.ToInt32(temp));
                        temp += fraction;
                    }
                    // Rows reach outputTable only after every row has been tagged, so an exception
                    // earlier in the method leaves it empty.
                    outputTable.Merge(dtTemp);

                }
            }
            catch (RfcCommunicationException e)
            {
                // Communication, logon and ABAP runtime errors propagate and end the whole export.
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcLogonException e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcAbapRuntimeException e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcAbapBaseException e)
            {
                // Other ABAP errors, and below any remaining exception, are only logged. The
                // method then returns the empty outputTable, and the loop in loadConfiguration
                // moves on.
                Debug.WriteLine("RfcAbapBaseException: " + e.ErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
            }
            
            return outputTable;
        }


        /// <summary>
        /// Copies any RFC table into a DataTable with one string column per field, named from the
        /// field metadata, with every value read through GetString. An RFC table with no rows
        /// yields the columns and no rows.
        /// </summary>
        public static DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable table = new DataTable();
            // ElementCount is the number of fields per row, so i runs from 0 to the last field
            // index.
            for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
            {
                RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                table.Columns.Add(metadata.Name);
            }

            foreach (IRfcStructure row in functionRfcTable)
            {
                DataRow dr = table.NewRow();
                for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
                {
                    RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                    dr[metadata.Name] = row.GetString(metadata.Name);
                }
                table.Rows.Add(dr);
            }

            return table;
        }
    }
}
