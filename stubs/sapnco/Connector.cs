// Replacement of the SAP .NET Connector (sapnco), which no registry serves: only the members
// the program calls. Invoke hands each call to the SAP stand-in (SapSystem.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAP.Middleware.Connector
{
    public static class RfcDestinationManager
    {
        public static RfcDestination GetDestination(string name)
        {
            // Any name gives a destination here and nothing is looked up; the SAP .NET Connector
            // throws when no destination of that name is configured.
            return new RfcDestination(name);
        }
    }

    public class RfcDestination
    {
        public string Name { get; private set; }
        public RfcDestination(string name) { Name = name; }
        public RfcRepository Repository { get { return new RfcRepository(); } }
    }

    public class RfcRepository
    {
        public IRfcFunction CreateFunction(string name)
        {
            if (!SapSystem.Serves(name))
                throw new RfcAbapRuntimeException("FU_NOT_FOUND", "Function module " + name + " not found");
            return new RfcFunction(name);
        }
    }

    public static class RfcSessionManager
    {
        /// <summary>
        /// Both do nothing in this stub; in the SAP .NET Connector, calls made between BeginContext
        /// and EndContext share one stateful connection.
        /// </summary>
        public static void BeginContext(RfcDestination destination) { }
        public static void EndContext(RfcDestination destination) { }
    }

    public class RfcBaseException : Exception
    {
        public RfcBaseException(string message) : base(message) { }
    }

    public class RfcCommunicationException : RfcBaseException
    {
        public RfcCommunicationException(string message) : base(message) { }
    }

    public class RfcLogonException : RfcBaseException
    {
        public RfcLogonException(string message) : base(message) { }
    }

    public class RfcAbapBaseException : RfcBaseException
    {
        public string ErrorCode { get; private set; }
        public RfcAbapBaseException(string errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public class RfcAbapRuntimeException : RfcAbapBaseException
    {
        public RfcAbapRuntimeException(string errorCode, string message) : base(errorCode, message) { }
    }

    public class RfcElementMetadata
    {
        public string Name { get; private set; }
        public RfcElementMetadata(string name) { Name = name; }
    }

    public class RfcLineType
    {
        public IRfcStructure CreateStructure() { return new RfcStructure(); }
    }

    public class RfcTableMetadata
    {
        public RfcLineType LineType { get { return new RfcLineType(); } }
    }

    public interface IRfcStructure
    {
        void SetValue(string name, object value);
        object GetValue(string name);
        string GetString(string name);
    }

    public interface IRfcTable : IEnumerable<IRfcStructure>
    {
        void Append();
        void Insert(IRfcStructure line);
        void SetValue(string name, object value);
        object GetValue(string name);
        int Count { get; }
        int RowCount { get; }
        int ElementCount { get; }
        RfcElementMetadata GetElementMetadata(int index);
        RfcTableMetadata Metadata { get; }
    }

    public interface IRfcParameter
    {
        IRfcTable GetTable();
        IRfcStructure GetStructure();
    }

    public interface IRfcFunction
    {
        void SetValue(string name, object value);
        object GetValue(string name);
        IRfcTable GetTable(string name);
        IRfcStructure GetStructure(string name);
        IRfcParameter this[string name] { get; }
        void Invoke(RfcDestination destination);
    }

    // A line: its fields in the order they were set
    public class RfcStructure : IRfcStructure
    {
        internal readonly List<KeyValuePair<string, object>> Fields = new List<KeyValuePair<string, object>>();

        public void SetValue(string name, object value)
        {
            int i = Fields.FindIndex(f => f.Key == name);
            var field = new KeyValuePair<string, object>(name, value);
            if (i < 0) Fields.Add(field); else Fields[i] = field;
        }

        public object GetValue(string name)
        {
            int i = Fields.FindIndex(f => f.Key == name);
            // A field that was never set reads as an empty string here, where the connector throws
            // for a field name that the line's metadata lacks.
            return i < 0 ? "" : (Fields[i].Value ?? "");
        }

        public string GetString(string name)
        {
            object value = GetValue(name);
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    // A table: its lines and the current line that SetValue and GetValue work on
    public class RfcTable : IRfcTable
    {
        internal readonly List<RfcStructure> Lines = new List<RfcStructure>();
        int current = -1;

        public void Append()
        {
            Lines.Add(new RfcStructure());
            current = Lines.Count - 1;
        }

        // Inserts the line at the current line, which stays on the inserted line
        public void Insert(IRfcStructure line)
        {
            current = Math.Max(current, 0);
            Lines.Insert(current, (RfcStructure)line);
        }

        public void SetValue(string name, object value) { CurrentLine().SetValue(name, value); }
        public object GetValue(string name) { return CurrentLine().GetValue(name); }
        public int Count { get { return Lines.Count; } }
        public int RowCount { get { return Lines.Count; } }

        // The columns: every field that a line holds, in the order they first appear
        List<string> Columns()
        {
            return Lines.SelectMany(l => l.Fields.Select(f => f.Key)).Distinct().ToList();
        }

        public int ElementCount { get { return Columns().Count; } }
        public RfcElementMetadata GetElementMetadata(int index) { return new RfcElementMetadata(Columns()[index]); }
        public RfcTableMetadata Metadata { get { return new RfcTableMetadata(); } }

        RfcStructure CurrentLine()
        {
            if (current < 0 || current >= Lines.Count)
                throw new RfcBaseException("The table has no current line");
            return Lines[current];
        }

        public IEnumerator<IRfcStructure> GetEnumerator() { return Lines.Cast<IRfcStructure>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    class RfcParameter : IRfcParameter
    {
        readonly RfcFunction function;
        readonly string name;
        public RfcParameter(RfcFunction function, string name) { this.function = function; this.name = name; }
        public IRfcTable GetTable() { return function.GetTable(name); }
        public IRfcStructure GetStructure() { return function.GetStructure(name); }
    }

    // A call of a function module: its parameters, scalar, structure or table, made on first use
    public class RfcFunction : IRfcFunction
    {
        public string Name { get; private set; }
        internal readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public RfcFunction(string name) { Name = name; }

        public void SetValue(string name, object value) { Parameters[name] = value; }

        public object GetValue(string name)
        {
            object value;
            // Unknown parameters read as an empty string, and GetTable and GetStructure below make
            // a parameter of any name on first use; the connector throws for a name the function
            // module does not define.
            return Parameters.TryGetValue(name, out value) && value != null ? value : "";
        }

        public string GetString(string name)
        {
            object value = GetValue(name);
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public IRfcTable GetTable(string name) { return Get<RfcTable>(name); }
        public IRfcStructure GetStructure(string name) { return Get<RfcStructure>(name); }
        public IRfcParameter this[string name] { get { return new RfcParameter(this, name); } }

        T Get<T>(string name) where T : new()
        {
            object value;
            if (!Parameters.TryGetValue(name, out value) || !(value is T))
            {
                value = new T();
                Parameters[name] = value;
            }
            return (T)value;
        }

        public void Invoke(RfcDestination destination) { SapSystem.Call(this); }
    }
}
