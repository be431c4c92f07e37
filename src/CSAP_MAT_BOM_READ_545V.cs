/*
 * Exports bill-of-material item and dependency tables for plant 545V from an SAP system over RFC
 * and writes them as JSON. loadBillOfMaterial first calls LoadBOMArray, which reads matching
 * material numbers from table MAST through RFC_READ_TABLE. It then calls GetBOMsIn545V and
 * GetBOMDependenciesIn545V for each material; both invoke CSAP_MAT_BOM_READ separately and convert
 * one returned table with GetDataTableFromRFCTable. The per-material results are merged into two
 * growing DataTables, progress is reported through the shared BackgroundWorker once per material,
 * and both tables are serialized under fixed names at the end.
 */
using SAP.Middleware.Connector;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace SAP_NET_App
{
    class CSAP_MAT_BOM_READ_545V : SAPConnectorInterface
    {
        /// <summary>
        /// Reassigned from the destination manager at the start of every RFC method, so it only
        /// ever holds the destination of the latest call.
        /// </summary>
        private RfcDestination rfcDestination;
        /// <summary>
        /// Set in LoadBOMArray to each material read from MAST, so afterwards it holds the last
        /// one; GetBOMsIn545V logs this field rather than its own parameter.
        /// </summary>
        private string material = "";
        /// <summary>
        /// ReportProgress is called on this worker, so it must be created with
        /// WorkerReportsProgress enabled or BackgroundWorker throws InvalidOperationException.
        /// </summary>
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Used only by LoadBOMArray to push progress values into the passed progress bar.
        /// </summary>
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public CSAP_MAT_BOM_READ_545V(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Returns the number of materials found in MAST, including those whose item or dependency
        /// tables came back empty.
        /// </summary>
        public int loadBillOfMaterial(CustomProgressBar pb, string destinationName, int pbSections) // Materials (GET) Bill of materials
        {
            DataTable dt545v = new DataTable();
            DataTable dt545vDEP = new DataTable();
            DataTable dtBOM = new DataTable();
            DataTable dtBOMDep = new DataTable();
            List<string> BOMs;

            // Exceptions from LoadBOMArray propagate out of this method, so nothing is serialized
            // if the MAST read fails.
            BOMs = LoadBOMArray(pb, destinationName);

            // Pb - sections based on the number of boms
            int bomCount = BOMs.Count;
            // Splits pbSections evenly across materials and reports a running total. For example,
            // pbSections 50 and 4 materials give 12.5 per material, reported as 12, 25, 38, 50
            // because Convert.ToInt32 rounds halves to even. With no materials the step is 0 and
            // the loop does not run.
            decimal sectionsPerBOM = bomCount > 0 ? (decimal)pbSections / bomCount : 0;
            decimal incrAccum = sectionsPerBOM;


            for (int i = 0; i < BOMs.Count; i++)
            {
                // Each material costs two CSAP_MAT_BOM_READ round trips, one for items and one for
                // dependencies.
                dtBOM = GetBOMsIn545V(destinationName, BOMs[i]);
                dtBOMDep = GetBOMDependenciesIn545V(destinationName, BOMs[i]);
                // pb
                bw.ReportProgress(Convert.ToInt32(incrAccum));
                incrAccum += sectionsPerBOM;
                if(dtBOM != null)
                {
                    // Merging into an initially column-less table adds the incoming columns, so
                    // dt545v takes its schema from the first non-empty item table.
                    dt545v.Merge(dtBOM);
                } else
                {
                    Debug.WriteLine("dtBOM is null ");
                }

                if (dtBOMDep != null)
                {
                    dt545vDEP.Merge(dtBOMDep);
                }
                else
                {
                    Debug.WriteLine("dtBOMDep is null ");
                }
                Debug.WriteLine("E BOM exported: " + i);
            }

            // Both files are written even when no materials were found; in that case the tables
            // have no rows or columns.
            json.serialize(dt545v, "CSAP_MAT_BOM_READ_545V");
            json.serialize(dt545vDEP, "CSAP_MAT_BOM_READ_545V_DEP");
            return BOMs.Count;
        }

        public List<string> LoadBOMArray(CustomProgressBar pb, string destinationName)
        {
            List<string> BOMs = new List<string>();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    // The query reads only MATNR from MAST. The filter limits rows to the material
                    // pattern, plant 545V and BOM usage 1, the same plant and usage later passed
                    // to CSAP_MAT_BOM_READ.
                    IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");
                    iRfcFunction.SetValue("QUERY_TABLE", "MAST");
                    iRfcFunction.SetValue("DELIMITER", ";");
                    iRfcFunction.SetValue("NO_DATA", "");
                    IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    
                    IRfcTable options = iRfcFunction.GetTable("OPTIONS");
                    options.Append();
                    options.SetValue("TEXT", "MATNR LIKE 'VC_%' AND WERKS EQ '545V' AND STLAN EQ '1'");
                    
                    iRfcFunction.Invoke(rfcDestination);
                    IRfcTable data = iRfcFunction.GetTable("DATA");
                    // Pb - sections based on the number of boms
                    int bomCount = data.Count > 0 ? 100 / data.Count : 0;

                    foreach (IRfcStructure tmp in data)
                    {
                        dd.SetProgressBar(pb, bomCount, bomCount.ToString());
                        // Each DATA row carries the requested fields in WA, joined by the ';'
                        // delimiter. With only MATNR requested, index 0 holds the whole value,
                        // padded with blanks that Trim removes.
                        string str = tmp.GetValue("WA").ToString();
                        string[] result = str.Split(new char[] { ';' });
                        material = result[0].ToString().Trim(); // BOM NAME
                        bomCount = bomCount++;
                        BOMs.Add(material);
                    }
                }
            }
            catch (RfcCommunicationException ex) {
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
            catch (Exception ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            return BOMs;
        }

        /// <summary>
        /// Returns the T_STPO item rows of one material, each tagged with that material, or an
        /// empty table with no columns when the material has no items.
        /// </summary>
        public DataTable GetBOMsIn545V(string destinationName, string bom)
        {
            DataTable dt = new DataTable();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = rfcDestination.Repository;

                if (rfcDestination != null)
                {
                    IRfcFunction iRfcFunction = repo.CreateFunction("CSAP_MAT_BOM_READ");
                    iRfcFunction.SetValue("MATERIAL", bom); // Material
                    iRfcFunction.SetValue("BOM_USAGE", "1"); // BOM usage
                    iRfcFunction.SetValue("PLANT", "545V"); // Plant
                    iRfcFunction.Invoke(rfcDestination);

                    IRfcTable data = iRfcFunction.GetTable("T_STPO");
                    // An empty T_STPO is skipped entirely, so no MATNR column is added and nothing
                    // is merged for that material.
                    if (data.RowCount > 0)
                    {
                        DataTable tmp = GetDataTableFromRFCTable(data);
                        // The added MATNR column keeps rows of different materials distinguishable
                        // once loadBillOfMaterial merges them into one table.
                        tmp.Columns.Add("MATNR"); // Bill of material name

                        foreach (DataRow dr in tmp.Rows) // Set material val 
                        {
                            dr["MATNR"] = bom;
                        }

                        Debug.WriteLine("BOM exported: " + material);

                        dt.Merge(tmp);
                    }
                }
            }
            catch (RfcCommunicationException ex)
            {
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
                Debug.WriteLine("RfcAbapBaseException: " + ex.ErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
            }

            return dt;
        }

        /// <summary>
        /// Repeats the same CSAP_MAT_BOM_READ call as GetBOMsIn545V but returns T_DEP_DATA. It
        /// converts that table even when it is empty, so the result keeps its columns, and no
        /// material column is added.
        /// </summary>
        public DataTable GetBOMDependenciesIn545V(string destinationName, string bom)
        {
            DataTable dt_BOM = new DataTable();
            DataTable tmp = new DataTable();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    IRfcFunction iRfcFunction = repo.CreateFunction("CSAP_MAT_BOM_READ");
                    iRfcFunction.SetValue("MATERIAL", bom); // Material
                    iRfcFunction.SetValue("BOM_USAGE", "1"); // BOM usage
                    iRfcFunction.SetValue("PLANT", "545V"); // Plant
                    iRfcFunction.Invoke(rfcDestination);

                    IRfcTable dependencyData = iRfcFunction.GetTable("T_DEP_DATA");

                    tmp = GetDataTableFromRFCTable(dependencyData);
                    dt_BOM.Merge(tmp);
                }
            }
            catch (RfcCommunicationException ex)
            {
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
                Debug.WriteLine("RfcAbapBaseException: " + ex.ErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
            }

            return dt_BOM;
        }



        /// <summary>
        /// Builds one DataTable column per RFC element, named after the element metadata.
        /// Columns.Add with only a name creates string columns, and every value is read with
        /// GetString, so numbers and dates arrive as text.
        /// </summary>
        public static DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable dataTable = new DataTable();

            //iterate over all columns
            for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
            {
                RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                dataTable.Columns.Add(metadata.Name);
            }

            //iterate over all rows
            foreach (IRfcStructure row in functionRfcTable)
            {
                DataRow dataRow = dataTable.NewRow();
                //iterate over all columns within each row
                for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
                {
                    RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                    // Metadata is looked up again per cell, matching the column order built above.
                    dataRow[metadata.Name] = row.GetString(metadata.Name);
                }

                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }

    }
}
