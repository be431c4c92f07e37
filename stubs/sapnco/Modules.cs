// Stand-in of the SAP system (see SapSystem.cs): the function modules beside RFC_READ_TABLE and the
// variant tables, each plain and computed from the stand-in's tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAP.Middleware.Connector
{
    using Row = Dictionary<string, string>;

    static class Modules
    {
        static string Get(Row row, string field) { return SapSystem.Get(row, field); }
        static List<Row> Rows(string table) { return SapSystem.Rows(table); }
        static void Save(string table, List<Row> rows) { SapSystem.Save(table, rows); }
        static IEnumerable<RfcStructure> Lines(RfcFunction f, string table) { return SapSystem.Lines(f, table); }
        static void AddLine(RfcFunction f, string table, params string[] fieldsAndValues) { SapSystem.AddLine(f, table, fieldsAndValues); }

        // The same key: numbers as numbers, so that 000010 is 10
        static bool Same(string a, string b) { return Condition.Compare(a ?? "", b ?? "") == 0; }

        static decimal Number(string value)
        {
            decimal n;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        static string Text(decimal n) { return n.ToString("0.###", CultureInfo.InvariantCulture); }
        static string Today { get { return DateTime.Now.ToString("yyyy-MM-dd"); } }

        // A message of RETURN, in the columns of BAPIRETURN (or BAPIRET2 for the BAPIs that use it)
        static void Message(RfcFunction f, string type, string code, string message, string v1 = "", string v2 = "")
        {
            AddLine(f, "RETURN", "TYPE", type, "CODE", code, "MESSAGE", message, "LOG_NO", "", "LOG_MSG_NO", "",
                "MESSAGE_V1", v1, "MESSAGE_V2", v2, "MESSAGE_V3", "", "MESSAGE_V4", "");
        }

        // Dependencies: CUKB (name, type, status, change number), CUKBT (descriptions), DEPSOURCE (source lines)

        public static void MaintainDependency(RfcFunction f)
        {
            string name = f.GetString("DEPENDENCY");
            if (name == "")
                throw SapSystem.AbapException("ERROR", "Enter a dependency name");
            IRfcStructure data = f.GetStructure("DEPENDENCY_DATA");

            List<Row> cukb = Rows("CUKB");
            cukb.RemoveAll(r => Get(r, "KNNAM") == name);
            cukb.Add(new Row { { "KNNAM", name }, { "KNART", data.GetString("DEP_TYPE") }, { "KNSTA", data.GetString("STATUS") },
                { "AENNR", f.GetString("CHANGE_NO") }, { "DATUV", Today } });
            Save("CUKB", cukb);

            List<Row> texts = Rows("CUKBT");
            texts.RemoveAll(r => Get(r, "KNNAM") == name);
            texts.AddRange(Lines(f, "DESCRIPTION").Select(l => new Row { { "KNNAM", name }, { "SPRAS", l.GetString("LANGUAGE") }, { "KNKTX", l.GetString("DESCRIPT") } }));
            Save("CUKBT", texts);

            List<Row> source = Rows("DEPSOURCE");
            source.RemoveAll(r => Get(r, "KNNAM") == name);
            source.AddRange(Lines(f, "SOURCE").Select(l => new Row { { "KNNAM", name }, { "LINE_NO", l.GetString("LINE_NO") }, { "LINE", l.GetString("LINE") } }));
            Save("DEPSOURCE", source);
        }

        public static void ReadDependency(RfcFunction f)
        {
            string name = f.GetString("DEPENDENCY");
            if (!Rows("CUKB").Any(r => Get(r, "KNNAM") == name))
                throw SapSystem.AbapException("NOT_FOUND", "Dependency " + name + " does not exist");
            foreach (Row line in Rows("DEPSOURCE").Where(r => Get(r, "KNNAM") == name).OrderBy(r => Number(Get(r, "LINE_NO"))))
                AddLine(f, "SOURCE", "LINE_NO", Get(line, "LINE_NO"), "LINE", Get(line, "LINE"));
        }

        // BOMs: MAST links a material, plant and usage to a BOM (STLNR), whose items stand in STPO

        static IEnumerable<Row> BomItems(List<Row> mast, List<Row> stpo, string material, string plant, string usage)
        {
            Row link = mast.FirstOrDefault(r => Get(r, "MATNR") == material && Get(r, "WERKS") == plant && Get(r, "STLAN") == usage);
            return link == null ? Enumerable.Empty<Row>()
                : stpo.Where(r => Get(r, "STLNR") == Get(link, "STLNR")).OrderBy(r => Number(Get(r, "POSNR")));
        }

        public static void ReadBom(RfcFunction f)
        {
            List<Row> cukb = Rows("CUKB");
            foreach (Row item in BomItems(Rows("MAST"), Rows("STPO"), f.GetString("MATERIAL"), f.GetString("PLANT"), f.GetString("BOM_USAGE")))
            {
                AddLine(f, "T_STPO", "ITEM_NO", Get(item, "POSNR"), "ITEM_CATEG", Get(item, "POSTP"), "COMPONENT", Get(item, "IDNRK"),
                    "COMP_QTY", Get(item, "MENGE"), "COMP_UNIT", Get(item, "MEINS"));
                string dependency = Get(item, "KNNAM");
                if (dependency == "")
                    continue;
                Row dep = cukb.FirstOrDefault(r => Get(r, "KNNAM") == dependency) ?? new Row();
                AddLine(f, "T_DEP_DATA", "ITEM_NO", Get(item, "POSNR"), "COMPONENT", Get(item, "IDNRK"), "DEP_EXTERN", dependency,
                    "DEP_TYPE", Get(dep, "KNART"), "STATUS", Get(dep, "KNSTA"));
            }
        }

        // The BOM of MTNRV in WERKS for the quantity EMENG, every level when MEHRS is set
        public static void ExplodeBom(RfcFunction f)
        {
            string plant = f.GetString("WERKS"), usage = f.GetString("STLAN");
            bool allLevels = f.GetString("MEHRS") != "";
            decimal quantity = f.GetString("EMENG") == "" ? 1 : Number(f.GetString("EMENG"));
            List<Row> texts = Rows("MAKT"), mast = Rows("MAST"), stpo = Rows("STPO");
            var stack = new Stack<Tuple<string, decimal, int>>();
            stack.Push(Tuple.Create(f.GetString("MTNRV"), quantity, 1));
            while (stack.Count > 0)
            {
                var parent = stack.Pop();
                // A material with no BOM for this plant and usage, the top one included, adds no
                // line here; the SAP BOM explosion this imitates raises an exception when the top
                // material has no BOM.
                foreach (Row item in BomItems(mast, stpo, parent.Item1, plant, usage).Reverse())
                {
                    decimal itemQuantity = parent.Item2 * Number(Get(item, "MENGE"));
                    Row text = texts.FirstOrDefault(t => Get(t, "MATNR") == Get(item, "IDNRK")) ?? new Row();
                    AddLine(f, "STB", "STUFE", parent.Item3.ToString(), "POSNR", Get(item, "POSNR"), "POSTP", Get(item, "POSTP"),
                        "IDNRK", Get(item, "IDNRK"), "OJTXP", Get(text, "MAKTX"), "MNGKO", Text(itemQuantity), "MEINS", Get(item, "MEINS"),
                        "WERKS", plant, "STLNR", Get(item, "STLNR"), "CUOBJ", f.GetString("CUOBJ"));
                    if (allLevels)
                        stack.Push(Tuple.Create(Get(item, "IDNRK"), itemQuantity, parent.Item3 + 1));
                }
            }
        }

        // MD04: plant stock, then receipts (+) and requirements (-) by date, with the available quantity
        public static void StockRequirements(RfcFunction f)
        {
            string material = f.GetString("MATNR"), plant = f.GetString("WERKS");
            // Only sales order items, planned orders and purchase order items count as elements
            // here, while MD04 also lists other MRP elements such as production orders and
            // reservations.
            var elements = new List<Tuple<string, string, string, string, decimal>>();
            List<Row> scheduleLines = Rows("VBEP"), deliveryDates = Rows("EKET");
            foreach (Row r in Rows("VBAP").Where(r => Get(r, "MATNR") == material && Get(r, "WERKS") == plant))
            {
                Row line = scheduleLines.FirstOrDefault(l => Get(l, "VBELN") == Get(r, "VBELN") && Same(Get(l, "POSNR"), Get(r, "POSNR"))) ?? new Row();
                elements.Add(Tuple.Create(Get(line, "EDATU"), "VC", "Order", Get(r, "VBELN") + "/" + Get(r, "POSNR"), -Number(Get(r, "KWMENG"))));
            }
            foreach (Row r in Rows("PLAF").Where(r => Get(r, "MATNR") == material && Get(r, "PLWRK") == plant))
                elements.Add(Tuple.Create(Get(r, "PEDTR"), "PA", "PldOrd", Get(r, "PLNUM"), Number(Get(r, "GSMNG"))));
            foreach (Row r in Rows("EKPO").Where(r => Get(r, "MATNR") == material && Get(r, "WERKS") == plant))
            {
                Row line = deliveryDates.FirstOrDefault(l => Get(l, "EBELN") == Get(r, "EBELN") && Same(Get(l, "EBELP"), Get(r, "EBELP"))) ?? new Row();
                elements.Add(Tuple.Create(Get(line, "EINDT"), "BE", "PO item", Get(r, "EBELN") + "/" + Get(r, "EBELP"), Number(Get(r, "MENGE"))));
            }

            decimal available = Rows("MARD").Where(r => Get(r, "MATNR") == material && Get(r, "WERKS") == plant).Sum(r => Number(Get(r, "LABST")));
            AddLine(f, "MDEZX", "DAT00", Today, "DELKZ", "WB", "DELB0", "Plnt stock", "EXTRA", "", "MNG01", Text(available), "MNG04", Text(available));
            foreach (var e in elements.OrderBy(e => e.Item1))
            {
                available += e.Item5;
                AddLine(f, "MDEZX", "DAT00", e.Item1, "DELKZ", e.Item2, "DELB0", e.Item3, "EXTRA", e.Item4, "MNG01", Text(e.Item5), "MNG04", Text(available));
            }
        }

        // Purchase orders: EKKO, EKPO, EKKN (account assignment) and EKET (schedule lines)
        public static void CreatePurchaseOrder(RfcFunction f)
        {
            IRfcStructure header = f.GetStructure("PO_HEADER");
            List<RfcStructure> items = Lines(f, "PO_ITEMS").OrderBy(i => Number(i.GetString("PO_ITEM"))).ToList();
            if (items.Count == 0)
            {
                Message(f, "E", "06046", "No items transferred");
                return;
            }
            List<Row> marc = Rows("MARC");
            foreach (RfcStructure item in items)
                if (!marc.Any(m => Get(m, "MATNR") == item.GetString("PUR_MAT") && Get(m, "WERKS") == item.GetString("PLANT")))
                {
                    Message(f, "E", "06042", "Material " + item.GetString("PUR_MAT") + " not maintained in plant " + item.GetString("PLANT"), item.GetString("PUR_MAT"), item.GetString("PLANT"));
                    return;
                }

            List<Row> ekko = Rows("EKKO"), ekpo = Rows("EKPO"), ekkn = Rows("EKKN"), eket = Rows("EKET");
            string number = SapSystem.NextNumber(ekko, "EBELN", 4500000001);
            ekko.Add(new Row { { "EBELN", number }, { "BSART", header.GetString("DOC_TYPE") }, { "EKORG", header.GetString("PURCH_ORG") },
                { "EKGRP", header.GetString("PUR_GROUP") }, { "LIFNR", header.GetString("VENDOR") }, { "BEDAT", header.GetString("DOC_DATE") } });
            foreach (RfcStructure item in items)
            {
                string itemNo = item.GetString("PO_ITEM");
                RfcStructure account = Lines(f, "PO_ITEM_ACCOUNT_ASSIGNMENT").FirstOrDefault(a => Same(a.GetString("PO_ITEM"), itemNo)) ?? new RfcStructure();
                RfcStructure schedule = Lines(f, "PO_ITEM_SCHEDULES").FirstOrDefault(s => Same(s.GetString("PO_ITEM"), itemNo)) ?? new RfcStructure();
                string quantity = schedule.GetString("QUANTITY") != "" ? schedule.GetString("QUANTITY") : account.GetString("QUANTITY");
                ekpo.Add(new Row { { "EBELN", number }, { "EBELP", itemNo }, { "MATNR", item.GetString("PUR_MAT") }, { "WERKS", item.GetString("PLANT") },
                    { "KNTTP", item.GetString("ACCTASSCAT") }, { "NETPR", item.GetString("NET_PRICE") }, { "MENGE", quantity } });
                ekkn.Add(new Row { { "EBELN", number }, { "EBELP", itemNo }, { "ZEKKN", "01" }, { "VBELN", account.GetString("SD_DOC") },
                    { "VBELP", account.GetString("SDOC_ITEM") }, { "PS_PSP_PNR", account.GetString("WBS_ELEM_E") }, { "MENGE", account.GetString("QUANTITY") } });
                eket.Add(new Row { { "EBELN", number }, { "EBELP", itemNo }, { "ETENR", "0001" }, { "EINDT", schedule.GetString("DELIV_DATE") }, { "MENGE", quantity } });
            }
            Save("EKKO", ekko); Save("EKPO", ekpo); Save("EKKN", ekkn); Save("EKET", eket);
            f.SetValue("PURCHASEORDER", number);
            Message(f, "S", "06017", "Standard PO created under the number " + number, "Standard PO", number);
        }

        // Handling units: VEKP (header; STATUS 0001 planned, 0020 packed at a storage location, 0030 in stock) and VEPO (items)

        static Row HandlingUnit(List<Row> vekp, string exid)
        {
            return vekp.FirstOrDefault(h => exid != "" && Same(Get(h, "EXIDV"), exid));
        }

        public static void CreateHandlingUnit(RfcFunction f)
        {
            IRfcStructure proposal = f.GetStructure("HEADERPROPOSAL");
            List<Row> vekp = Rows("VEKP");
            string venum = SapSystem.NextNumber(vekp, "VENUM", 1).PadLeft(10, '0');
            string exidv = SapSystem.NextNumber(vekp, "EXIDV", 1).PadLeft(20, '0');
            vekp.Add(new Row { { "VENUM", venum }, { "EXIDV", exidv }, { "VHILM", proposal.GetString("PACK_MAT") }, { "STATUS", "0001" },
                { "EXIDV2", "" }, { "WERKS", proposal.GetString("PLANT") }, { "ERDAT", Today } });
            Save("VEKP", vekp);
            IRfcStructure hu = f.GetStructure("HUHEADER");
            hu.SetValue("HU_ID", venum);
            hu.SetValue("HU_EXID", exidv);
            hu.SetValue("PACK_MAT", proposal.GetString("PACK_MAT"));
        }

        public static void PackHandlingUnit(RfcFunction f)
        {
            List<Row> vekp = Rows("VEKP"), vepo = Rows("VEPO");
            Row hu = HandlingUnit(vekp, f.GetString("HUKEY"));
            if (hu == null)
            {
                Message(f, "E", "HUGENERAL051", "Handling unit " + f.GetString("HUKEY") + " does not exist", f.GetString("HUKEY"));
                return;
            }
            IRfcStructure item = f.GetStructure("ITEMPROPOSAL");
            string position = SapSystem.NextNumber(vepo.Where(p => Get(p, "VENUM") == Get(hu, "VENUM")).ToList(), "VEPOS", 1).PadLeft(6, '0');
            vepo.Add(new Row { { "VENUM", Get(hu, "VENUM") }, { "VEPOS", position }, { "VBELN", "" }, { "POSNR", "" },
                { "VEMNG", item.GetString("PACK_QTY") }, { "MATNR", item.GetString("MATERIAL") }, { "WERKS", item.GetString("PLANT") },
                { "LGORT", item.GetString("STGE_LOC") }, { "SOBKZ", item.GetString("SPEC_STOCK") }, { "SONUM", item.GetString("SP_STCK_NO") }, { "SERAIL", "" } });
            if (Get(hu, "STATUS") == "0001")
                hu["STATUS"] = "0020";
            if (Get(hu, "WERKS") == "")
                hu["WERKS"] = item.GetString("PLANT");
            Save("VEPO", vepo); Save("VEKP", vekp);
            Message(f, "S", "HUGENERAL000", "Material " + item.GetString("MATERIAL") + " packed in handling unit " + Get(hu, "EXIDV"), item.GetString("MATERIAL"));
        }

        public static void ListHandlingUnits(RfcFunction f)
        {
            List<Row> vekp = Rows("VEKP"), vepo = Rows("VEPO");
            foreach (RfcStructure key in Lines(f, "HUNUMBERS").ToList())
            {
                Row hu = HandlingUnit(vekp, key.GetString("HU_EXID"));
                if (hu == null)
                    continue;
                AddLine(f, "HUHEADER", "HU_ID", Get(hu, "VENUM"), "HU_EXID", Get(hu, "EXIDV"), "PACK_MAT", Get(hu, "VHILM"), "STATUS", Get(hu, "STATUS"), "PLANT", Get(hu, "WERKS"));
                if (f.GetString("ONLYKEYS") == "X")
                    continue;
                foreach (Row p in vepo.Where(p => Get(p, "VENUM") == Get(hu, "VENUM")))
                    AddLine(f, "HUITEM", "HU_EXID", Get(hu, "EXIDV"), "HU_ITEM_NUMBER", Get(p, "VEPOS"), "MATERIAL", Get(p, "MATNR"),
                        "PACK_QTY", Get(p, "VEMNG"), "PLANT", Get(p, "WERKS"), "STGE_LOC", Get(p, "LGORT"), "SPEC_STOCK", Get(p, "SOBKZ"), "SP_STCK_NO", Get(p, "SONUM"));
            }
        }

        // Transfer postings (311 and the like): the stock leaves STGE_LOC for MOVE_STLOC (the same location
        // without one), from MSKA for sales order stock (E), else from MARD; MKPF and MSEG keep the document
        public static void PostGoodsMovement(RfcFunction f)
        {
            List<Row> mska = Rows("MSKA"), mard = Rows("MARD"), mkpf = Rows("MKPF"), mseg = Rows("MSEG");
            List<RfcStructure> items = Lines(f, "GOODSMVT_ITEM").ToList();
            if (items.Count == 0)
            {
                Message(f, "E", "M7018", "No items transferred");
                return;
            }
            foreach (RfcStructure item in items)
            {
                string target = item.GetString("MOVE_STLOC") == "" ? item.GetString("STGE_LOC") : item.GetString("MOVE_STLOC");
                Row from = Stock(item, item.GetString("STGE_LOC"), mska, mard, false);
                decimal quantity = Number(item.GetString("ENTRY_QNT"));
                string field = item.GetString("SPEC_STOCK") == "E" ? "KALAB" : "LABST";
                if (from == null || Number(Get(from, field)) < quantity)
                {
                    Message(f, "E", "M7021", "Deficit of unrestricted-use stock of " + item.GetString("MATERIAL") + " in " + item.GetString("PLANT") + " " + item.GetString("STGE_LOC"), item.GetString("MATERIAL"));
                    return;
                }
                from[field] = Text(Number(Get(from, field)) - quantity);
                Row to = Stock(item, target, mska, mard, true);
                to[field] = Text(Number(Get(to, field)) + quantity);
            }

            string document = SapSystem.NextNumber(mkpf, "MBLNR", 4900000001);
            IRfcStructure header = f.GetStructure("GOODSMVT_HEADER");
            mkpf.Add(new Row { { "MBLNR", document }, { "MJAHR", DateTime.Now.Year.ToString() }, { "BUDAT", header.GetString("PSTNG_DATE") },
                { "BLDAT", header.GetString("DOC_DATE") }, { "GMCODE", f.GetStructure("GOODSMVT_CODE").GetString("GM_CODE") } });
            int line = 0;
            foreach (RfcStructure item in items)
                mseg.Add(new Row { { "MBLNR", document }, { "ZEILE", (++line).ToString("0000") }, { "BWART", item.GetString("MOVE_TYPE") },
                    { "MATNR", item.GetString("MATERIAL") }, { "WERKS", item.GetString("PLANT") }, { "LGORT", item.GetString("STGE_LOC") },
                    { "UMLGO", item.GetString("MOVE_STLOC") == "" ? item.GetString("STGE_LOC") : item.GetString("MOVE_STLOC") },
                    { "SOBKZ", item.GetString("SPEC_STOCK") }, { "KDAUF", item.GetString("SALES_ORD") }, { "KDPOS", item.GetString("S_ORD_ITEM") },
                    { "MENGE", item.GetString("ENTRY_QNT") } });

            List<Row> vekp = Rows("VEKP"), vepo = Rows("VEPO");
            foreach (RfcStructure huLine in Lines(f, "GOODSMVT_SERV_PART_DATA"))
            {
                Row hu = HandlingUnit(vekp, huLine.GetString("HU_NUMBER"));
                if (hu == null)
                    continue;
                hu["STATUS"] = "0030";
                foreach (Row p in vepo.Where(p => Get(p, "VENUM") == Get(hu, "VENUM")))
                {
                    RfcStructure moved = items.FirstOrDefault(i => i.GetString("MATERIAL") == Get(p, "MATNR") && i.GetString("MOVE_STLOC") != "");
                    if (moved != null)
                        p["LGORT"] = moved.GetString("MOVE_STLOC");
                }
            }
            // The tables are saved as soon as the movement is posted; the SAP goods movement BAPI
            // this imitates keeps its posting only after a separate commit call.
            Save("MSKA", mska); Save("MARD", mard); Save("MKPF", mkpf); Save("MSEG", mseg); Save("VEKP", vekp); Save("VEPO", vepo);

            IRfcStructure result = f.GetStructure("GOODSMVT_HEADRET");
            result.SetValue("MAT_DOC", document);
            result.SetValue("DOC_YEAR", DateTime.Now.Year.ToString());
            f.SetValue("MATERIALDOCUMENT", document);
        }

        static Row Stock(RfcStructure item, string location, List<Row> mska, List<Row> mard, bool create)
        {
            bool salesOrder = item.GetString("SPEC_STOCK") == "E";
            List<Row> table = salesOrder ? mska : mard;
            Row stock = table.FirstOrDefault(s => Get(s, "MATNR") == item.GetString("MATERIAL") && Get(s, "WERKS") == item.GetString("PLANT")
                && Get(s, "LGORT") == location && (!salesOrder || (Same(Get(s, "VBELN"), item.GetString("SALES_ORD")) && Same(Get(s, "POSNR"), item.GetString("S_ORD_ITEM")))));
            if (stock == null && create)
            {
                stock = new Row { { "MATNR", item.GetString("MATERIAL") }, { "WERKS", item.GetString("PLANT") }, { "LGORT", location } };
                if (salesOrder)
                {
                    stock["VBELN"] = item.GetString("SALES_ORD");
                    stock["POSNR"] = item.GetString("S_ORD_ITEM");
                    stock["SOBKZ"] = "E";
                }
                table.Add(stock);
            }
            return stock;
        }

        // Activity allocation (KB21N): COBK (document) and COEP (its items)
        public static void PostActivityAllocation(RfcFunction f)
        {
            List<RfcStructure> items = Lines(f, "DOC_ITEMS").ToList();
            if (items.Count == 0)
            {
                Message(f, "E", "BK001", "No items transferred");
                return;
            }
            List<Row> prps = Rows("PRPS");
            RfcStructure unknown = items.FirstOrDefault(i => i.GetString("REC_WBS_EL") != "" && !prps.Any(p => Get(p, "POSID") == i.GetString("REC_WBS_EL")));
            if (unknown != null)
            {
                Message(f, "E", "BK010", "WBS element " + unknown.GetString("REC_WBS_EL") + " does not exist", unknown.GetString("REC_WBS_EL"));
                return;
            }
            IRfcStructure header = f.GetStructure("DOC_HEADER");
            List<Row> cobk = Rows("COBK"), coep = Rows("COEP");
            string document = SapSystem.NextNumber(cobk, "BELNR", 1000000001);
            cobk.Add(new Row { { "BELNR", document }, { "KOKRS", header.GetString("CO_AREA") }, { "BLDAT", header.GetString("DOCDATE") },
                { "BUDAT", header.GetString("POSTGDATE") }, { "USNAM", header.GetString("USERNAME") }, { "VRGNG", "RKL" } });
            int line = 0;
            foreach (RfcStructure item in items)
                coep.Add(new Row { { "BELNR", document }, { "BUZEI", (++line).ToString("000") }, { "SKOSTL", item.GetString("SEND_CCTR") },
                    { "LSTAR", item.GetString("ACTTYPE") }, { "MBGBTR", item.GetString("ACTVTY_QTY") }, { "MEINB", item.GetString("ACTIVITYUN") },
                    { "POSID", item.GetString("REC_WBS_EL") }, { "AUFNR", item.GetString("REC_ORDER") } });
            // The document is saved at once here; the SAP activity allocation BAPI this imitates
            // needs a separate commit call before the posting is kept.
            Save("COBK", cobk); Save("COEP", coep);
            f.SetValue("DOC_NO", document);
            Message(f, "S", "BK003", "Document " + document + " posted", document);
        }
    }
}
