/*
 * Copies five fields of a DocType into settable properties, so later changes to this item's
 * properties leave the DocType unchanged.
 */
using SAP_NET_App.DatabaseDownloads;
using System;

namespace SAP_NET_App
{
    public class CustomListBoxItem
    {
        public string Ident { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public string ClassName { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// A null di throws at the first property read.
        /// </summary>
        public CustomListBoxItem(DocType di)
        {
            this.Ident = di.Ident;
            this.Description = di.Description;
            this.FileName = di.FileName;
            this.Index = di.Index;
            this.ClassName = di.ClassName;
        }

    }
}
