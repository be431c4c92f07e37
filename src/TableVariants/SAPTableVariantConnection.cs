/*
 * Reads an SAP variant table over RFC into a DataTable and writes lines back through a
 * table-maintenance function module. ReadTableVariant turns the entries, which come one per line
 * and characteristic, into one row per line number, with columns in the order of the
 * characteristics array. It also stores the table name that updateSingleItem and deleteItems later
 * use through CreateMaintainFunction, so a read decides which table they change; before any read
 * they use ORDER_BOM_QTY. Each call fetches the destination again by the NAME app setting.
 */
using SAP.Middleware.Connector;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace SAP_NET_App.TableVariants
{
    //Reads and maintains the entries of an SAP variant table
    public class SAPTableVariantConnection
    {
        RfcDestination rfcDestination;
        string destinationName = ConfigurationManager.AppSettings["NAME"];
        string tableName = "ORDER_BOM_QTY";

        //Characteristics of ORDER_BOM_QTY in the order of the columns ORDER, WP, MATERIAL, QUANTITY
        static readonly string[] characteristics = { "VC_REF_ORDER", "VC_REF_WP", "VC_REF_PT_NUM", "VC_REF_PT_QTY" };

        public DataTable ReadTableVariant(string name)
        {
            tableName = name;
            DataTable dt = new DataTable(name);
            dt.Columns.Add("ID", typeof(string));
            dt.Columns.Add("ORDER", typeof(string));
            dt.Columns.Add("WP", typeof(string));
            dt.Columns.Add("MATERIAL", typeof(string));
            dt.Columns.Add("QUANTITY", typeof(string));

            rfcDestination = RfcDestinationManager.GetDestination(destinationName);
            IRfcFunction readEntries = rfcDestination.Repository.CreateFunction("CARD_TABLE_READ_ENTRIES");
            readEntries.SetValue("VAR_TABLE", name);
            readEntries.Invoke(rfcDestination);

            Dictionary<string, DataRow> lines = new Dictionary<string, DataRow>();
            foreach (IRfcStructure entry in readEntries.GetTable("VAR_TAB_ENTRIES"))
            {
                string lineNo = entry.GetString("VTLINENO");
                if (!lines.ContainsKey(lineNo))
                {
                    // Rows.Add(lineNo) fills only the ID column, and the other columns stay DBNull
                    // until an entry for their characteristic arrives, so a line missing a
                    // characteristic keeps DBNull there.
                    lines[lineNo] = dt.Rows.Add(lineNo);
                }
                // Index i in characteristics maps to DataTable column i + 1 because column 0 is
                // ID. For example, VC_REF_PT_NUM at index 2 goes to column 3, MATERIAL. Entries
                // for any other characteristic are dropped.
                int column = System.Array.IndexOf(characteristics, entry.GetString("VTCHARACT"));
                if (column >= 0)
                {
                    lines[lineNo][column + 1] = entry.GetString("VTVALUE");
                }
            }
            return dt;
        }

        //Changes the line of the item, or adds a line when the item has no ID
        public void updateSingleItem(OrderBOMQty item)
        {
            string[] values = { item.SalesOrder, item.WP, item.Material, item.Quantity };
            IRfcFunction maintain = CreateMaintainFunction("");
            IRfcTable entries = maintain.GetTable("VAR_TAB_ENTRIES");
            // Builds four entries, one per characteristic, all under the item's line number, so
            // the whole line goes in one call; null values are sent as empty strings.
            for (int i = 0; i < characteristics.Length; i++)
            {
                entries.Append();
                entries.SetValue("VTLINENO", item.ID ?? "");
                entries.SetValue("VTCHARACT", characteristics[i]);
                entries.SetValue("VTVALUE", values[i] ?? "");
            }
            // rfcDestination was set by CreateMaintainFunction above, so the call goes to the
            // destination fetched there.
            maintain.Invoke(rfcDestination);
        }

        //Deletes the lines whose IDs the table holds
        public void deleteItems(DataTable table)
        {
            IRfcFunction maintain = CreateMaintainFunction("X");
            IRfcTable entries = maintain.GetTable("VAR_TAB_ENTRIES");
            foreach (DataRow row in table.Rows)
            {
                // Rows without an ID are skipped, and only VTLINENO is filled for a deletion. If
                // no row has an ID, the function is still invoked with an empty entries table.
                if (!string.IsNullOrEmpty(row[0].ToString()))
                {
                    entries.Append();
                    entries.SetValue("VTLINENO", row[0].ToString());
                }
            }
            maintain.Invoke(rfcDestination);
        }

        private IRfcFunction CreateMaintainFunction(string delete)
        {
            rfcDestination = RfcDestinationManager.GetDestination(destinationName);
            IRfcFunction maintain = rfcDestination.Repository.CreateFunction("CAMA_TABLE_MAINTAIN_ENTRIES");
            maintain.SetValue("VAR_TABLE", tableName);
            // The two callers pass "X" to delete and an empty string to change or add.
            maintain.SetValue("FLDELETE", delete);
            return maintain;
        }
    }
}
