/*
 * Creates and looks up object dependencies for a list of materials. Each name is built from three
 * characters of a work package string, the material number and a suffix that depends on the
 * dependency type. createDependencies calls CAMA_DEPENDENCY_MAINTAIN once per material with
 * generated source lines, committing each one. loadDependencies queries CUKB through
 * RFC_READ_TABLE with one LIKE pattern per material and merges the rows into a single table of
 * name, type and status. Each RFC call fetches anew the destination named in the NAME app setting.
 */
using SAP.Middleware.Connector;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Data;

namespace SAP_NET_App.TestDataPR
{
    public class MaintainDependencies
    {
        RfcDestination rfcDestination;
        string destinationName = ConfigurationManager.AppSettings["NAME"];

        /// <summary>
        /// Doubles single quotes so the name fits inside the quoted LIKE literal; null passes
        /// through unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Creates one dependency for each material. An exception from any call stops the loop and
        /// propagates, and the dependencies created before it remain committed. The method returns
        /// true whenever the loop completes.
        /// </summary>
        public bool createDependencies(string[] allMaterials, string eco, string wp, string type)
        {
            string layerM = "";
            string name = "";

            foreach (string s in allMaterials)
            {
                // wp must have at least six characters or Substring throws. For wp = WP-E25-01
                // this gives layerM E25, and with material 231201 and type 5 the name becomes
                // E25_231201_SEL.
                layerM = wp.Substring(3, 3);

                if (!layerM.Equals(""))
                { 
                    // Type 5 yields the _SEL suffix and type 7 the _QTY suffix. For any other
                    // type, name keeps its value from the previous material, or stays empty on the
                    // first.
                    if (type.Equals("5"))
                    {
                        name = layerM + "_" + s + "_SEL";
                    } else if (type.Equals("7"))
                    {
                        name = layerM + "_" + s + "_QTY";
                    }
                    Debug.WriteLine(name);
                    createSingleDependency(s, eco, wp, type, name);
                }
            }

            return true;
        }

        //For SPR: E25_231201_SEL
        private void createSingleDependency(string material, string eco, string wp, string type, string name)
        {
            // Creates one dependency named name with status 2 and an English description equal to
            // its name, then adds the source text chosen by type. COMMIT_AND_WAIT = X has the
            // function module commit itself, so no separate commit call follows. A type other than
            // 5 or 7 sends no source lines.
            DataTable dataD = new DataTable();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository rfcRepository = rfcDestination.Repository;

                if (rfcDestination != null)
                {

                    IRfcFunction dependencyFunc = rfcRepository.CreateFunction("CAMA_DEPENDENCY_MAINTAIN");

                    dependencyFunc.SetValue("DEPENDENCY", name);

                    dependencyFunc.SetValue("CHANGE_NO", eco);

                    dependencyFunc.SetValue("COMMIT_AND_WAIT", "X");

                    IRfcStructure data = dependencyFunc["DEPENDENCY_DATA"].GetStructure();
                    data.SetValue("DEP_TYPE", type);
                    data.SetValue("STATUS", "2");

                    //Descriptions

                    IRfcTable desc = dependencyFunc["DESCRIPTION"].GetTable();
                    IRfcStructure newD = desc.Metadata.LineType.CreateStructure();

                    newD.SetValue("LANGUAGE", "EN");
                    newD.SetValue("DESCRIPT", name);

                    desc.Insert(newD);

                    if (type.Equals("5")) {
                        
                        //SEL/SPR

                        IRfcTable dependencySource = dependencyFunc["SOURCE"].GetTable();

                        IRfcStructure newRow1 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow2 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow3 = dependencySource.Metadata.LineType.CreateStructure();

                        newRow1.SetValue("LINE_NO", "0001");
                        newRow1.SetValue("LINE", "TABLE ORDER_BOM_QTY (VC_REF_ORDER = $ROOT.VC_REF_ORDER,");

                        newRow2.SetValue("LINE_NO", "0002");
                        newRow2.SetValue("LINE", "VC_REF_WP     = '" + wp + "',");

                        newRow3.SetValue("LINE_NO", "0003");
                        newRow3.SetValue("LINE", "VC_REF_PT_NUM = '" + material + "').");

                        // Rows are inserted from the last line to the first, and LINE_NO numbers
                        // them 0001 upward.
                        dependencySource.Insert(newRow3);
                        dependencySource.Insert(newRow2);
                        dependencySource.Insert(newRow1);
                    } else if (type.Equals("7"))
                    {
                        //QTY/MPR

                        IRfcTable dependencySource = dependencyFunc["SOURCE"].GetTable();

                        IRfcStructure newRow1 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow2 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow3 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow4 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow5 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow6 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow7 = dependencySource.Metadata.LineType.CreateStructure();
                        IRfcStructure newRow8 = dependencySource.Metadata.LineType.CreateStructure();

                        newRow1.SetValue("LINE_NO", "0001");
                        newRow1.SetValue("LINE", "* Table Read");

                        newRow2.SetValue("LINE_NO", "0002");
                        newRow2.SetValue("LINE", "$SELF.VC_REF_STPO_MENGE1 = 0,");

                        newRow3.SetValue("LINE_NO", "0003");
                        newRow3.SetValue("LINE", "TABLE ORDER_BOM_QTY (VC_REF_ORDER = $ROOT.VC_REF_ORDER,");

                        newRow4.SetValue("LINE_NO", "0004");
                        newRow4.SetValue("LINE", "VC_REF_WP     = '" + wp + "',");

                        newRow5.SetValue("LINE_NO", "0005");
                        newRow5.SetValue("LINE", "VC_REF_PT_NUM = '" + material + "',");
                       
                        newRow6.SetValue("LINE_NO", "0006");
                        newRow6.SetValue("LINE", "VC_REF_PT_QTY ?= $SELF.VC_REF_PT_QTY),");

                        newRow7.SetValue("LINE_NO", "0007");
                        newRow7.SetValue("LINE", "$SELF.VC_REF_STPO_MENGE1 = $SELF.VC_REF_PT_QTY");

                        newRow8.SetValue("LINE_NO", "0008");
                        newRow8.SetValue("LINE", "IF $SELF.VC_REF_PT_QTY SPECIFIED");

                        dependencySource.Insert(newRow8);
                        dependencySource.Insert(newRow7);
                        dependencySource.Insert(newRow6);
                        dependencySource.Insert(newRow5);
                        dependencySource.Insert(newRow4);
                        dependencySource.Insert(newRow3);
                        dependencySource.Insert(newRow2);
                        dependencySource.Insert(newRow1);
                    }

                    dependencyFunc.Invoke(rfcDestination);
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
                // Logs the inner exception when there is one, otherwise the exception itself,
                // before wrapping it with the dependency name.
                Debug.WriteLine("RfcAbapBaseException: " + (e.InnerException ?? (Exception)e).ToString());
                throw new Exception("Error when creating dependency " + name + ": " + e.Message);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception: " + e.Message);
                throw new Exception("Error when creating dependency " + name + ": " + e.Message);
            }
        }

