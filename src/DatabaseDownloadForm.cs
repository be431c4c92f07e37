/*
 * Loads the download items from DownloadItems.xml in the configured directory into a checked list.
 * On Download it starts one BackgroundWorker per checked item, and each worker picks a download
 * class by the item's description, handing it the worker, a progress bar, the destination name and
 * the section count. Each job gets its own start label, CustomProgressBar and done label, placed
 * 60 pixels below the previous job's and tracked in shared lists and offset counters that the
 * Download button clears and resets. Progress and completion reach the controls through
 * Invoke-guarded setters. Checked positions are kept in user settings between sessions, and the
 * Admin tab adds new items to the XML and can write a class file from a template.
 */
using Newtonsoft.Json;
using SAP_NET_App.DatabaseDownloads;
using SAP_NET_App.DownloadClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace SAP_NET_App
{
    public partial class DatabaseDownloadForm : Form
    {
        /// <summary>
        /// Control fields that InitializeComponent creates, lays out and wires to the event
        /// handlers of this class.
        /// </summary>
        private Panel panelDatabaseDownload;
        private ListBox listBoxConsole;
        private Button buttonDownloadAll;
        private CheckedListBox checkedListBoxScope;
        private Button buttonDownloadFolder;
        private TextBox textBoxPlant;
        private GroupBox groupBox1;
        private Label labelPlant;
        private Label labelLeaveEmpty;
        private TextBox textBoxSalesOrder;
        private Label labelOrder;
        private TextBox textBoxServicePlant;
        private Label label1;
        private Button buttonCheckLastUpdate;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Label label2;
        private Button buttonCreateDownloadItem;
        private TextBox textBoxDownloadItemDescription;
        private TextBox textBoxDownloadItemFilename;
        private Label label3;
        private Button buttonReloadList;
        private CheckBox checkBoxRFCTemplate;
        private Label label4;
        private TextBox textBoxClassname;
        private Label label5;
        /// <summary>
        /// The "NAME" app setting. Most download classes take it as their destination argument, and
        /// it is also the subfolder under the output directory where the .json files are looked for
        /// and opened.
        /// </summary>
        private string destinationName = ConfigurationManager.AppSettings["NAME"];
        /// <summary>
        /// The "DI_DIRECTORY" app setting with a trailing backslash, so file names can be appended
        /// directly, as in di_path + "DownloadItems.xml".
        /// </summary>
        private string di_path = ConfigurationManager.AppSettings["DI_DIRECTORY"] + @"\";
        /// <summary>
        /// Passed unchanged to every download class as its section count. The value is 100, which
        /// matches a percentage scale.
        /// </summary>
        private int pbSections = 100;

        /// <summary>
        /// Vertical offsets for the next job's start label, progress bar and done label. They are
        /// always incremented together by 60 and reset together to 0, so the three values stay
        /// equal.
        /// </summary>
        public int pbx = 0;
        public int lsx = 0;
        public int ldx = 0;

        /// <summary>
        /// Every progress bar and label created for jobs since the last Download click, kept so the
        /// next click can remove them from the panel.
        /// </summary>
        public List<CustomProgressBar> allCustomProgressBars = new List<CustomProgressBar>();
        public List<Label> allLables = new List<Label>() { };

        /// <summary>
        /// Builds the controls first, because InitializeDownloadItems fills checkedListBoxScope and
        /// fails if that control does not exist yet.
        /// </summary>
        public DatabaseDownloadForm()
        {
            InitializeComponent();
            InitializeDownloadItems();
        }

        /// <summary>
        /// Creates this job's progress controls, then runs the download for one item on a
        /// BackgroundWorker so the UI thread stays responsive.
        /// </summary>
        public void startBackgroundJob(DatabaseDownloads.DocType di)
        {
            CustomProgressBar pb = new CustomProgressBar();
            Label labelStart = new Label();
            labelStart.Text = "Progress: " + di.Description;
            Label labelDone = new Label();
            allLables.Add(labelStart);
            allLables.Add(labelDone);
            // Placement uses the current offsets before they are increased. The first job's label,
            // bar and done label sit at y = 10, 25 and 50, and the second job's at 70, 85 and 110.
            InitProgressControls(labelStart, labelDone, pb);
            allCustomProgressBars.Add(pb);
            pbx += 60;
            lsx += 60;
            ldx += 60;
            BackgroundWorker bw = new BackgroundWorker();
            // Must be true, or any ReportProgress call made through this worker by a download
            // class throws InvalidOperationException.
            bw.WorkerReportsProgress = true;
            bw.DoWork += new DoWorkEventHandler(
            delegate (object o, DoWorkEventArgs args)
            {
                // Runs on a thread-pool thread. An exception thrown here is caught by the
                // BackgroundWorker and shows up as args.Error in the completion handler.
                callClass(di, bw, pb);
            });
            bw.ProgressChanged += new ProgressChangedEventHandler(
            delegate (object o, ProgressChangedEventArgs args)
            {
                // The reported percentage sets both the bar value and its text. The bar's Value
                // setter rejects numbers outside its range.
                SetProgressBar(pb, args.ProgressPercentage, args.ProgressPercentage.ToString());
            });
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
            delegate (object o, RunWorkerCompletedEventArgs args)
            {
                // The done label shows either "Done!" or the message of the exception that ended
                // the job.
                SetLabel(labelDone, args.Error == null ? "Done!" : args.Error.Message);
            });
            bw.RunWorkerAsync();
        }


        /// <summary>
        /// Chooses the download class by matching the item's Description exactly against the
        /// strings below, so the Description in DownloadItems.xml must match one of them character
        /// for character. An unmatched description runs nothing, and the job still finishes as
        /// "Done!". Most classes get the worker in their constructor and the bar, destination name
        /// and pbSections in the call, but some branches omit the destination, and some make
        /// several calls in sequence that share one progress bar.
        /// </summary>
        private void callClass(DatabaseDownloads.DocType di, BackgroundWorker worker, CustomProgressBar pb)
        {
            switch (di.Description)
            {
                case "Sales Orders (VBAK)":
                    SalesOrderVBAK clsS = new SalesOrderVBAK(worker); ;
                    clsS.GetSalesOrders(pb, destinationName, pbSections);
                    break;
                case "Sales Order Items (VBAP)":
                    SalesOrderItemsVBAP clsSOI = new SalesOrderItemsVBAP(worker);
                    clsSOI.GetSalesOrderItems(pb, destinationName, pbSections);
                    break;
                case "BOM - Material Link (MAST)":
                    MaterialBOMLinkMAST clsMBL = new MaterialBOMLinkMAST(worker);
                    clsMBL.GetMaterialBOMLink(pb, destinationName, pbSections);
                    break;
                case "BOM - ProBeam in 5451":
                    CSAP_MAT_BOM_READ_VC_PROBEAM clsS51 = new CSAP_MAT_BOM_READ_VC_PROBEAM(worker);
                    // Two configuration names are read, and for each the items are fetched before
                    // the dependencies, all through the same progress bar.
                    clsS51.GetBOMitems(pb, destinationName, pbSections, "VC_PROBEAM");
                    clsS51.GetBOMdependencies(pb, destinationName, pbSections, "VC_PROBEAM");
                    clsS51.GetBOMitems(pb, destinationName, pbSections, "VC_PB_ROOM_FEATURE");
                    clsS51.GetBOMdependencies(pb, destinationName, pbSections, "VC_PB_ROOM_FEATURE");
                    break;
                case "BOMs in 545V":
                    CSAP_MAT_BOM_READ_545V clsCMBR = new CSAP_MAT_BOM_READ_545V(worker);
                    clsCMBR.loadBillOfMaterial(pb, destinationName, pbSections);
                    break;
                case "Material Description (MAKT)":
                    MaterialDescriptionMAKT clsMD = new MaterialDescriptionMAKT(worker);
                    clsMD.GetMaterialDescription(pb, destinationName, pbSections);
                    break;
                case "Material Master (MARC 545V)":
                    MaterialMasterMARC_545V clsMM5 = new MaterialMasterMARC_545V(worker);
                    clsMM5.GetMaterialMaster(pb, destinationName, pbSections, "545V");
                    break;
                case "Material Master (MARC 5451)":
                    MaterialMasterMARC_5451 clsMM51 = new MaterialMasterMARC_5451(worker);
                    clsMM51.loadMaterial5451(pb, destinationName, pbSections);
                    break;
                case "Material Master (MARC Service)":
                    MaterialMasterMARC_545V clsMMS = new MaterialMasterMARC_545V(worker);
                    // Uses the same class as the MARC 545V branch, but the plant comes from the
                    // Service Plant text box rather than a fixed value.
                    clsMMS.GetMaterialMaster(pb, destinationName, pbSections, textBoxServicePlant.Text);
                    break;
                case "Projects (PROJ)":
                    ProjectPROJ clsP = new ProjectPROJ(worker);
                    clsP.GetProjects(pb, destinationName, pbSections);
                    break;
                case "Prod. Order (AFPO)":
                    ProdOrderAFPO clsProdOrd = new ProdOrderAFPO(worker);
                    clsProdOrd.GetProdOrders(pb, destinationName, pbSections);
                    break;
                case "Part Request (ZPT_PART_REQT)":
                    DatabaseDownloads.PartRequest clsPR = new DatabaseDownloads.PartRequest(worker);
                    clsPR.GetPartRequest(pb, destinationName, pbSections);
                    break;
                case "M.-Part Request (ZPT_PART_REQT)":
                    MPartRequest clsMPR = new MPartRequest(worker);
                    clsMPR.GetPartRequest(pb, destinationName, pbSections);
                    break;
                case "Sales order & plant stock (MSKA/MARD)":
                    StockMSKA clsSO = new StockMSKA(worker);
                    // Sales stock is written first without a progress bar. Plant stock then
                    // reports through pb.
                    clsSO.GetSalesStockToFile(destinationName, pbSections);
                    clsSO.GetPlantStock(pb, destinationName);
                    break;
                case "Purchase order items (EKPO)":
                    PurchaseOrderItemsEKPO clsPO = new PurchaseOrderItemsEKPO(worker);
                    clsPO.GetPurchaseOrderItems(pb, destinationName, pbSections);
                    break;
                case "Purchase order items (EKKO)":
                    PurchaseOrderItemsEKPO clsPOE = new PurchaseOrderItemsEKPO(worker);
                    clsPOE.GetPurchaseOrderAccountAssignment(pb, destinationName, pbSections);
                    break;
                case "Schedule Lines (VBEP)":
                    ScheduleLinesVBEP clsSL = new ScheduleLinesVBEP(worker);
                    clsSL.GetScheduleLines(pb, destinationName, pbSections);
                    break;
                case "WBS Mapping (ZTFI_PT_WBS_MAP)":
                    WBSMapping clsWBS = new WBSMapping(worker);
                    clsWBS.GetMapping(pb, destinationName, pbSections);
                    break;
                case "Disassembled Parts (ZPT_DISASS_PARTS)":
                    DisassembledParts clsDP = new DisassembledParts(worker);
                    clsDP.GetDisassembledParts(pb, destinationName, pbSections);
                    break;
                case "WBS Elements (PRPS)":
                    WBSElements clsWE = new WBSElements(worker);
                    clsWE.GetWBSElements(pb, destinationName, pbSections);
                    break;
                case "Document descriptions (DRAT)":
                    DocumentDescriptionDRAT clsDD = new DocumentDescriptionDRAT(worker);
                    clsDD.GetDocumentDescription(pb, destinationName, pbSections);
                    break;
                case "Planned Orders (PLAF)":
                    PlannedOrdersPLAF clsPlanOrd = new PlannedOrdersPLAF(worker);
                    clsPlanOrd.GetPlannedOrders(pb, destinationName, pbSections);
                    break;
                case "Read Configurations":
                    ReadConfiguration clsConfigurations = new ReadConfiguration(worker); ;
                    clsConfigurations.loadConfiguration(pb, destinationName, pbSections);
                    break;
                case "Read Stock Req List (MD04)":
                    // Plant and sales order come from the MD04 group box. That box's label says an
                    // empty sales order means all orders.
                    string plant = textBoxPlant.Text;
                    string so = textBoxSalesOrder.Text;
                    ReadMD04 clsMD04 = new ReadMD04(worker, plant); ;
                    clsMD04.loadOrders(pb, destinationName, pbSections, so);
                    break;
                case "Handling Units":
                    HandlingUnits clsHU = new HandlingUnits(worker); ;
                    clsHU.GetAllHandlingUnitSince2020(pb, destinationName, pbSections);
                    clsHU.GetAllHandlingUnitContentSince2020(pb, destinationName, pbSections);
                    break;
                case "EFRE Labor (CATSDB)":
                    EFRE clsLabor = new EFRE(worker); ;
                    clsLabor.GetLabor(pb, destinationName, pbSections);
                    clsLabor.GetLabor(pb, destinationName, pbSections);
                    break;
                case "Roles / Users / T-Codes":
                    Authorizations clsUR = new Authorizations(worker);
                    clsUR.GetUsersToRoles(pb, destinationName, pbSections);
                    clsUR.GetRolesToTcodes(pb, destinationName, pbSections);
                    clsUR.GetAuthUsers(pb, destinationName, pbSections);
                    break;
                case "Read Order Configurations":
                    ReadVariantConfig clsROC = new ReadVariantConfig(worker); ;
                    clsROC.loadOrders(pb, destinationName, pbSections);
                    break;
                case "Std. PS Template (K-00001)":
                    ProjectPROJSTemplate clsPPST = new ProjectPROJSTemplate(worker);
                    clsPPST.GetPsTemplateWBS(pb, destinationName, pbSections);
                    clsPPST.GetPsTemplateNetwork(pb, destinationName, pbSections);
                    break;
                case "Change Master":
                    SAP_NET_App.DownloadClasses.ChangeMaster clsChMa = new SAP_NET_App.DownloadClasses.ChangeMaster(worker);
                    clsChMa.getChangeMaster(pb, destinationName, pbSections);
                    break;
                case "Dependencies":
                    ReadDependenciesCode clsDependencies = new ReadDependenciesCode(worker);
                    clsDependencies.readAll(pb, destinationName, pbSections);
                    break;
                case "Configuration Profiles (CUCO)":
                    ConfigurationProfilesCUCO clsConfigProfiles = new ConfigurationProfilesCUCO(worker);
                    clsConfigProfiles.LoadConfigurationProfiles(pb, pbSections);
                    break;
                case "Actual Line Items (ACDOCA)":
                    ActualLineItemsACDOCA clsLineItems = new ActualLineItemsACDOCA(worker);
                    clsLineItems.loadLineItems(pb, pbSections);
                    break;
                case "Account Descriptions (SKAT)":
                    AccountDescriptionsSKAT clsAccountDescriptions = new AccountDescriptionsSKAT(worker);
                    clsAccountDescriptions.loadDescriptions(pb, pbSections);
                    break;
                case "Message Status (NAST)":
                    MessageStatusNAST clsMessagesNAST = new MessageStatusNAST(worker);
                    clsMessagesNAST.loadMessages(pb, pbSections);
                    break;
                case "Order Master Data (AUFK)":
                    OrderMasterDataAUFK clsOrdersAUFK = new OrderMasterDataAUFK(worker);
                    clsOrdersAUFK.loadOrders(pb, pbSections);
                    break;
                case "Routings (PLPO)":
                    RoutingsPLPO clsRoutingsPlPo = new RoutingsPLPO(worker);
                    clsRoutingsPlPo.loadAll(pb, pbSections);
                    break;
                case "Product Hierarchy":
                    ProductHierarchy clsProductHierarchy = new ProductHierarchy(worker);
                    clsProductHierarchy.GetHierarchy(pb, pbSections);
                    break;
                case "MRP Tables Shippable Items":
                    MRPDataShipItems clsDataShipItems = new MRPDataShipItems(worker);
                    clsDataShipItems.getData(pb, pbSections);
                    break;
                case "Document Info Record (DRAW)":
                    DocumentInfoRecordDRAW clsDocumentInfoRecords = new DocumentInfoRecordDRAW(worker);
                    clsDocumentInfoRecords.GetDocumentInfoRecords(pb, pbSections);
                    break;
                case "Configurator Details":
                    ConfiguratorDetails clsConfiguratorDetails = new ConfiguratorDetails(worker);
                    clsConfiguratorDetails.LoadDetails(pb, pbSections);
                    break;
            }
        }

        /// <summary>
        /// Reads DownloadItems.xml and adds one CustomListBoxItem per Item element. Clearing first
        /// lets Reload List call this again without duplicates, but it also drops every check mark.
        /// Each Item needs Ident, Index, Description and FileName children: a missing child makes
        /// SelectSingleNode return null so InnerText throws, and a non-numeric Index makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        private void InitializeDownloadItems()
        {
            checkedListBoxScope.Items.Clear();

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(di_path + "DownloadItems.xml");

            // The absolute XPath only matches Item elements directly under a root element named
            // DownloadItems.
            XmlNodeList xDownloadItems = xDoc.DocumentElement.SelectNodes(@"/DownloadItems/Item");
            string ident = "";
            string index = "";
            string description = "";
            string filename = "";

            foreach (XmlNode item in xDownloadItems)
            {
                ident = item.SelectSingleNode("Ident").InnerText;
                index = item.SelectSingleNode("Index").InnerText;
                description = item.SelectSingleNode("Description").InnerText;
                filename = item.SelectSingleNode("FileName").InnerText;

                DatabaseDownloads.DocType di = new DatabaseDownloads.DocType(ident);
                di.Index = Convert.ToInt32(index);
                di.Description = description;
                di.FileName = filename;
                checkedListBoxScope.Items.Add(new CustomListBoxItem(di));
                // Tells the list to show each item's Description property instead of its ToString
                // text.
                checkedListBoxScope.DisplayMember = "Description";
            }
        }

        /// <summary>
        /// Adds this job's three controls to the panel on the left of the checked list, using the
        /// current offsets. The label and the done label get the same Name, so Name cannot be used
        /// to find a particular job's label.
        /// </summary>
        private void InitProgressControls(Label start, Label done, CustomProgressBar pb)
        {
            // 
            // labelStart
            // 
            start.AutoSize = true;
            start.Location = new System.Drawing.Point(3, 10 + pbx);
            start.Name = "label";
            start.Size = new System.Drawing.Size(73, 13);
            start.TabIndex = 14;
            panelDatabaseDownload.Controls.Add(start);

            // 
            // progressBarStatus
            // 
            pb.Location = new System.Drawing.Point(3, 25 + lsx);
            pb.Name = "progressBarStatus";
            pb.Size = new System.Drawing.Size(296, 24);
            pb.TabIndex = 7;
            panelDatabaseDownload.Controls.Add(pb);

            // 
            // labelDone
            // 
            done.AutoSize = true;
            done.Location = new System.Drawing.Point(3, 50+ldx);
            done.Name = "label";
            done.Size = new System.Drawing.Size(73, 13);
            done.TabIndex = 14;
            panelDatabaseDownload.Controls.Add(done);
        }

        /// <summary>
        /// Restores check marks from the comma-separated list of positions saved at close. For
        /// example, "0,3,7" with five items checks positions 0 and 3 and skips 7. Entries that are
        /// not numbers are ignored.
        /// </summary>
        private void DatabaseDownloads_Load(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(Properties.Settings.Default.CheckedItemsScope))
            {
                string[] checkedItemsScope = Properties.Settings.Default.CheckedItemsScope.
                    Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < checkedItemsScope.Length; i++)
                {
                    int itemIndex;
                    if (int.TryParse(checkedItemsScope[i], out itemIndex))
                    {
                        // Only positions that exist in the freshly loaded list are checked. The
                        // saved values are list positions, not DocType.Index values, so adding an
                        // item at the top of the XML moves which items get restored.
                        if (checkedListBoxScope.Items.Count >= itemIndex + 1)
                        { checkedListBoxScope.SetItemChecked(itemIndex, true); }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the checked positions as a comma-separated string, for example "0,3" when
        /// positions 0 and 3 are checked, and an empty string when nothing is checked. The load
        /// handler reads this format back.
        /// </summary>
        private void DatabaseDownloads_FormClosed(object sender, FormClosedEventArgs e)
        {
            string checkedItemsScope = string.Empty;
            // A separator is added only once the string is non-empty, so the result never starts
            // with a comma.
            for (int i = 0; i < checkedListBoxScope.CheckedIndices.Count; i++)
                checkedItemsScope += (string.IsNullOrEmpty(checkedItemsScope) ? string.Empty : ",") + Convert.ToString(checkedListBoxScope.CheckedIndices[i]);
            Properties.Settings.Default.CheckedItemsScope = checkedItemsScope;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// A delegate that matches SetListBoxConsoleSafe, so the method can re-invoke itself on the
        /// UI thread.
        /// </summary>
        private delegate void SafeCallDelegate(string text);
        /// <summary>
        /// Can be called from any thread. Off the UI thread it calls itself again through Invoke,
        /// which blocks the caller until the line has been added.
        /// </summary>
        private void SetListBoxConsoleSafe(string text)
        {
            if (listBoxConsole.InvokeRequired)
            {
                var d = new SafeCallDelegate(SetListBoxConsoleSafe);
                listBoxConsole.Invoke(d, new object[] { text });
            }
            else
            {
                listBoxConsole.Items.Add(text);
                // Selecting the newest entry scrolls it into view, and resetting the selection to
                // -1 leaves no line highlighted.
                listBoxConsole.SelectedIndex = listBoxConsole.Items.Count - 1;
                listBoxConsole.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Off the UI thread, it goes through Invoke back to SetProgressBar, which calls this
        /// method again on the UI thread where InvokeRequired is false, so the else branch sets the
        /// values.
        /// </summary>
        public void SetProgressBarSafe(CustomProgressBar pb, int progress, string text)
        {
            if (pb.InvokeRequired)
            {
                MethodInvoker method = delegate
                {
                    SetProgressBar(pb, progress, text);
                };
                pb.Invoke(method);
            }
            else
            {
                pb.Value = progress;
                pb.Text = text;
            }
        }
        /// <summary>
        /// Uses the same Invoke round trip as SetProgressBarSafe, coming back through SetLabel onto
        /// the UI thread.
        /// </summary>
        public void SetLabelSafe(Label label, string text)
        {
            if (label.InvokeRequired)
            {
                MethodInvoker method = delegate
                {
                    SetLabel(label, text);
                };
                label.Invoke(method);
            }
            else
            {
                label.Text = text;
            }
        }

        /**
        * Open the output directory
        */
        private void buttonDownloadFolder_Click(object sender, EventArgs e)
        {
            try
            {
                // Builds the folder from the "Directory" and "NAME" settings. If it is missing, a
                // message is written to the console instead of opening it.
                if (Directory.Exists(ConfigurationManager.AppSettings["Directory"] + @"\" + ConfigurationManager.AppSettings["NAME"]))
                {
                    Process.Start(ConfigurationManager.AppSettings["Directory"] + @"\" + ConfigurationManager.AppSettings["NAME"]);
                }
                else
                {
                    listBoxConsole.Items.Add("Download folder not found.");
                    listBoxConsole.SelectedIndex = listBoxConsole.Items.Count - 1;
                }


            }
            catch (Exception ex)
            {
                // Any exception from reading the settings or starting the folder is shown in full
                // in a message box.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Starts one background job per checked item, so all selected downloads run at the same
        /// time, each with its own progress controls. Nothing happens when no item is checked.
        /// </summary>
        private void LoadData()
        {
            int itemChecked = checkedListBoxScope.CheckedItems.Count;
            if (itemChecked != 0)
            {
                foreach (CustomListBoxItem itemLbi in checkedListBoxScope.CheckedItems)
                {
                    // Converts the list item back into a DocType, and that DocType is what
                    // callClass dispatches on through its Description.
                    DatabaseDownloads.DocType di = new DatabaseDownloads.DocType(itemLbi);
                    SetListBoxConsole("New request created to export " + di.Description);
                    startBackgroundJob(di);
                }
            }
        }

        public void SetListBoxConsole(string text)
        {
            SetListBoxConsoleSafe(text);
        }
        public void SetProgressBar(CustomProgressBar pb, int progress, string text)
        {
            SetProgressBarSafe(pb, progress, text);
        }
        public void SetLabel(Label label, string text)
        {
            SetLabelSafe(label, text);
        }

        /// <summary>
        /// Removes the previous run's job controls from the panel and resets the offsets to 0
        /// before starting, so the new jobs are stacked again from the top of the panel.
        /// </summary>
        private void buttonDownloadAll_Click(object sender, EventArgs e)
        {
            foreach (var pb in allCustomProgressBars)
            {
                panelDatabaseDownload.Controls.Remove(pb);
            }
            foreach (var l in allLables)
            {
                panelDatabaseDownload.Controls.Remove(l);
            }
            pbx = 0;
            lsx = 0;
            ldx = 0;
            LoadData();
        }

        /**
        * List the last update date of every local download file
        */
        private void buttonCheckLastUpdate_Click(object sender, EventArgs e)
        {
            DateTime lastwrite;
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(di_path + "DownloadItems.xml");

            XmlNodeList xDownloadItems = xDoc.DocumentElement.SelectNodes(@"/DownloadItems/Item");
            string ident = "";
            string index = "";
            string description = "";
            string filename = "";

            foreach (XmlNode item in xDownloadItems)
            {
                ident = item.SelectSingleNode("Ident").InnerText;
                index = item.SelectSingleNode("Index").InnerText;
                description = item.SelectSingleNode("Description").InnerText;
                filename = item.SelectSingleNode("FileName").InnerText;

                DatabaseDownloads.DocType di = new DatabaseDownloads.DocType(ident);
                di.Index = Convert.ToInt32(index);
                di.Description = description;
                di.FileName = filename;

                // The expected output is DIRECTORY\NAME\<FileName>.json. For example, FileName
                // "vbak" gives "<DIRECTORY>\<NAME>\vbak.json".
                string filePath = ConfigurationManager.AppSettings["DIRECTORY"] + "\\" + destinationName + @"\" + filename + ".json";

                // Items whose file does not exist yet produce no console line. The others show the
                // date of last write in day-month-year form.
                if (File.Exists(filePath))
                {
                    lastwrite = File.GetLastWriteTime(filePath);
                    listBoxConsole.Items.Add(string.Concat(di.Description, " (Last updated:", lastwrite.ToString("dd-MM-yyyy"), ")"));
                }
            }
        }

        /**
        * Create download item
        */
        private void buttonCreateDownloadItem_Click(object sender, EventArgs e)
        {
            DatabaseDownloads.DocType di = new DatabaseDownloads.DocType();
            di.Description = textBoxDownloadItemDescription.Text;
            di.FileName = textBoxDownloadItemFilename.Text;

            if (checkBoxRFCTemplate.Checked)
            {
                // A template is written only when the checkbox is ticked and a class name is
                // given. The name becomes the file name with ".cs" appended.
                if (!textBoxClassname.Text.Equals(""))
                {
                    di.ClassName = textBoxClassname.Text;
                    createRFCclassTemplate(di);
                }
            }

            saveDItemToXML(di);
        }

        /**
        * This method shall simplify and faster the creation of new code when retrieving data with RFC_READ_TABLE.
        * The script creates the class and methods to initialize the function call.
        */
        private void createRFCclassTemplate(DatabaseDownloads.DocType di)
        {
            Templates clsTemplates = new Templates();
            string saveTo = di_path + @"\DatabaseDownloads\";
            File.WriteAllText(saveTo + di.ClassName + ".cs", clsTemplates.getRFC_READ_TABLE_Template(di));
        }

        /**
        * This method inserts the new item in the XML that contains all items held in the configuration window.
        */
        public void saveDItemToXML(DatabaseDownloads.DocType di)
        {
            if (!System.IO.File.Exists(di_path + "DownloadItems.xml"))
            {
                XmlWriterSettings setting = new XmlWriterSettings();
                setting.Indent = true;
                setting.NewLineOnAttributes = true;

                using (var writer = XmlWriter.Create(di_path + "DownloadItems.xml", setting))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("DownloadItems");
                    writer.WriteStartElement("Item");
                    writer.WriteElementString("Ident", di.Ident);
                    writer.WriteElementString("Index", di.Index.ToString());
                    writer.WriteElementString("Description", di.Description);
                    writer.WriteElementString("FileName", di.FileName);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                    writer.Close();
                }
            }
            else
            {
                XDocument doc = XDocument.Load(di_path + @"DownloadItems.xml");
                XElement root = doc.Element("DownloadItems");
                IEnumerable<XElement> rows = root.Descendants("Item");
                // An existing file must contain at least one Item element, because First throws
                // InvalidOperationException on an empty sequence.
                XElement firstrow = rows.First();
                firstrow.AddBeforeSelf(
                   new XElement("Item",
                       new XElement("Ident", di.Ident),
                       new XElement("Index", di.Index),
                       new XElement("Description", di.Description),
                       new XElement("FileName", di.FileName)
                   ));
                doc.Save(di_path + @"DownloadItems.xml");
            }
        }

        /**
        * Open download folder
        */
        private void buttonDownloadFolder_Click_1(object sender, EventArgs e)
        {
            // Opens the DIRECTORY\NAME output folder in the shell. The Open file folder button is
            // wired to this handler, and there is no existence check here.
            Process.Start(ConfigurationManager.AppSettings["DIRECTORY"] + "\\" + ConfigurationManager.AppSettings["NAME"]);
        }

        /// <summary>
        /// Rebuilds the list from the XML. Check marks are cleared and not restored from the saved
        /// settings.
        /// </summary>
        private void buttonReloadList_Click(object sender, EventArgs e)
        {
            InitializeDownloadItems();
        }
    }
}
