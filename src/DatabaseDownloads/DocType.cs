namespace SAP_NET_App.DatabaseDownloads
{
    //Download item of DownloadItems.xml
    public class DocType
    {
        public string Ident { get; set; }
        public int Index { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public string ClassName { get; set; }

        public DocType()
        {
        }

        /// <summary>
        /// Sets only Ident; Index stays 0 and the other strings stay null.
        /// </summary>
        public DocType(string ident)
        {
            this.Ident = ident;
        }

        /// <summary>
        /// Copies all five fields one for one; a null item throws NullReferenceException.
        /// </summary>
        public DocType(CustomListBoxItem item)
        {
            this.Ident = item.Ident;
            this.Index = item.Index;
            this.Description = item.Description;
            this.FileName = item.FileName;
            this.ClassName = item.ClassName;
        }
    }
}
