// Stand-in of the SAP system, which can't be had here: a plain system behind RfcFunction.Invoke.
// It keeps its tables as JSON files, one per table (TABLE.json: rows as objects, as Json.serialize
// writes them), in the folder that the setting SAP_DATA names, and serves the function modules
// that the program calls, computed from those tables.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SAP.Middleware.Connector
{
    using Row = Dictionary<string, string>;

    public static class SapSystem
    {
        static readonly object sync = new object();

        /// <summary>
        /// BAPI_TRANSACTION_COMMIT is mapped to an empty body here and never sets RETURN. In SAP it
        /// commits the logical unit of work that earlier BAPI calls left open.
        /// </summary>
        static readonly Dictionary<string, Action<RfcFunction>> modules = new Dictionary<string, Action<RfcFunction>>
        {
            { "RFC_READ_TABLE", ReadTable },
            { "CARD_TABLE_READ_ENTRIES", ReadVariantTable },
            { "CAMA_TABLE_MAINTAIN_ENTRIES", MaintainVariantTable },
            { "CAMA_DEPENDENCY_MAINTAIN", Modules.MaintainDependency },
            { "CARD_DEPENDENCY_READ", Modules.ReadDependency },
            { "CSAP_MAT_BOM_READ", Modules.ReadBom },
            { "CS_BOM_EXPL_MAT_V2_RFC", Modules.ExplodeBom },
            { "MD_STOCK_REQUIREMENTS_LIST_API", Modules.StockRequirements },
            { "BAPI_TRANSACTION_COMMIT", f => { } },
            { "BAPI_PO_CREATE", Modules.CreatePurchaseOrder },
            { "BAPI_HU_CREATE", Modules.CreateHandlingUnit },
            { "BAPI_HU_PACK", Modules.PackHandlingUnit },
            { "BAPI_HU_GETLIST", Modules.ListHandlingUnits },
            { "BAPI_GOODSMVT_CREATE", Modules.PostGoodsMovement },
            { "BAPI_ACC_ACTIVITY_ALLOC_POST", Modules.PostActivityAllocation },
        };

        public static bool Serves(string name)
        {
            return modules.ContainsKey(name);
        }

        internal static void Call(RfcFunction function)
        {
            lock (sync)
            {
                modules[function.Name](function);
            }
        }

        // The tables

        static string Folder
        {
            get { return ConfigurationManager.AppSettings["SAP_DATA"] ?? "sapdata"; }
        }

        static string FileOf(string table)
        {
            return Path.Combine(Folder, table + ".json");
        }

        internal static List<Row> Load(string table)
        {
            string file = FileOf(table);
            if (!File.Exists(file))
                return null;
            return JArray.Parse(File.ReadAllText(file)).Children<JObject>()
                .Select(o => o.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.Null ? "" : p.Value.ToString()))
                .ToList();
        }

        internal static List<Row> Rows(string table)
        {
            return Load(table) ?? new List<Row>();
        }

        internal static void Save(string table, List<Row> rows)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FileOf(table), JsonConvert.SerializeObject(rows, Formatting.Indented));
        }

        internal static string Get(Row row, string field)
        {
            string value;
            return row.TryGetValue(field, out value) ? value : "";
        }

        internal static string NextNumber(List<Row> rows, string field, long first)
        {
            long last = rows.Select(r => { long n; return long.TryParse(Get(r, field), out n) ? n : 0; })
                .DefaultIfEmpty(0).Max();
            return Math.Max(last + 1, first).ToString(CultureInfo.InvariantCulture);
        }

        internal static IEnumerable<RfcStructure> Lines(RfcFunction function, string table)
        {
            return ((RfcTable)function.GetTable(table)).Lines;
        }

        internal static void AddLine(RfcFunction function, string table, params string[] fieldsAndValues)
        {
            IRfcTable lines = function.GetTable(table);
            lines.Append();
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
                lines.SetValue(fieldsAndValues[i], fieldsAndValues[i + 1]);
        }

        internal static RfcAbapBaseException AbapException(string key, string message)
        {
            return new RfcAbapBaseException(key, message);
        }

        // RFC_READ_TABLE: the FIELDS of QUERY_TABLE's rows that meet OPTIONS, joined by DELIMITER in DATA's WA
        static void ReadTable(RfcFunction function)
        {
            string table = function.GetString("QUERY_TABLE");
            List<Row> rows = Load(table);
            if (rows == null)
                throw AbapException("TABLE_NOT_AVAILABLE", "Table " + table + " is not available");

            HashSet<string> columns = new HashSet<string>(rows.SelectMany(r => r.Keys));
            List<string> fields = Lines(function, "FIELDS").Select(l => l.GetString("FIELDNAME").Trim()).Where(f => f != "").ToList();
            if (fields.Count == 0)
                fields = rows.SelectMany(r => r.Keys).Distinct().ToList();
            // The requested fields are checked only when the table has rows, and only against the
            // keys those rows carry. On an empty table any field name passes here, while SAP's
            // RFC_READ_TABLE checks FIELDS against the dictionary definition of the table and
            // raises FIELD_NOT_VALID.
            string invalid = fields.FirstOrDefault(f => rows.Count > 0 && !columns.Contains(f));
            if (invalid != null)
                throw AbapException("FIELD_NOT_VALID", "Field " + invalid + " is not in table " + table);

            string where = string.Join(" ", Lines(function, "OPTIONS").Select(l => l.GetString("TEXT")));
            // Field names in OPTIONS are likewise checked only when rows exist. Against an empty
            // table an unknown field gives no OPTION_NOT_VALID here, unlike SAP, which checks the
            // WHERE clause against the table definition.
            Func<Row, bool> condition = new Condition(where, columns, rows.Count > 0).Parse();

            int skip, count;
            int.TryParse(function.GetString("ROWSKIPS"), out skip);
            int.TryParse(function.GetString("ROWCOUNT"), out count);
            IEnumerable<Row> selected = rows.Where(condition).Skip(skip);
            if (count > 0)
                selected = selected.Take(count);

            string delimiter = function.GetString("DELIMITER");
            // Each WA holds the raw values joined by DELIMITER, with no padding, and FIELDS is not
            // filled back with OFFSET, LENGTH and TYPE. SAP's RFC_READ_TABLE pads each value to
            // its field's length and reports those offsets and lengths in FIELDS. It also raises
            // DATA_BUFFER_EXCEEDED when a row is wider than WA, which this code never does.
            foreach (Row row in selected)
                AddLine(function, "DATA", "WA", string.Join(delimiter, fields.Select(f => Get(row, f))));
        }

        // Variant tables: their entries are kept in VTENTRIES, one row per line and characteristic

        static void ReadVariantTable(RfcFunction function)
        {
            string name = function.GetString("VAR_TABLE");
            List<Row> entries = Rows("VTENTRIES").Where(e => Get(e, "VTNAM") == name).ToList();
            if (entries.Count == 0 && !Rows("CUVTAB").Any(t => Get(t, "VTNAM") == name))
                throw AbapException("ERROR", "Variant table " + name + " does not exist");
            foreach (Row e in entries)
                AddLine(function, "VAR_TAB_ENTRIES", "VTLINENO", Get(e, "VTLINENO"), "VTCHARACT", Get(e, "VTCHARACT"), "VTVALUE", Get(e, "VTVALUE"));
        }

        // Changes the lines of VAR_TAB_ENTRIES, adds those without a line number, or deletes them with FLDELETE
        static void MaintainVariantTable(RfcFunction function)
        {
            string name = function.GetString("VAR_TABLE");
            List<Row> all = Rows("VTENTRIES");
            List<RfcStructure> lines = Lines(function, "VAR_TAB_ENTRIES").ToList();
            if (function.GetString("FLDELETE") == "X")
            {
                HashSet<string> deleted = new HashSet<string>(lines.Select(l => l.GetString("VTLINENO")));
                all.RemoveAll(e => Get(e, "VTNAM") == name && deleted.Contains(Get(e, "VTLINENO")));
            }
            else
            {
                string added = NextNumber(all.Where(e => Get(e, "VTNAM") == name).ToList(), "VTLINENO", 1);
                foreach (RfcStructure line in lines)
                {
                    string lineNo = line.GetString("VTLINENO") == "" ? added : line.GetString("VTLINENO");
                    string charact = line.GetString("VTCHARACT");
                    Row entry = all.FirstOrDefault(e => Get(e, "VTNAM") == name && Get(e, "VTLINENO") == lineNo && Get(e, "VTCHARACT") == charact);
                    if (entry == null)
                    {
                        entry = new Row { { "VTNAM", name }, { "VTLINENO", lineNo }, { "VTCHARACT", charact } };
                        all.Add(entry);
                    }
                    entry["VTVALUE"] = line.GetString("VTVALUE");
                }
            }
            Save("VTENTRIES", all);
        }
    }

    // An Open SQL condition of RFC_READ_TABLE's OPTIONS, parsed into a test of a row
    class Condition
    {
        readonly List<string> tokens = new List<string>();
        readonly HashSet<string> columns;
        readonly bool checkFields;
        int pos;

        public Condition(string text, HashSet<string> columns, bool checkFields)
        {
            this.columns = columns;
            this.checkFields = checkFields;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '\'')
                {
                    var literal = new System.Text.StringBuilder("'");
                    i++;
                    while (i < text.Length && !(text[i] == '\'' && (i + 1 >= text.Length || text[i + 1] != '\'')))
                    {
                        literal.Append(text[i]);
                        i += text[i] == '\'' ? 2 : 1;
                    }
                    if (i >= text.Length)
                        throw Error("unterminated literal");
                    i++;
                    tokens.Add(literal.ToString());
                }
                else if ("<>=".IndexOf(c) >= 0)
                {
                    string op = i + 1 < text.Length && "<>=".IndexOf(text[i + 1]) >= 0 ? text.Substring(i, 2) : c.ToString();
                    tokens.Add(op);
                    i += op.Length;
                }
                else if (c == '(' || c == ')' || c == ',')
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else
                {
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && "()<>=,'".IndexOf(text[i]) < 0) i++;
                    tokens.Add(text.Substring(start, i - start));
                }
            }
        }

        public Func<Dictionary<string, string>, bool> Parse()
        {
            if (tokens.Count == 0)
                return row => true;
            var condition = Or();
            if (pos < tokens.Count)
                throw Error("unexpected '" + tokens[pos] + "'");
            return condition;
        }

        static RfcAbapBaseException Error(string message)
        {
            return new RfcAbapBaseException("OPTION_NOT_VALID", "Invalid WHERE condition: " + message);
        }

        string Peek { get { return pos < tokens.Count ? tokens[pos].ToUpperInvariant() : ""; } }

        string Next()
        {
            if (pos >= tokens.Count)
                throw Error("condition ends too early");
            return tokens[pos++];
        }

        void Expect(string token)
        {
            if (Next().ToUpperInvariant() != token)
                throw Error("'" + token + "' expected");
        }

        Func<Dictionary<string, string>, bool> Or()
        {
            var left = And();
            while (Peek == "OR")
            {
                pos++;
                var l = left; var r = And();
                left = row => l(row) || r(row);
            }
            return left;
        }

        Func<Dictionary<string, string>, bool> And()
        {
            var left = Not();
            while (Peek == "AND")
            {
                pos++;
                var l = left; var r = Not();
                left = row => l(row) && r(row);
            }
            return left;
        }

        Func<Dictionary<string, string>, bool> Not()
        {
            if (Peek == "NOT")
            {
                pos++;
                var inner = Not();
                return row => !inner(row);
            }
            if (Peek == "(")
            {
                pos++;
                var inner = Or();
                Expect(")");
                return inner;
            }
            return Comparison();
        }

        string Literal()
        {
            string token = Next();
            if (token.StartsWith("'"))
                return token.Substring(1);
            decimal number;
            if (decimal.TryParse(token, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return token;
            throw Error("value expected instead of '" + token + "'");
        }

        Func<Dictionary<string, string>, bool> Comparison()
        {
            string field = Next().ToUpperInvariant();
            if (checkFields && !columns.Contains(field))
                throw Error("unknown field " + field);
            Func<Dictionary<string, string>, string> value = row => { string v; return row.TryGetValue(field, out v) ? v : ""; };

            bool negate = false;
            if (Peek == "NOT") { negate = true; pos++; }
            string op = Next().ToUpperInvariant();
            Func<Dictionary<string, string>, bool> test;
            switch (op)
            {
                case "LIKE":
                    string pattern = Literal();
                    char escape = '\0';
                    if (Peek == "ESCAPE")
                    {
                        pos++;
                        escape = Literal().FirstOrDefault();
                    }
                    var regex = new System.Text.RegularExpressions.Regex(LikeToRegex(pattern, escape), System.Text.RegularExpressions.RegexOptions.Singleline);
                    test = row => regex.IsMatch(value(row).TrimEnd());
                    break;
                case "BETWEEN":
                    string low = Literal();
                    Expect("AND");
                    string high = Literal();
                    test = row => Compare(value(row), low) >= 0 && Compare(value(row), high) <= 0;
                    break;
                case "IN":
                    Expect("(");
                    var list = new List<string> { Literal() };
                    while (Peek == ",") { pos++; list.Add(Literal()); }
                    Expect(")");
                    test = row => list.Any(v => Compare(value(row), v) == 0);
                    break;
                default:
                    if (negate)
                        throw Error("NOT before " + op);
                    string operand = Literal();
                    Func<int, bool> accept;
                    switch (op)
                    {
                        case "EQ": case "=": accept = c => c == 0; break;
                        case "NE": case "<>": case "><": accept = c => c != 0; break;
                        case "GT": case ">": accept = c => c > 0; break;
                        case "GE": case ">=": case "=>": accept = c => c >= 0; break;
                        case "LT": case "<": accept = c => c < 0; break;
                        case "LE": case "<=": case "=<": accept = c => c <= 0; break;
                        default: throw Error("unknown operator " + op);
                    }
                    test = row => accept(Compare(value(row), operand));
                    break;
            }
            return negate ? (row => !test(row)) : test;
        }

        // Numbers compare as numbers, all else as text without trailing blanks
        internal static int Compare(string a, string b)
        {
            decimal x, y;
            if (decimal.TryParse(a, NumberStyles.Number, CultureInfo.InvariantCulture, out x)
                && decimal.TryParse(b, NumberStyles.Number, CultureInfo.InvariantCulture, out y))
                return x.CompareTo(y);
            return Math.Sign(string.CompareOrdinal(a.TrimEnd(), b.TrimEnd()));
        }

        static string LikeToRegex(string pattern, char escape)
        {
            var regex = new System.Text.StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (escape != '\0' && c == escape && i + 1 < pattern.Length)
                    regex.Append(System.Text.RegularExpressions.Regex.Escape(pattern[++i].ToString()));
                else if (c == '%')
                    regex.Append(".*");
                else if (c == '_')
                    regex.Append('.');
                else
                    regex.Append(System.Text.RegularExpressions.Regex.Escape(c.ToString()));
            }
            return regex.Append('$').ToString();
        }
    }
}