        /// <summary>
        /// Returns one table of KNNAM, KNART and KNSTA rows for all materials. The per-material
        /// tables have the same three columns and no primary key, so Merge appends their rows.
        /// </summary>
        public DataTable loadDependencies(string[] allMaterials, string wp)
        {
            DataTable dataD = new DataTable();

            dataD.Columns.Add("KNNAM");
            dataD.Columns.Add("KNART");
            dataD.Columns.Add("KNSTA");

            string layerM = "";
            string compN = "";

            foreach (string s in allMaterials)
            {
                layerM = wp.Substring(3, 3);

                if (!layerM.Equals(""))
                {
                    // wp has the same six-character requirement as in createDependencies. In the
                    // LIKE pattern, % matches any suffix, so E25_231201_% finds both the _SEL and
                    // the _QTY dependency; _ is itself a one-character wildcard in LIKE.
                    compN = layerM + "_" + s + "_%";
                    Debug.WriteLine(compN);
                    dataD.Merge(loadDependency(compN));
                }
            }

            return dataD;
        }

        //For SPR: E25_231201_SEL
        public DataTable loadDependency(string name)
        {
            // Reads the CUKB rows whose KNNAM matches the LIKE pattern in name and returns them in
            // the same three-column shape. If the destination is null, an empty table with the
            // columns is returned. Any failure is rethrown as a plain Exception with the original
            // message.
            DataTable dataD = new DataTable();

            dataD.Columns.Add("KNNAM");
            dataD.Columns.Add("KNART");
            dataD.Columns.Add("KNSTA");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {

                    RfcRepository rfcRepository = rfcDestination.Repository;

                    //Read table
                    IRfcFunction zptPartData = rfcRepository.CreateFunction("RFC_READ_TABLE");
                    zptPartData.SetValue("QUERY_TABLE", "CUKB");
                    zptPartData.SetValue("DELIMITER", ";");
                    zptPartData.SetValue("NO_DATA", "");

                    //Set the fields.
                    IRfcTable zptPartData_Fields = zptPartData.GetTable("FIELDS");

                    // Dependency
                    zptPartData_Fields.Append();
                    zptPartData_Fields.SetValue("FIELDNAME", "KNNAM");

                    // Type
                    zptPartData_Fields.Append();
                    zptPartData_Fields.SetValue("FIELDNAME", "KNART");

                    // Status
                    zptPartData_Fields.Append();
                    zptPartData_Fields.SetValue("FIELDNAME", "KNSTA");

                    //Set the where condition.
                    IRfcTable zptPartData_Options = zptPartData.GetTable("OPTIONS");

                    // Elements
                    zptPartData_Options.Append();
                    zptPartData_Options.SetValue("TEXT", "KNNAM LIKE '" + EscapeLiteral(name) + "'");

                    zptPartData.Invoke(rfcDestination);

                    IRfcTable result = zptPartData.GetTable("DATA");

                    foreach (IRfcStructure row in result)
                    {

                        var getField = row.GetValue("WA").ToString();
                        // Split indexes follow the FIELDS order: 0 KNNAM, 1 KNART, 2 KNSTA; Trim
                        // removes the fixed-width padding.
                        string[] myField = getField.Split(';');

                        DataRow rowD = dataD.NewRow();

                        rowD["KNNAM"] = myField[0].ToString().Trim();
                        rowD["KNART"] = myField[1].ToString().Trim();
                        rowD["KNSTA"] = myField[2].ToString().Trim();

                        dataD.Rows.Add(rowD);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Get Prod. Order (AFPO) error: " + e.Message);
            }

            return dataD;
        }
    }
}
