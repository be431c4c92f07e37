/*
 * Sends a list of BOM item rows to SAP through the .NET Connector and commits them. updateBOM
 * resolves the destination named by the NAME app setting and fills one CSAP_MAT_BOM_MAINTAIN call
 * with fixed header values and one T_STPO row per BOMitem. It then runs that call and
 * BAPI_TRANSACTION_COMMIT inside one stateful session. GetDataTableFromRFCTable is a standalone
 * helper that copies any RFC table into a DataTable of string columns.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Text;
using SAP.Middleware.Connector;
using System.Windows.Forms;
using SAP_NET_App.DatabaseDownloads;

namespace SAP_NET_App.BOM_Changes
{
    /// <summary>
    /// Carries the two per-row values that updateBOM copies into each T_STPO row: Item as ITEM_NO
    /// and Material as COMPONENT.
    /// </summary>
    public class BOMitem
    {
        public string Item { get; set; }
        public string Material { get; set; }
    }
    public class BOM_Maintenance
    {
        /// <summary>
        /// Read once when the instance is constructed, so a changed app setting is seen only by new
        /// instances.
        /// </summary>
        string destinationName = ConfigurationManager.AppSettings["NAME"];
        DataTable dt = new DataTable();
        private RfcDestination rfcDestination;

        public DataTable updateBOM(List<BOMitem> bom)
        {
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository rfcrepo = rfcDestination.Repository;

                if (rfcDestination != null)
                {

                    IRfcFunction BOM_Update = rfcrepo.CreateFunction("CSAP_MAT_BOM_MAINTAIN");
                    IRfcFunction RFC_COMMIT = rfcrepo.CreateFunction("BAPI_TRANSACTION_COMMIT");
                    // WAIT set to X makes the commit wait until the posted changes are written
                    // before it returns.
                    RFC_COMMIT.SetValue("WAIT", "X");

                    // The header values are fixed, so every call maintains the same material,
                    // plant, usage and change number; only the item rows depend on the input list.
                    BOM_Update.SetValue("MATERIAL", "VC_BTS-I-WP03");
                    BOM_Update.SetValue("PLANT", "545V");
                    BOM_Update.SetValue("BOM_USAGE", "1");
                    BOM_Update.SetValue("CHANGE_NO", "PT_ECO_2436");
                    BOM_Update.SetValue("FL_COMMIT_AND_WAIT", "X");
                    BOM_Update.SetValue("FL_DEFAULT_VALUES", "X");
                    foreach (BOMitem i in bom)
                    {
                        // Each row is built from the table's line type and inserted into the
                        // function's T_STPO parameter, so all items travel in the single call
                        // below; an empty list sends no rows.
                        IRfcTable T_STPO = BOM_Update["T_STPO"].GetTable();
                        IRfcStructure newNode = T_STPO.Metadata.LineType.CreateStructure();
                        newNode.SetValue("ITEM_CATEG", "L");
                        newNode.SetValue("ITEM_NO", i.Item);
                        newNode.SetValue("COMPONENT", i.Material);
                        newNode.SetValue("ISSUE_LOC", "DASM");
                        T_STPO.Insert(newNode);

                    }
                    // The context keeps both invokes in one SAP user session, which the commit
                    // needs in order to act on the maintain call's work; the finally block ends
                    // the context even when an invoke throws.
                    RfcSessionManager.BeginContext(rfcDestination);
                    try
                    {
                        BOM_Update.Invoke(rfcDestination);
                        RFC_COMMIT.Invoke(rfcDestination);
                    }
                    finally
                    {
                        RfcSessionManager.EndContext(rfcDestination);
                    }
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
                Debug.WriteLine("RfcAbapBaseException: " + e.ErrorCode.ToString());
                throw new Exception("Error when maintaining the BOM: " + e.Message);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception: " + e.Message);
                throw new Exception("Error when maintaining the BOM: " + e.Message);
            }
            return (dt);
        }
        /// <summary>
        /// Builds one string column per RFC table field, named from its metadata, then one DataRow
        /// per RFC row filled through GetString; a table with 3 fields and 2 rows gives 3 columns
        /// and 2 rows, and an empty table gives columns only.
        /// </summary>
        static public DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable dt = new DataTable();

            //Create columns headers
            for (var i = 0; i <= functionRfcTable.ElementCount - 1; i++)
            {
                RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                dt.Columns.Add(metadata.Name);
            }
            // iterate through all rows in the RFC table
            foreach (IRfcStructure row in functionRfcTable)
            {
                DataRow newRow = dt.NewRow();

                //read all columns in row and put them in a new row
                for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
                {
                    RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                    newRow[metadata.Name] = row.GetString(metadata.Name);
                }
                dt.Rows.Add(newRow);

            }
            return dt;
        }

    }
}
