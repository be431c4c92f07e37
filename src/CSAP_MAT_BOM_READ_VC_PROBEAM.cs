/*
 * Reads a bill of materials from an SAP system over RFC and saves parts of it as JSON. Both public
 * methods look up the named destination and call CSAP_MAT_BOM_READ with fixed usage and plant
 * values. They then turn one returned RFC table into a DataTable with GetDataTableFromRFCTable and
 * hand it to the shared Json writer. GetBOMitems uses the component table and reports progress on
 * the BackgroundWorker as it goes. GetBOMdependencies uses the dependency table.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SAP.Middleware.Connector;
using System.Windows.Forms;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SAP_NET_App
{
    class CSAP_MAT_BOM_READ_VC_PROBEAM : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;
        /// <summary>
        /// Worker that GetBOMitems reports progress to; it must allow progress reports, or
        /// ReportProgress throws InvalidOperationException.
        /// </summary>
        public BackgroundWorker bw;
        /// <summary>
        /// Shared writer for both methods, built from the "NAME" app setting; output names differ
        /// only by the material and the "_DEP" suffix.
        /// </summary>
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);

        public CSAP_MAT_BOM_READ_VC_PROBEAM(BackgroundWorker worker)
        {
            this.bw = worker;
        }

        public int GetBOMitems(CustomProgressBar pb, String destinationName, int pbSections, String material)
        {
            int bOMItems = 0;

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                // If no destination is returned, the method does nothing and writes no file.
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    IRfcFunction CSAP_MAT_BOM_READ = rfcRepository.CreateFunction("CSAP_MAT_BOM_READ");

                    CSAP_MAT_BOM_READ.SetValue("MATERIAL", material);
                    CSAP_MAT_BOM_READ.SetValue("BOM_USAGE", "5");
                    CSAP_MAT_BOM_READ.SetValue("PLANT", "5451");
                    CSAP_MAT_BOM_READ.Invoke(rfcDestination);

                    IRfcTable T_STPO = CSAP_MAT_BOM_READ.GetTable("T_STPO");

                    int T_STPOCount = T_STPO.Count;

                    // Progress step per row, so the last row reaches pbSections. For example, 100
                    // sections and 8 rows give 12.5 per row, and Convert.ToInt32 rounds 12.5 to 12
                    // and 37.5 to 38. The zero guard avoids dividing by zero when the table is
                    // empty.
                    decimal i = T_STPOCount > 0 ? (decimal)pbSections / T_STPOCount : 0;
                    decimal j = i;
                    DataTable dt = GetDataTableFromRFCTable(T_STPO);
                    foreach (DataRow row in dt.Rows)
                    {
                        System.Console.WriteLine("{0}", row["COMPONENT"].ToString());
                        bw.ReportProgress(Convert.ToInt32(j));
                        j = j + i;
                    }

                    json.serialize(dt, "CSAP_MAT_BOM_READ_" + material);

                }
            }
            catch (Exception e)
            {
                // Any failure, SAP or otherwise, is rethrown as a plain Exception that carries
                // only the original message.
                throw new Exception("Error when exporting the VC_PROBEAM BOM for plant 545V: " + e.Message);
            }

            return bOMItems;
        }
        
        /// <summary>
        /// Makes one column per RFC field, named after the field. Every value is copied as a string
        /// through GetString, so all columns hold text. An empty RFC table gives a table with
        /// columns but no rows.
        /// </summary>
        public static DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable dtReturn = new DataTable();

            // Build the table columns
            for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
            {
                RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                dtReturn.Columns.Add(metadata.Name);
            }
            // Build the document rows

            foreach (IRfcStructure row in functionRfcTable)
            {
                DataRow dr = dtReturn.NewRow();
                for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
                {
                    RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                    dr[metadata.Name] = row.GetString(metadata.Name);
                }
                dtReturn.Rows.Add(dr);
            }
            return dtReturn;
        }

        /// <summary>
        /// Calls the same function as GetBOMitems again, so reading both items and dependencies
        /// takes two separate RFC calls.
        /// </summary>
        public void GetBOMdependencies(CustomProgressBar pb, String destinationName, int pbSections, String material)
        {

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    IRfcFunction CSAP_MAT_BOM_READ = rfcRepository.CreateFunction("CSAP_MAT_BOM_READ");

                    CSAP_MAT_BOM_READ.SetValue("MATERIAL", material);
                    CSAP_MAT_BOM_READ.SetValue("BOM_USAGE", "5");
                    CSAP_MAT_BOM_READ.SetValue("PLANT", "5451");
                    CSAP_MAT_BOM_READ.Invoke(rfcDestination);

                    IRfcTable T_DEP_DATA = CSAP_MAT_BOM_READ.GetTable("T_DEP_DATA");

                    DataTable dt = GetDataTableFromRFCTable(T_DEP_DATA);
                    json.serialize(dt, "CSAP_MAT_BOM_READ_" + material + "_DEP");
                }
            }
            catch (RfcCommunicationException e)
            {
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
            catch(Exception e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
        }
    }
}
