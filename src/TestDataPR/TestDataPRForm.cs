/*
 * Loads part-request rows for a sales order into one shared DataTable bound to a grid, adds stock
 * and handling-unit data to it, and lets the user pack checked rows into a handling unit. "Get
 * Order" runs a background worker that replaces the table, derives a stock type per row and
 * rebinds and colors the grid. "Check Stock" and "Check HU" run their own workers, then merge
 * results into that table on the UI thread. "Pack HU" and "Clean-Up" read the grid rows. These
 * steps work on rows that "Get Order" loaded, so on an empty table they add or change nothing. The
 * purchase-order, labor and create-HU buttons call their helpers directly on the UI thread.
 */
using System;
using System.Data;
using System.Diagnostics;

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SAP_NET_App.TestDataPR
{
	/// <summary>
	/// Form with three tabs: purchase-order creation, labor capture and handling-unit management
	/// around the part-request grid.
	/// </summary>
	public class TestDataPRForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCreatePO;
		private System.Windows.Forms.TextBox textBoxSalesOrder;
		private System.Windows.Forms.TextBox textBoxSalesOrderItem;
		private System.Windows.Forms.Label labelSalesOrder;
		private System.Windows.Forms.Label labelSalesOrderItem;
		private System.Windows.Forms.TextBox textBoxPO_Ret;
		private System.Windows.Forms.TextBox textBoxPO_MaterialList;
		private System.Windows.Forms.Label labelPO_Materials;
		private System.Windows.Forms.Label labelPO_CreateResult;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.GroupBox groupBoxPR;
		private System.Windows.Forms.RadioButton radioButtonMPartRequest;
		private System.Windows.Forms.RadioButton radioButtonPartRequest;
		private System.Windows.Forms.Button buttonCaptureLabor;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Label labelHU_Result;
		private System.Windows.Forms.Button buttonCreateHU;
		private System.Windows.Forms.TextBox textBoxHU_Result;
		private System.Windows.Forms.Button buttonGetOrder;
		private System.Windows.Forms.DataGridView dataGridViewPR;
		private System.Windows.Forms.Button buttonCopyDown;
		private System.Windows.Forms.Label labelHU;
		private System.Windows.Forms.TextBox textBoxHU;
		private System.Windows.Forms.Button buttonPackHU;
		private System.Windows.Forms.Button buttonCheckStock;
		private System.Windows.Forms.Button buttonCheckHU;
		private System.Windows.Forms.Button buttonCleanUp;
		private System.Windows.Forms.Label labelCountRows;
		private System.Windows.Forms.Label labelCountRowsText;
		private System.Windows.Forms.Button buttonMoveHU;

		/// <summary>
		/// Designer container; Dispose releases it when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Read once when the form is created and passed to every remote lookup (part requests,
		/// sales stock, handling units); it is null when the setting is absent.
		/// </summary>
		string destinationConfigName = System.Configuration.ConfigurationManager.AppSettings["NAME"];
		
		/// <summary>
		/// Shared by every step: the part-request worker replaces it, addStockData appends to it,
		/// the HU worker edits it in place, and packing and clean-up read it. Grid columns find
		/// their data here by column name.
		/// </summary>
		DataTable dt = new DataTable("PartRequest");
		/// <summary>
		/// Unbound selection column; its Name is the key used to read, reset and lock the per-row
		/// check boxes.
		/// </summary>
		DataGridViewCheckBoxColumn checkBoxColumn = new DataGridViewCheckBoxColumn();
		
		/// <summary>
		/// Each text column binds by DataPropertyName to the dt column of the same name; only these
		/// explicit columns appear because auto-generation is turned off.
		/// </summary>
		DataGridViewTextBoxColumn SORT_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn MATNR_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn ARKTX_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn MENGE_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn DCHECK_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn SBDKZ_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn OutbDel_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn STOCKTYPE_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn STOCKAVAIL_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn stockLocColumn = new DataGridViewTextBoxColumn();

        DataGridViewTextBoxColumn VBELN_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn STO_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn POSNR_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn HU_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn huStatus_Column = new DataGridViewTextBoxColumn();
        DataGridViewTextBoxColumn huExt_Column = new DataGridViewTextBoxColumn();
		
		/// <summary>
		/// One worker per remote operation; each start button is disabled until its completion
		/// handler runs, so RunWorkerAsync is not called on a busy worker, which would throw.
		/// </summary>
		public System.ComponentModel.BackgroundWorker bw_PartRequestThread;
		public System.ComponentModel.BackgroundWorker bw_GetStockThread;
		public System.ComponentModel.BackgroundWorker bw_HandlingUnitsThread;
			
		public TestDataPRForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// Must be turned off before binding, otherwise the grid would add its own column for
			// every table column next to the explicit ones.
			dataGridViewPR.AutoGenerateColumns = false;
			dataGridViewPR.DataSource = dt;
			
			

	        checkBoxColumn.Name = "checkBoxColumn";
	        checkBoxColumn.HeaderText = "";
	        checkBoxColumn.ValueType = typeof(bool);

            int checkBox = 0;
            if (dataGridViewPR.Columns[""] == null)
            {
           		// Inserted at index 0 so it is the first column; the width setting on Columns[0]
           		// below relies on that position.
           		dataGridViewPR.Columns.Insert(checkBox, checkBoxColumn);
            }

            SORT_Column.Name = "SR";
            SORT_Column.DataPropertyName = "SR";
            dataGridViewPR.Columns.Add(SORT_Column);

            MATNR_Column.Name = "MATNR";
            MATNR_Column.DataPropertyName = "MATNR";
            dataGridViewPR.Columns.Add(MATNR_Column);

            ARKTX_Column.Name = "ARKTX";
            ARKTX_Column.DataPropertyName = "ARKTX";
            dataGridViewPR.Columns.Add(ARKTX_Column);

            MENGE_Column.Name = "MENGE";
            MENGE_Column.DataPropertyName = "MENGE";
            dataGridViewPR.Columns.Add(MENGE_Column);

            DCHECK_Column.Name = "DCHECK";
            DCHECK_Column.DataPropertyName = "DCHECK";
            dataGridViewPR.Columns.Add(DCHECK_Column);

            SBDKZ_Column.Name = "SBDKZ";
            SBDKZ_Column.DataPropertyName = "SBDKZ";
            dataGridViewPR.Columns.Add(SBDKZ_Column);

            STO_Column.Name = "EBELN";
            STO_Column.DataPropertyName = "EBELN";
            dataGridViewPR.Columns.Add(STO_Column);

            OutbDel_Column.Name = "VBELN_D";
            OutbDel_Column.DataPropertyName = "VBELN_D";
            dataGridViewPR.Columns.Add(OutbDel_Column);

            STOCKTYPE_Column.Name = "STOCKTYPE";
            STOCKTYPE_Column.DataPropertyName = "STOCKTYPE";
            dataGridViewPR.Columns.Add(STOCKTYPE_Column);

            STOCKAVAIL_Column.Name = "STOCKAVAIL";
            STOCKAVAIL_Column.DataPropertyName = "STOCKAVAIL";
            dataGridViewPR.Columns.Add(STOCKAVAIL_Column);

            VBELN_Column.Name = "VBELN";
            VBELN_Column.DataPropertyName = "VBELN";
            dataGridViewPR.Columns.Add(VBELN_Column);

            POSNR_Column.Name = "POSNR";
            POSNR_Column.DataPropertyName = "POSNR";
            dataGridViewPR.Columns.Add(POSNR_Column);

            HU_Column.Name = "HU";
            HU_Column.DataPropertyName = "HU";
            dataGridViewPR.Columns.Add(HU_Column);
            
            huStatus_Column.Name = "STATUS";
            huStatus_Column.DataPropertyName = "STATUS";
            dataGridViewPR.Columns.Add(huStatus_Column);
            
            huExt_Column.Name = "EXIDV2";
            huExt_Column.DataPropertyName = "EXIDV2";
            dataGridViewPR.Columns.Add(huExt_Column);

	        stockLocColumn.Name = "STOCKLOC";
	        stockLocColumn.HeaderText = "Sel. SLoc";
	        stockLocColumn.ValueType = typeof(string);
	        stockLocColumn.DataPropertyName = "STOCKLOC";
	        dataGridViewPR.Columns.Add(stockLocColumn);

			dataGridViewPR.Columns[0].Width = 40;
            dataGridViewPR.Columns[0].HeaderText = "";

			dataGridViewPR.Columns["SR"].Width = 40;
			dataGridViewPR.Columns["SR"].HeaderText = "Sort.";

			dataGridViewPR.Columns["MATNR"].Width = 90;
			dataGridViewPR.Columns["MATNR"].HeaderText = "Material";

			dataGridViewPR.Columns["ARKTX"].Width = 120;
			dataGridViewPR.Columns["ARKTX"].HeaderText = "Description";
			
			dataGridViewPR.Columns["MENGE"].Width = 50;
			dataGridViewPR.Columns["MENGE"].HeaderText = "Qty.";
			
			dataGridViewPR.Columns["DCHECK"].Width = 50;
			dataGridViewPR.Columns["DCHECK"].HeaderText = "Disassy";
			
			dataGridViewPR.Columns["SBDKZ"].Width = 50;
			dataGridViewPR.Columns["SBDKZ"].HeaderText = "Ind/Coll";
			
            dataGridViewPR.Columns["EBELN"].Width = 70;
            dataGridViewPR.Columns["EBELN"].HeaderText = "STO";
            	
            dataGridViewPR.Columns["VBELN_D"].Width = 70;
            dataGridViewPR.Columns["VBELN_D"].HeaderText = "Outb. Del.";
            
            dataGridViewPR.Columns["STOCKTYPE"].Width = 70;
            dataGridViewPR.Columns["STOCKTYPE"].HeaderText = "Stock Type";

            dataGridViewPR.Columns["STOCKAVAIL"].Width = 70;
            dataGridViewPR.Columns["STOCKAVAIL"].HeaderText = "Stock Loc.";
            
			dataGridViewPR.Columns["VBELN"].Width = 70;
			dataGridViewPR.Columns["VBELN"].HeaderText = "Sales Order";

			dataGridViewPR.Columns["POSNR"].Width = 50;
			dataGridViewPR.Columns["POSNR"].HeaderText = "Item";

			dataGridViewPR.Columns["HU"].Width = 80;
			dataGridViewPR.Columns["HU"].HeaderText = "HU";
			
            dataGridViewPR.Columns["STATUS"].Width = 70;
            dataGridViewPR.Columns["STATUS"].HeaderText = "HU Status";
			
            dataGridViewPR.Columns["EXIDV2"].Width = 60;
            dataGridViewPR.Columns["EXIDV2"].HeaderText = "HU Ext";
            
 			dataGridViewPR.Columns["STOCKLOC"].Width = 80;
			dataGridViewPR.Columns["STOCKLOC"].HeaderText = "Sel. SLoc";
			
            //Part request thread (PR and STOs)
            this.bw_PartRequestThread = new System.ComponentModel.BackgroundWorker();
			// Handlers are attached once here, so each worker can be started again after it
			// completes.
			bw_PartRequestThread.DoWork +=  new DoWorkEventHandler(bw_PartRequestThread_DoWork);
			bw_PartRequestThread.ProgressChanged += new ProgressChangedEventHandler(bw_PartRequestThread_ProgressChanged);
			bw_PartRequestThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_PartRequestThread_RunWorkerCompleted);  
			bw_PartRequestThread.WorkerReportsProgress = true;

			//Check stock thread (STO and PR)
            this.bw_GetStockThread = new System.ComponentModel.BackgroundWorker();
			bw_GetStockThread.DoWork +=  new DoWorkEventHandler(bw_GetStockThread_DoWork);
			bw_GetStockThread.ProgressChanged += new ProgressChangedEventHandler(bw_GetStockThread_ProgressChanged);
			bw_GetStockThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_GetStockThread_RunWorkerCompleted);  
			bw_GetStockThread.WorkerReportsProgress = true;

			// Check HU Thread
			this.bw_HandlingUnitsThread = new System.ComponentModel.BackgroundWorker();
			bw_HandlingUnitsThread.DoWork +=  new DoWorkEventHandler(bw_HandlingUnitsThread_DoWork);
			bw_HandlingUnitsThread.ProgressChanged += new ProgressChangedEventHandler(bw_HandlingUnitsThread_ProgressChanged);
			bw_HandlingUnitsThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_HandlingUnitsThread_RunWorkerCompleted); 
			bw_HandlingUnitsThread.WorkerReportsProgress = true;
		}

		void buttonCreatePO_Click(object sender, EventArgs e)
		{
			// Nothing happens while the sales order box is empty.
			if (!textBoxSalesOrder.Text.Equals(""))
			{
				string[] stringSeparators = new string[] { "\n" };
				// Each line of the material list becomes one entry, split on "\n".
				string[] materialList = textBoxPO_MaterialList.Text.Split(stringSeparators, StringSplitOptions.None);
				
				string ret = "";
				
				// A local table, so the grid's shared dt is left untouched; if neither radio
				// button is checked it stays empty and the result box is cleared.
				DataTable dt = new DataTable();
				CreatePO cpo = new CreatePO();
				
				if (radioButtonPartRequest.Checked) {
					dt = cpo.loadDataSPR(textBoxSalesOrder.Text, materialList);
				} else if (radioButtonMPartRequest.Checked) {
					dt = cpo.loadDataMPR(textBoxSalesOrder.Text, materialList);
				}

				
				// Each returned row gives one line made of its third and seventh columns, e.g. two
				// rows give "a / b\nc / d\n".
				foreach (DataRow dr in dt.Rows) {	
						ret = ret + dr[2] + " / " + dr[6] + "\n";
				}
				
				textBoxPO_Ret.Text = ret;
			}
		}
		void buttonCaptureLabor_Click(object sender, EventArgs e)
		{
			// Runs on the UI thread, so the form does not respond until captureLabor returns.
			CaptureLaborKB21N clb = new CaptureLaborKB21N();
			clb.captureLabor();
		}
		void buttonCreateHU_Click(object sender, EventArgs e)
		{
			string ret = "";
			
			CreateMaterial cm = new CreateMaterial();
			
			// The first column of each returned row goes on its own line of the result box, where
			// "Copy down" can pick it up.
			DataTable dt = cm.createHU();

			foreach (DataRow dr in dt.Rows)
					ret = ret + dr[0] + "\n";
				
			textBoxHU_Result.Text = ret;

			
		}
		void buttonGetOrder_Click(object sender, EventArgs e)
		{
			bw_PartRequestThread.RunWorkerAsync();
			// Re-enabled in the completion handler whether the work failed or succeeded.
			buttonGetOrder.Enabled = false;
		}

		void bw_PartRequestThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// On failure only the message is shown and the grid keeps its old contents.
			if (e.Error != null)
				MessageBox.Show(e.Error.Message);
			else
				UpdateDataGrid(e.Result.ToString());
			buttonGetOrder.Enabled = true;
		}
		
		void bw_PartRequestThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
		}

		/// <summary>
		/// Runs on a pool thread and passes 100 as the third argument of the request. The shared dt
		/// is swapped for the processed table, but the grid is only rebound to it when the
		/// completion handler calls UpdateDataGrid.
		/// </summary>
		void bw_PartRequestThread_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			DatabaseDownloads.PartRequest pr = new DatabaseDownloads.PartRequest(worker);
			dt = processData(pr.GetPartRequestAll(null, destinationConfigName, 100));
            
            e.Result =  "Part request completed!";
		}

		/// <summary>
		/// Sets STOCKTYPE on every row in place from SBDKZ and DCHECK and returns the same table.
		/// SBDKZ "1" gives "SO Stock" with DCHECK "" or "X"; SBDKZ "2" gives "Plant Stock" with ""
		/// and "SO Stock" with "X"; any other pair, e.g. SBDKZ "3" or DCHECK "Y", gives "Not def.".
		/// A DBNull value converts to "", so it is treated as blank. The table must have all three
		/// columns, or the indexers throw.
		/// </summary>
		DataTable processData(DataTable dty)
		{
			string sbdkz;
        	string dcheck;
        	
			foreach (DataRow dr in dty.Rows) 
			{
            	dcheck = dr["DCHECK"].ToString();
            	sbdkz = dr["SBDKZ"].ToString();
            	
            	if (sbdkz.Equals("1") && dcheck.Equals(""))
            		
            		dr["STOCKTYPE"] = "SO Stock";
            	
            	else if (sbdkz.Equals("1") && dcheck.Equals("X"))
            		
            		dr["STOCKTYPE"] = "SO Stock";
            	
            	else if (sbdkz.Equals("2") && dcheck.Equals(""))
            		
            		dr["STOCKTYPE"] = "Plant Stock";
            	
            	else if (sbdkz.Equals("2") && dcheck.Equals("X"))
            		
            		dr["STOCKTYPE"] = "SO Stock";
            	
            	else
            		
            		dr["STOCKTYPE"] = "Not def.";
				
			}

			return dty;
		}

		/// <summary>
		/// Common entry point for all three completion handlers.
		/// </summary>
		public void UpdateDataGrid(string text)
		{
			//Thread Safe update
			UpdateDataGridSafe(text);
		}
		
		// Delegate for Update
		private delegate void SafeCallDelegate(string text);
		
		//Background Worker Progress update call
		private void UpdateDataGridSafe(string text)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.dataGridViewPR.InvokeRequired)
			{
				// When called off the UI thread, the same method is queued on the grid's thread
				// and Invoke waits for it to finish; there it takes the else branch.
				SafeCallDelegate d = new SafeCallDelegate(UpdateDataGridSafe);
				this.dataGridViewPR.Invoke(d, new object[] { text });
			}
			else
			{
				// The table is rebound because the part-request worker replaces dt with a new
				// object, which the grid would otherwise not show.
				labelCountRows.Text = dt.Rows.Count.ToString();
				dataGridViewPR.DataSource = dt;
                dataGridViewPR.Refresh();
                // The row coloring below runs after the sort, so it applies to the rows in their
                // final order.
                dataGridViewPR.Sort(dataGridViewPR.Columns["SR"], ListSortDirection.Ascending);
                
                foreach (DataGridViewRow row in dataGridViewPR.Rows) 
				{
                	// Rows with a selected storage location are gray and can be checked; rows
                	// without one are yellow with a read-only check box. A DBNull location
                	// converts to "" and counts as empty.
                	if (row.Cells["STOCKLOC"].Value.ToString() != "") {
						row.DefaultCellStyle.BackColor = Color.LightGray;
						row.Cells[checkBoxColumn.Name].ReadOnly = false;
					} 
					else
					{
						row.DefaultCellStyle.BackColor = Color.Yellow;
						row.Cells[checkBoxColumn.Name].ReadOnly = true;
						row.Cells[checkBoxColumn.Name].Style.ForeColor = Color.Red;
						
					}
				}
			}
		}
				
		void buttonPackHU_Click(object sender, EventArgs e)
		{
			// Collects one PackObject per checked row, then packs them all with a single packHU
			// call.
			List<PackObject> poList = new List<PackObject>();
			PackObject po = null;
			
			string huText = textBoxHU.Text;
			string packedHU = "";
			
			// Both a handling unit and loaded rows are required; otherwise a message is shown and
			// nothing is packed.
			if (!huText.Equals("")) {
				
				if (dt.Rows.Count > 0) {
					
					foreach (DataGridViewRow row in dataGridViewPR.Rows) 
					{
                		// A check-box cell that was never touched holds null, which
                		// Convert.ToBoolean turns into false, so it counts as unchecked.
                		if (Convert.ToBoolean(row.Cells[checkBoxColumn.Name].Value))
                		{

                			po = new PackObject(row.Cells["MATNR"].Value.ToString());
	                		po.Menge = row.Cells["MENGE"].Value.ToString();
	                		// Only sales-order stock carries the sales order and item; other rows
	                		// send an empty sales order and no item.
	                		if (row.Cells["STOCKTYPE"].Value.ToString().Equals("SO Stock")) {
		                		po.SalesOrder = row.Cells["VBELN"].Value.ToString();
		                		po.SalesOrderItem = row.Cells["POSNR"].Value.ToString();
	                		} else {
		                		po.SalesOrder = "";
	                		}
	                		po.SLoc = row.Cells["STOCKLOC"].Value.ToString();
	                		poList.Add(po);

	                	}
                	}
        			Debug.WriteLine(poList.Count.ToString());
	                CreateMaterial cm = new CreateMaterial();
	                // With no rows checked, packHU is still called, with an empty list.
	                packedHU = cm.packHU(huText, poList);
	                
				    // The first loop leaves the check boxes as they were, so the same rows receive
				    // the returned HU here and are then unchecked.
				    foreach (DataGridViewRow row in dataGridViewPR.Rows) 
				    {
                		if (Convert.ToBoolean(row.Cells[checkBoxColumn.Name].Value))
                		{
	                		row.Cells["HU"].Value = packedHU;
	                		row.Cells[checkBoxColumn.Name].Value = false;
	                	}
                    }
                    
                } else {
                	MessageBox.Show("Load and select the materials to be packed!");
                }
			} else {
				MessageBox.Show("Enter a Handling Unit!");
			}

		}
		
		void buttonCopyDown_Click(object sender, EventArgs e)
		{
			// Strips leading zeros, e.g. "000123" becomes "123"; only the start of the text is
			// trimmed.
			textBoxHU.Text = textBoxHU_Result.Text.TrimStart('0');
		}
		
		
		void TestDataPRForm_Resize(object sender, EventArgs e)
		{
			// The tab control keeps 90 pixels below the form height and the grid 180 fewer, e.g. a
			// height of 700 gives 610 and 430.
			int height = this.Height;
			
			tabControl1.Height = height - 90;

			dataGridViewPR.Height = height - 90 - 180;			
			
		}
		
		
		void dataGridViewPR_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			// Compares cells as integers so "9" sorts before "10"; a text comparison would put
			// "10" first. A non-numeric or null cell makes this throw. It does not check which
			// column is being sorted.
			int row1 = int.Parse(e.CellValue1.ToString());
			int row2 = int.Parse(e.CellValue2.ToString());
			
			e.SortResult = row1.CompareTo(row2);
			// Handled tells the grid to use this result instead of its default comparison.
			e.Handled = true;
		}
		
		//Stock & PR
		void bw_GetStockThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
				MessageBox.Show(e.Error.Message);
			else
				UpdateDataGrid(e.Result.ToString());
			buttonCheckStock.Enabled = true;
		}
		
		void bw_GetStockThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
		}

		/// <summary>
		/// Gets the sales order as its argument because a pool thread must not read the text box.
		/// </summary>
		void bw_GetStockThread_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
            
			DataTable dtSalesStock = new DataTable();
			DataTable dtPlantStock = new DataTable();
            StockMSKA stockS = new StockMSKA(worker);
			dtSalesStock = stockS.GetSalesStock(destinationConfigName, e.Argument.ToString());
            
            // The merge changes the bound table, so it runs on the UI thread; Invoke blocks this
            // worker until it is done.
            Invoke((MethodInvoker)delegate { addStockData(dtSalesStock, dtPlantStock); });
            
           	e.Result =  "Part request completed!";
		}
		
		/// <summary>
		/// For each part-request row, queues stock rows with the same material. A sales-stock row
		/// also needs the same item number after leading zeros are dropped ("000010" and "10" both
		/// give "10"), and the part-request row must be "SO Stock".
		/// </summary>
		void addStockData(DataTable dtSalesStock, DataTable dtPlantStock)
		{
			List<DataRow> plantRows = new List<DataRow>();
			List<DataRow> salesRows = new List<DataRow>();
			
				foreach(DataRow prRow in dt.Rows)
				{
					foreach(DataRow dr in dtPlantStock.Rows)
					{
						if (prRow["MATNR"].ToString().Equals(dr["MATNR"].ToString()) ) {
					   		
							DataRow nR = dt.NewRow();
					   		nR = dr;
					   		nR["SR"] = prRow["SR"];
					   		nR["MENGE"] = prRow["MENGE"];
					   		nR["STOCKTYPE"] = "Plant Stock";
					   		
					   		plantRows.Add(nR);
						}
					}
						
						foreach(DataRow dr in dtSalesStock.Rows)
						{
							if (prRow["MATNR"].ToString().Equals(dr["MATNR"].ToString()) )	{
						   		
								if (prRow["POSNR"].ToString().TrimStart('0').Equals(dr["POSNR"].ToString().TrimStart('0'))) {
									if (prRow["STOCKTYPE"].ToString().Equals("SO Stock")) {
							   		
										DataRow nR = dt.NewRow();
								   		nR = dr;
								   		nR["SR"] = prRow["SR"];
								   		nR["MENGE"] = prRow["MENGE"];
								   		nR["POSNR"] = prRow["POSNR"];
								   		nR["STOCKTYPE"] = "SO Stock";
								   		
								   		salesRows.Add(nR);
								   		
							   		}
								}							   		
						    }
						}
				
				}
							    
			// Rows are added only after the loops, because adding to dt.Rows while enumerating it
			// throws; imported rows are appended after the existing part-request rows.
			plantRows.ForEach(x => dt.ImportRow(x));
			salesRows.ForEach(x => dt.ImportRow(x));
			
			Debug.WriteLine("Plant Stock Rows:" + dtPlantStock.Rows.Count);
			Debug.WriteLine("Sales Stock Rows:" + dtSalesStock.Rows.Count);
			Debug.WriteLine("PR Stock Rows:" + dt.Rows.Count);
			
			int allRows = dtPlantStock.Rows.Count + dtSalesStock.Rows.Count + dt.Rows.Count;
			Debug.WriteLine("All Rows:"+ allRows);
			
			// Marks every row, old and imported, as Unchanged.
			dt.AcceptChanges();
			
			Debug.WriteLine("");
		}

		
		void buttonCheckStock_Click(object sender, EventArgs e)
		{
			// The sales order text is passed as the argument so DoWork never touches controls.
			bw_GetStockThread.RunWorkerAsync(textBoxSalesOrder.Text);
			buttonCheckStock.Enabled = false;
		}
		
		void buttonCheckHU_Click(object sender, EventArgs e)
		{
			// The sales order text is passed as the argument, so the HU worker does not read the
			// control from its thread.
			bw_HandlingUnitsThread.RunWorkerAsync(textBoxSalesOrder.Text);
			buttonCheckHU.Enabled = false;
		}
		
		void bw_HandlingUnitsThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
				MessageBox.Show(e.Error.Message);
			else
				UpdateDataGrid(e.Result.ToString());
			buttonCheckHU.Enabled = true;
		}
		
		void bw_HandlingUnitsThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
		}

		void bw_HandlingUnitsThread_DoWork(object sender, DoWorkEventArgs e)
		{
			// This local table holds the HU rows; inside the delegate, this.dt is the form's
			// part-request table.
			DataTable dt = new DataTable();
			
			BackgroundWorker worker = sender as BackgroundWorker;
			
			//assign handling units
			HandlingUnits HU = new HandlingUnits(worker);
			dt = HU.GetHandlingUnitBySalesOrder(destinationConfigName, e.Argument.ToString());
			
			// The merge edits the bound table, so it runs on the UI thread. An exception inside it
			// is rethrown by Invoke and reaches the completion handler as e.Error.
			Invoke((MethodInvoker)delegate
			{
				foreach (DataRow prRow in this.dt.Rows)
				{
					foreach(DataRow dr in dt.Rows)
					{
					
						if (prRow["MATNR"].ToString().Equals(dr["MATNR"].ToString()) ) {
						
					   		// Uses the last five characters of SONUM as the item, e.g. a value
					   		// ending in "00010" gives "00010". It must equal POSNR exactly, so
					   		// "10" would not match. A SONUM shorter than five characters throws
					   		// here.
					   		string salesOrderItem = dr["SONUM"].ToString().Substring(dr["SONUM"].ToString().Length - 5);
				   		
					   		if (prRow["POSNR"].ToString().Equals(salesOrderItem)){
				   			
					   			// The HU is stored without leading zeros. When several HU rows
					   			// match one part-request row, the last one wins.
					   			prRow["HU"] = dr["EXTID"].ToString().TrimStart('0');
					   			prRow["EXIDV2"] = dr["EXIDV2"].ToString();
				   			
					   			// Three status codes get readable labels; any other code is copied
					   			// as it is.
					   			if (dr["STATUS"].ToString() == "0020")
								{
									prRow["STATUS"] = "Stock @ non-HU";
								}  
								else if (dr["STATUS"].ToString() == "0030")
								{
									prRow["STATUS"] = "Stock @ HU";
								}
								else if (dr["STATUS"].ToString() == "0001")
								{	
									prRow["STATUS"] = "Planned";
								}
								else 
								{
									prRow["STATUS"] = dr["STATUS"].ToString();
								}
				   			
							}
						}
					}
				}
			});
            
           	e.Result =  "Part request completed!";
		}
		
		void buttonCleanUp_Click(object sender, EventArgs e)
		{
			// Collects the SR of every table row whose VBELN_D is not the empty string.
			List<int> completedRows = new List<int>();

			foreach (DataRow dr in dt.Rows)
			{
            	if (!dr["VBELN_D"].Equals(""))
            	{
            		completedRows.Add(Convert.ToInt32(dr["SR"]));
            	}
            }
            
            foreach (DataGridViewRow row in dataGridViewPR.Rows) 
			{
            	// The inner loop runs once per collected SR, so with an empty list no grid row is
            	// changed. Rows with an outbound delivery and a matching SR turn blue and lock;
            	// rows without one get an editable check box with blue text.
            	foreach (int i in completedRows) {
        	        if (row.Cells["VBELN_D"].Value.ToString() != "") {
						if (row.Cells["SR"].Value.ToString().Equals(i.ToString())) {
                			row.DefaultCellStyle.BackColor = Color.Blue;
							row.Cells[checkBoxColumn.Name].ReadOnly = true;
						}

					} else {
						row.Cells[checkBoxColumn.Name].ReadOnly = false;
						row.Cells[checkBoxColumn.Name].Style.ForeColor = Color.Blue;
					}
				}
        	}
		}
		
		
		void buttonMoveHU_Click(object sender, EventArgs e)
		{
			string huText = textBoxHU.Text;
			
			// Requires a handling unit in the text box; otherwise only a message is shown.
			if (!huText.Equals("")) {
				CreateMaterial cm = new CreateMaterial();
				string movedHU = cm.moveHU(huText);
			} else {
				MessageBox.Show("Enter a Handling Unit!");
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit Dispose; the base class handles
			// the rest.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls, places them on the three tab pages and attaches the Click,
		/// SortCompare and Resize handlers. The grid has no columns yet; the constructor adds them
		/// after this returns.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonCreatePO = new System.Windows.Forms.Button();
			this.textBoxSalesOrder = new System.Windows.Forms.TextBox();
			this.textBoxSalesOrderItem = new System.Windows.Forms.TextBox();
			this.labelSalesOrder = new System.Windows.Forms.Label();
			this.labelSalesOrderItem = new System.Windows.Forms.Label();
			this.textBoxPO_Ret = new System.Windows.Forms.TextBox();
			this.textBoxPO_MaterialList = new System.Windows.Forms.TextBox();
			this.labelPO_Materials = new System.Windows.Forms.Label();
			this.labelPO_CreateResult = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.groupBoxPR = new System.Windows.Forms.GroupBox();
			this.radioButtonMPartRequest = new System.Windows.Forms.RadioButton();
			this.radioButtonPartRequest = new System.Windows.Forms.RadioButton();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.buttonCaptureLabor = new System.Windows.Forms.Button();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.labelCountRowsText = new System.Windows.Forms.Label();
			this.labelCountRows = new System.Windows.Forms.Label();
			this.buttonCleanUp = new System.Windows.Forms.Button();
			this.dataGridViewPR = new System.Windows.Forms.DataGridView();
			this.buttonCheckHU = new System.Windows.Forms.Button();
			this.buttonCheckStock = new System.Windows.Forms.Button();
			this.buttonGetOrder = new System.Windows.Forms.Button();
			this.buttonCopyDown = new System.Windows.Forms.Button();
			this.labelHU = new System.Windows.Forms.Label();
			this.textBoxHU = new System.Windows.Forms.TextBox();
			this.buttonPackHU = new System.Windows.Forms.Button();
			this.labelHU_Result = new System.Windows.Forms.Label();
			this.buttonCreateHU = new System.Windows.Forms.Button();
			this.textBoxHU_Result = new System.Windows.Forms.TextBox();
			this.buttonMoveHU = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.groupBoxPR.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPR)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonCreatePO
			// 
			this.buttonCreatePO.Location = new System.Drawing.Point(626, 21);
			this.buttonCreatePO.Name = "buttonCreatePO";
			this.buttonCreatePO.Size = new System.Drawing.Size(75, 23);
			this.buttonCreatePO.TabIndex = 0;
			this.buttonCreatePO.Text = "Create PO";
			this.buttonCreatePO.UseVisualStyleBackColor = true;
			this.buttonCreatePO.Click += new System.EventHandler(this.buttonCreatePO_Click);
			// 
			// textBoxSalesOrder
			// 
			this.textBoxSalesOrder.Location = new System.Drawing.Point(12, 22);
			this.textBoxSalesOrder.Name = "textBoxSalesOrder";
			this.textBoxSalesOrder.Size = new System.Drawing.Size(100, 20);
			this.textBoxSalesOrder.TabIndex = 3;
			this.textBoxSalesOrder.Text = "498000108";
			// 
			// textBoxSalesOrderItem
			// 
			this.textBoxSalesOrderItem.Location = new System.Drawing.Point(119, 22);
			this.textBoxSalesOrderItem.Name = "textBoxSalesOrderItem";
			this.textBoxSalesOrderItem.Size = new System.Drawing.Size(60, 20);
			this.textBoxSalesOrderItem.TabIndex = 4;
			// 
			// labelSalesOrder
			// 
			this.labelSalesOrder.AutoSize = true;
			this.labelSalesOrder.Location = new System.Drawing.Point(9, 6);
			this.labelSalesOrder.Name = "labelSalesOrder";
			this.labelSalesOrder.Size = new System.Drawing.Size(62, 13);
			this.labelSalesOrder.TabIndex = 5;
			this.labelSalesOrder.Text = "Sales Order";
			// 
			// labelSalesOrderItem
			// 
			this.labelSalesOrderItem.AutoSize = true;
			this.labelSalesOrderItem.Location = new System.Drawing.Point(116, 6);
			this.labelSalesOrderItem.Name = "labelSalesOrderItem";
			this.labelSalesOrderItem.Size = new System.Drawing.Size(27, 13);
			this.labelSalesOrderItem.TabIndex = 6;
			this.labelSalesOrderItem.Text = "Item";
			// 
			// textBoxPO_Ret
			// 
			this.textBoxPO_Ret.Location = new System.Drawing.Point(278, 97);
			this.textBoxPO_Ret.Multiline = true;
			this.textBoxPO_Ret.Name = "textBoxPO_Ret";
			this.textBoxPO_Ret.Size = new System.Drawing.Size(423, 261);
			this.textBoxPO_Ret.TabIndex = 7;
			// 
			// textBoxPO_MaterialList
			// 
			this.textBoxPO_MaterialList.Location = new System.Drawing.Point(6, 21);
			this.textBoxPO_MaterialList.Multiline = true;
			this.textBoxPO_MaterialList.Name = "textBoxPO_MaterialList";
			this.textBoxPO_MaterialList.Size = new System.Drawing.Size(266, 337);
			this.textBoxPO_MaterialList.TabIndex = 8;
			// 
			// labelPO_Materials
			// 
			this.labelPO_Materials.AutoSize = true;
			this.labelPO_Materials.Location = new System.Drawing.Point(6, 5);
			this.labelPO_Materials.Name = "labelPO_Materials";
			this.labelPO_Materials.Size = new System.Drawing.Size(52, 13);
			this.labelPO_Materials.TabIndex = 9;
			this.labelPO_Materials.Text = "Materials:";
			// 
			// labelPO_CreateResult
			// 
			this.labelPO_CreateResult.AutoSize = true;
			this.labelPO_CreateResult.Location = new System.Drawing.Point(278, 81);
			this.labelPO_CreateResult.Name = "labelPO_CreateResult";
			this.labelPO_CreateResult.Size = new System.Drawing.Size(45, 13);
			this.labelPO_CreateResult.TabIndex = 10;
			this.labelPO_CreateResult.Text = "Results:";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tabControl1.Location = new System.Drawing.Point(0, 48);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(1048, 601);
			this.tabControl1.TabIndex = 11;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.groupBoxPR);
			this.tabPage1.Controls.Add(this.textBoxPO_MaterialList);
			this.tabPage1.Controls.Add(this.labelPO_CreateResult);
			this.tabPage1.Controls.Add(this.buttonCreatePO);
			this.tabPage1.Controls.Add(this.labelPO_Materials);
			this.tabPage1.Controls.Add(this.textBoxPO_Ret);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(1040, 575);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Purchase Order";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// groupBoxPR
			// 
			this.groupBoxPR.Controls.Add(this.radioButtonMPartRequest);
			this.groupBoxPR.Controls.Add(this.radioButtonPartRequest);
			this.groupBoxPR.Location = new System.Drawing.Point(281, 21);
			this.groupBoxPR.Name = "groupBoxPR";
			this.groupBoxPR.Size = new System.Drawing.Size(241, 47);
			this.groupBoxPR.TabIndex = 13;
			this.groupBoxPR.TabStop = false;
			this.groupBoxPR.Text = "Part Request";
			// 
			// radioButtonMPartRequest
			// 
			this.radioButtonMPartRequest.AutoSize = true;
			this.radioButtonMPartRequest.Location = new System.Drawing.Point(124, 19);
			this.radioButtonMPartRequest.Name = "radioButtonMPartRequest";
			this.radioButtonMPartRequest.Size = new System.Drawing.Size(105, 17);
			this.radioButtonMPartRequest.TabIndex = 12;
			this.radioButtonMPartRequest.TabStop = true;
			this.radioButtonMPartRequest.Text = "M.- Part Request";
			this.radioButtonMPartRequest.UseVisualStyleBackColor = true;
			// 
			// radioButtonPartRequest
			// 
			this.radioButtonPartRequest.AutoSize = true;
			this.radioButtonPartRequest.Location = new System.Drawing.Point(9, 19);
			this.radioButtonPartRequest.Name = "radioButtonPartRequest";
			this.radioButtonPartRequest.Size = new System.Drawing.Size(109, 17);
			this.radioButtonPartRequest.TabIndex = 11;
			this.radioButtonPartRequest.TabStop = true;
			this.radioButtonPartRequest.Text = "Std. Part Request";
			this.radioButtonPartRequest.UseVisualStyleBackColor = true;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.buttonCaptureLabor);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(1040, 575);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Capture Labor";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// buttonCaptureLabor
			// 
			this.buttonCaptureLabor.Location = new System.Drawing.Point(34, 29);
			this.buttonCaptureLabor.Name = "buttonCaptureLabor";
			this.buttonCaptureLabor.Size = new System.Drawing.Size(75, 23);
			this.buttonCaptureLabor.TabIndex = 0;
			this.buttonCaptureLabor.Text = "button1";
			this.buttonCaptureLabor.UseVisualStyleBackColor = true;
			this.buttonCaptureLabor.Click += new System.EventHandler(this.buttonCaptureLabor_Click);
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.buttonMoveHU);
			this.tabPage3.Controls.Add(this.labelCountRowsText);
			this.tabPage3.Controls.Add(this.labelCountRows);
			this.tabPage3.Controls.Add(this.buttonCleanUp);
			this.tabPage3.Controls.Add(this.dataGridViewPR);
			this.tabPage3.Controls.Add(this.buttonCheckHU);
			this.tabPage3.Controls.Add(this.buttonCheckStock);
			this.tabPage3.Controls.Add(this.buttonGetOrder);
			this.tabPage3.Controls.Add(this.buttonCopyDown);
			this.tabPage3.Controls.Add(this.labelHU);
			this.tabPage3.Controls.Add(this.textBoxHU);
			this.tabPage3.Controls.Add(this.buttonPackHU);
			this.tabPage3.Controls.Add(this.labelHU_Result);
			this.tabPage3.Controls.Add(this.buttonCreateHU);
			this.tabPage3.Controls.Add(this.textBoxHU_Result);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(1040, 575);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "HU Mgmt.";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// labelCountRowsText
			// 
			this.labelCountRowsText.AutoSize = true;
			this.labelCountRowsText.Location = new System.Drawing.Point(128, 84);
			this.labelCountRowsText.Name = "labelCountRowsText";
			this.labelCountRowsText.Size = new System.Drawing.Size(70, 13);
			this.labelCountRowsText.TabIndex = 24;
			this.labelCountRowsText.Text = "Visible Rows:";
			// 
			// labelCountRows
			// 
			this.labelCountRows.AutoSize = true;
			this.labelCountRows.Location = new System.Drawing.Point(428, 89);
			this.labelCountRows.Name = "labelCountRows";
			this.labelCountRows.Size = new System.Drawing.Size(35, 13);
			this.labelCountRows.TabIndex = 23;
			this.labelCountRows.Text = "label1";
			// 
			// buttonCleanUp
			// 
			this.buttonCleanUp.Location = new System.Drawing.Point(388, 122);
			this.buttonCleanUp.Name = "buttonCleanUp";
			this.buttonCleanUp.Size = new System.Drawing.Size(75, 23);
			this.buttonCleanUp.TabIndex = 22;
			this.buttonCleanUp.Text = "Clean-Up";
			this.buttonCleanUp.UseVisualStyleBackColor = true;
			this.buttonCleanUp.Click += new System.EventHandler(this.buttonCleanUp_Click);
			// 
			// dataGridViewPR
			// 
			this.dataGridViewPR.AllowUserToAddRows = false;
			this.dataGridViewPR.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewPR.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.dataGridViewPR.Location = new System.Drawing.Point(0, 151);
			this.dataGridViewPR.Name = "dataGridViewPR";
			this.dataGridViewPR.Size = new System.Drawing.Size(1040, 424);
			this.dataGridViewPR.TabIndex = 18;
			this.dataGridViewPR.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.dataGridViewPR_SortCompare);
			// 
			// buttonCheckHU
			// 
			this.buttonCheckHU.Location = new System.Drawing.Point(298, 122);
			this.buttonCheckHU.Name = "buttonCheckHU";
			this.buttonCheckHU.Size = new System.Drawing.Size(84, 23);
			this.buttonCheckHU.TabIndex = 21;
			this.buttonCheckHU.Text = "Check HU";
			this.buttonCheckHU.UseVisualStyleBackColor = true;
			this.buttonCheckHU.Click += new System.EventHandler(this.buttonCheckHU_Click);
			// 
			// buttonCheckStock
			// 
			this.buttonCheckStock.Location = new System.Drawing.Point(208, 122);
			this.buttonCheckStock.Name = "buttonCheckStock";
			this.buttonCheckStock.Size = new System.Drawing.Size(84, 23);
			this.buttonCheckStock.TabIndex = 20;
			this.buttonCheckStock.Text = "Check Stock";
			this.buttonCheckStock.UseVisualStyleBackColor = true;
			this.buttonCheckStock.Click += new System.EventHandler(this.buttonCheckStock_Click);
			// 
			// buttonGetOrder
			// 
			this.buttonGetOrder.Location = new System.Drawing.Point(127, 122);
			this.buttonGetOrder.Name = "buttonGetOrder";
			this.buttonGetOrder.Size = new System.Drawing.Size(75, 23);
			this.buttonGetOrder.TabIndex = 19;
			this.buttonGetOrder.Text = "Get Order";
			this.buttonGetOrder.UseVisualStyleBackColor = true;
			this.buttonGetOrder.Click += new System.EventHandler(this.buttonGetOrder_Click);
			// 
			// buttonCopyDown
			// 
			this.buttonCopyDown.Location = new System.Drawing.Point(21, 79);
			this.buttonCopyDown.Name = "buttonCopyDown";
			this.buttonCopyDown.Size = new System.Drawing.Size(75, 23);
			this.buttonCopyDown.TabIndex = 17;
			this.buttonCopyDown.Text = "Copy down";
			this.buttonCopyDown.UseVisualStyleBackColor = true;
			this.buttonCopyDown.Click += new System.EventHandler(this.buttonCopyDown_Click);
			// 
			// labelHU
			// 
			this.labelHU.AutoSize = true;
			this.labelHU.Location = new System.Drawing.Point(21, 108);
			this.labelHU.Name = "labelHU";
			this.labelHU.Size = new System.Drawing.Size(74, 13);
			this.labelHU.TabIndex = 16;
			this.labelHU.Text = "Handling Unit:";
			// 
			// textBoxHU
			// 
			this.textBoxHU.Location = new System.Drawing.Point(21, 124);
			this.textBoxHU.Name = "textBoxHU";
			this.textBoxHU.Size = new System.Drawing.Size(100, 20);
			this.textBoxHU.TabIndex = 15;
			this.textBoxHU.Text = "7000000845";
			// 
			// buttonPackHU
			// 
			this.buttonPackHU.Location = new System.Drawing.Point(700, 121);
			this.buttonPackHU.Name = "buttonPackHU";
			this.buttonPackHU.Size = new System.Drawing.Size(75, 23);
			this.buttonPackHU.TabIndex = 14;
			this.buttonPackHU.Text = "Pack HU";
			this.buttonPackHU.UseVisualStyleBackColor = true;
			this.buttonPackHU.Click += new System.EventHandler(this.buttonPackHU_Click);
			// 
			// labelHU_Result
			// 
			this.labelHU_Result.AutoSize = true;
			this.labelHU_Result.Location = new System.Drawing.Point(118, 17);
			this.labelHU_Result.Name = "labelHU_Result";
			this.labelHU_Result.Size = new System.Drawing.Size(45, 13);
			this.labelHU_Result.TabIndex = 13;
			this.labelHU_Result.Text = "Results:";
			// 
			// buttonCreateHU
			// 
			this.buttonCreateHU.Location = new System.Drawing.Point(21, 17);
			this.buttonCreateHU.Name = "buttonCreateHU";
			this.buttonCreateHU.Size = new System.Drawing.Size(75, 23);
			this.buttonCreateHU.TabIndex = 11;
			this.buttonCreateHU.Text = "Create HU";
			this.buttonCreateHU.UseVisualStyleBackColor = true;
			this.buttonCreateHU.Click += new System.EventHandler(this.buttonCreateHU_Click);
			// 
			// textBoxHU_Result
			// 
			this.textBoxHU_Result.Location = new System.Drawing.Point(118, 33);
			this.textBoxHU_Result.Multiline = true;
			this.textBoxHU_Result.Name = "textBoxHU_Result";
			this.textBoxHU_Result.Size = new System.Drawing.Size(294, 38);
			this.textBoxHU_Result.TabIndex = 12;
			// 
			// buttonMoveHU
			// 
			this.buttonMoveHU.Location = new System.Drawing.Point(828, 121);
			this.buttonMoveHU.Name = "buttonMoveHU";
			this.buttonMoveHU.Size = new System.Drawing.Size(75, 23);
			this.buttonMoveHU.TabIndex = 25;
			this.buttonMoveHU.Text = "Move HU";
			this.buttonMoveHU.UseVisualStyleBackColor = true;
			this.buttonMoveHU.Click += new System.EventHandler(this.buttonMoveHU_Click);
			// 
			// TestDataPRForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1048, 649);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.labelSalesOrderItem);
			this.Controls.Add(this.labelSalesOrder);
			this.Controls.Add(this.textBoxSalesOrderItem);
			this.Controls.Add(this.textBoxSalesOrder);
			this.Name = "TestDataPRForm";
			this.Text = "Test Data for Part Request Processing";
			this.Resize += new System.EventHandler(this.TestDataPRForm_Resize);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.groupBoxPR.ResumeLayout(false);
			this.groupBoxPR.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPR)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
