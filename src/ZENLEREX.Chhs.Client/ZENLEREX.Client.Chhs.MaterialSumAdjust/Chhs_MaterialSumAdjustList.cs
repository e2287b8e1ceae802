/*
 * Shows the rows returned by a server query in a grid, lets the user tick rows through the Select
 * column, and sends the ticked rows to the server for adjustment. Toolbar clicks are dispatched on
 * each button's Tag string, so the Tag values set in InitializeComponent must match the case
 * labels in BaseSettoolBar_ButtonClick. Query conditions come from the Chhs_MaterialSumAdjustQc
 * dialog and are kept in the inherited QueryCondition. Refresh and a successful adjustment reuse
 * that condition to re-run the query without opening the dialog again. The click handler and
 * SelectAll write the Select column, and AdjustButtonOperation reads it together with the
 * WareHouseCode, MaterialCode and EndMoney columns.
 */
namespace ZENLEREX.Client.Chhs
{
    /// <summary>
    /// 物料总帐调整
    /// </summary>
    public class Chhs_MaterialSumAdjustList : ZENLEREX.Win.Frm.FrmList
    {
        #region private variable define
        /// <summary>
        /// Toolbar buttons. The click handler switches on each button's Tag, not on its field name.
        /// </summary>
        private System.Windows.Forms.ToolBarButton ExitButton;
        private System.Windows.Forms.ToolBarButton RefreshButton;
        private System.Windows.Forms.ToolBarButton SysHelpButton;
        private System.Windows.Forms.ToolBarButton QueryButton;
        /// <summary>
        /// toolBarButton1, toolBarButton2 and toolBarButton3 are styled as separators and have no
        /// Tag, so clicks on them stop at the null-Tag check.
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton AdjustButton;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBarButton SelectAllButton;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton SelectNoButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region init/dispose
        /// <summary>
        /// 构造函数
        /// </summary>
        public Chhs_MaterialSumAdjustList()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, when disposing is
            // true; the finalizer path goes straight to the base class.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Chhs_MaterialSumAdjustList));
            this.RefreshButton = new System.Windows.Forms.ToolBarButton();
            this.AdjustButton = new System.Windows.Forms.ToolBarButton();
            this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
            this.ExitButton = new System.Windows.Forms.ToolBarButton();
            this.QueryButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.SelectAllButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.SelectNoButton = new System.Windows.Forms.ToolBarButton();
            ((System.ComponentModel.ISupportInitialize)(this.BrowseRowQueryCondition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridQuery1)).BeginInit();
            this.gridQuery1.Name = "gridQuery1";
            this.gridQuery1.Rows.Count = 2;
            this.gridQuery1.Rows.DefaultSize = 18;
            this.gridQuery1.Tree.Style = C1.Win.C1FlexGrid.TreeStyleFlags.None;
            this.gridQuery1.Click += new System.EventHandler(this.gridQuery1_Click);
            // 
            // toolBarBase
            // 
            this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.QueryButton,
            this.RefreshButton,
            this.toolBarButton1,
            this.SelectAllButton,
            this.SelectNoButton,
            this.toolBarButton3,
            this.AdjustButton,
            this.toolBarButton2,
            this.SysHelpButton,
            this.ExitButton});
            this.toolBarBase.Name = "toolBarBase";
            this.toolBarBase.Size = new System.Drawing.Size(1152, 43);
            this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.BaseSettoolBar_ButtonClick);
            // 
            // imageListBase
            // 
            this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
            // 
            // TitleBar
            // 
            this.TitleBar.Name = "TitleBar";
            // 
            // RefreshButton
            // 
            this.RefreshButton.ImageIndex = 8;
            this.RefreshButton.Tag = "RefreshButton";
            this.RefreshButton.Text = "刷新";
            // 
            // AdjustButton
            // 
            this.AdjustButton.ImageIndex = 16;
            this.AdjustButton.Tag = "AdjustButton";
            this.AdjustButton.Text = "调整";
            // 
            // SysHelpButton
            // 
            this.SysHelpButton.ImageIndex = 9;
            this.SysHelpButton.Tag = "SysHelpButton";
            this.SysHelpButton.Text = "帮助";
            this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
            // 
            // ExitButton
            // 
            this.ExitButton.ImageIndex = 10;
            this.ExitButton.Tag = "ExitButton";
            this.ExitButton.Text = "退出";
            // 
            // QueryButton
            // 
            this.QueryButton.ImageIndex = 11;
            this.QueryButton.Tag = "QueryButton";
            this.QueryButton.Text = "查询";
            this.QueryButton.ToolTipText = "录入查询条件";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // SelectAllButton
            // 
            this.SelectAllButton.ImageIndex = 17;
            this.SelectAllButton.Tag = "SelectAllButton";
            this.SelectAllButton.Text = "全选";
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // SelectNoButton
            // 
            this.SelectNoButton.ImageIndex = 18;
            this.SelectNoButton.Tag = "SelectNoButton";
            this.SelectNoButton.Text = "全消";
            // 
            // Chhs_MaterialSumAdjustList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BrowseQueryConditionColmnsCode = "InOutMainID";
            this.ClientSize = new System.Drawing.Size(592, 323);
            this.InputControlsStylesCode = "Chhs_MaterialSumAdjustList";
            this.Name = "Chhs_MaterialSumAdjustList";
            this.QueryReturnTableName = "ReturnTable";
            this.ServerQueryOperationObjectCode = "Chhs_MaterialSumAdjustList_ConditionQuery";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Chhs_MaterialSumAdjustList_KeyDown);
            this.Load += new System.EventHandler(this.Chhs_MaterialSumAdjustList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.BrowseRowQueryCondition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridQuery1)).EndInit();

        }
        #endregion

        #region Private Function 

        /// <summary>
        /// 创建查询条件框
        /// </summary>
        private void QueryButtonOperation(bool bShowDialog)
        {
            //创建查询条件录入窗口
            if (bShowDialog)
            {
                // The dialog is modal, so its condition is read only after the user has closed it.
                Chhs_MaterialSumAdjustQc frmQueryCondition = new Chhs_MaterialSumAdjustQc();
                frmQueryCondition.ShowDialog();
                // A null condition leaves the previously stored condition in place, so closing the
                // dialog without a new one still re-runs the last query below, if one exists.
                if (frmQueryCondition.QueryCondition != null)
                {
                    this.QueryCondition = frmQueryCondition.QueryCondition;
                    //显示查询条件
                    ZENLEREX.Win.Frm.CommonProcess clscp = new ZENLEREX.Win.Frm.CommonProcess();
                    // Writes the dialog's readable condition text into the title bar's
                    // QueryCondition field.
                    clscp.BrowseRowData(TitleBar, "QueryCondition", frmQueryCondition.TitleCondition);
                }
            }
            // Query and Refresh both reach this point; while no condition has been stored yet,
            // nothing is run.
            if (QueryCondition != null)
            {
                //执行查询
                this.QueryOperation();
            }
            

        }
        #endregion

        #region Private Event

        private void BaseSettoolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Separators have no Tag, and returning here keeps ToString below from being called on
            // null.
            if (e.Button.Tag == null)
            {
                return;
            }
            switch (e.Button.Tag.ToString())
            {
                case "SelectAllButton":
                    {
                        SelectAll(true);
                    }
                    break;
                case "SelectNoButton":
                    {
                        SelectAll(false);
                    }
                    break;
                case "QueryButton":
                    {
                        QueryButtonOperation(true);

                        break;
                    }
                case "RefreshButton":
                    {
                        QueryButtonOperation(false);

                        break;
                    }

                case "SysHelpButton":
                    {
                        // Sends an F1 keystroke, so F1 is processed the same way as a real key
                        // press.
                        System.Windows.Forms.SendKeys.Send("{F1}");
                    }
                    break;
                case "ExitButton":
                    {
                        this.Close();
                        break;
                    }
                case "AdjustButton":
                    {
                        AdjustButtonOperation();
                    }
                    break;

            }       

        }

        private void Chhs_MaterialSumAdjustList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Escape closes the form, the same as the Exit button.
                case System.Windows.Forms.Keys.Escape:
                    this.Close();
                    break;
            }        

        }

        private void Chhs_MaterialSumAdjustList_Load(object sender, System.EventArgs e)
        {
            //如果是查询模式 则直接刷新列表
            if (this.ShowFormQuery)
            {
                // In this mode the form runs the stored condition without showing the dialog.
                this.QueryButtonOperation(false);                
            }
            //否则弹出查询条件窗口并显示
            if (!this.ShowFormQuery)
            {
                // Otherwise the condition dialog opens first. The title bar is made visible
                // afterwards, so the condition text written into it can be seen.
                this.QueryButtonOperation(true);
                this.TitleBar.Visible = true;
            }
           
        }

        /// <summary>
        /// 调整所选记录
        /// </summary>
        private void AdjustButtonOperation()
        {
            bool isSelect = false;
            // When the grid holds only fixed header rows, there is no data to adjust.
            if (this.gridQuery1.Rows.Count == this.gridQuery1.Rows.Fixed)
            {
                return;
            }
            System.Data.DataTable dtCondition = new System.Data.DataTable("TempCondition");
            dtCondition.Columns.Add("WareHouseCode");
            dtCondition.Columns.Add("MaterialCode");
            dtCondition.Columns.Add("EndMoney");
            // Data rows start after the fixed rows. For example, with Fixed 1 and Count 5, rows 1
            // to 4 are read.
            for (int i = gridQuery1.Rows.Fixed; i < gridQuery1.Rows.Count; i++)
            {
                // Without a Select column no row can be ticked, so the method leaves without any
                // message.
                if (gridQuery1.Cols["Select"] == null)
                {
                    return;
                }
                // Select is read through bool.Parse, so a ticked cell must hold text such as
                // "True". SelectAll and the click handler write values in that form, and a null
                // cell counts as unticked.
                if (gridQuery1.Rows[i]["Select"] != null && bool.Parse(gridQuery1.Rows[i]["Select"].ToString()))
                {
                    isSelect = true;
                    string WareHouseCode = string.Empty;
                    string MaterialCode = string.Empty;
                    decimal EndMoney = 0;
                    // If a ticked row lacks any of the three values, the whole operation ends
                    // without a message, and none of the rows gathered so far are sent.
                    if (gridQuery1.Rows[i]["WareHouseCode"] != null && gridQuery1.Rows[i]["WareHouseCode"].ToString() != "")
                    {
                        WareHouseCode = gridQuery1.Rows[i]["WareHouseCode"].ToString();
                    }
                    else
                    {
                        return;
                    }
                    if (gridQuery1.Rows[i]["MaterialCode"] != null && gridQuery1.Rows[i]["MaterialCode"].ToString() != "")
                    {
                        MaterialCode = gridQuery1.Rows[i]["MaterialCode"].ToString();
                    }
                    else
                    {
                        return;
                    }
                    if (gridQuery1.Rows[i]["EndMoney"] != null && gridQuery1.Rows[i]["EndMoney"].ToString() != "")
                    {
                        // EndMoney is parsed from the cell text with decimal.Parse.
                        EndMoney = decimal.Parse(gridQuery1.Rows[i]["EndMoney"].ToString());
                    }
                    else
                    {
                        return;
                    }
                    // The value order matches the three columns added above.
                    dtCondition.Rows.Add(new object[] { WareHouseCode, MaterialCode, EndMoney });
                }
            }
            // isSelect becomes true at the first ticked row. Execution reaches this point only if
            // every ticked row had all three values, so a true isSelect also means dtCondition has
            // rows.
            if (!isSelect)
            {
                ZENLEREX.Win.Common.MessageWindow.Show("请先选择要调整的记录！", ZENLEREX.Win.Common.StaticVariable.MessageBoxTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            else
            {
                if (dtCondition.Rows.Count > 0)
                {
                    ZENLEREX.Win.Common.AccessDataSet clsAd = new ZENLEREX.Win.Common.AccessDataSet();

                    //创建查询参数数据区
                    System.Data.DataSet dsInput = clsAd.CreatInDataSet("Chhs_MaterialSumAdjust_Adjusting");
                    dsInput.Tables.Add(dtCondition);
                    if (this.QueryCondition.Tables.Contains("QueryCondition"))
                    {
                        // Copy is needed because an ADO.NET DataTable can belong to only one
                        // DataSet. The stored table stays with QueryCondition for later refreshes.
                        dsInput.Tables.Add(this.QueryCondition.Tables["QueryCondition"].Copy());
                    }
                    System.Data.DataSet dsOutput;
                    // On a false result, the message shown comes from the first row of the
                    // Exception table in dsOutput.
                    if (ZENLEREX.Win.Common.StaticVariable.sZENLEREXWebService.Execute(dsInput, out dsOutput))
                    {
                        ZENLEREX.Win.Common.MessageWindow.Show("调整完毕！", ZENLEREX.Win.Common.StaticVariable.MessageBoxTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        // Re-runs the stored condition, so the grid shows the data as it stands
                        // after the adjustment.
                        this.QueryButtonOperation(false);
                    }
                    else
                    {
                        dsInput.Dispose();
                        ZENLEREX.Win.Common.MessageWindow.Show(dsOutput.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),
                            ZENLEREX.Win.Common.StaticVariable.MessageBoxTitle,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    if (dsOutput != null)
                    {
                        dsOutput.Dispose();
                    }
                    // dtCondition was added to dsInput above, but it is disposed separately here.
                    if (dtCondition != null)
                    {
                        dtCondition.Dispose();
                    }
                }
            }
        }
        private void gridQuery1_Click(object sender, System.EventArgs e)
        {
            // Only clicks in the Select column toggle a row; a negative Col is skipped.
            if (gridQuery1.Col >= 0 && gridQuery1.Cols[gridQuery1.Col].Name == "Select")
            {
                // Ignores a grid with no data rows, and ignores a click on the last fixed row,
                // which is the header.
                if (gridQuery1.Rows.Count == gridQuery1.Rows.Fixed || gridQuery1.Row == (gridQuery1.Rows.Fixed - 1))
                {
                    return;
                }
                if (gridQuery1.Cols["Select"] != null)
                {
                    if (gridQuery1.Rows[gridQuery1.Row]["Select"] == null || !bool.Parse(gridQuery1.Rows[gridQuery1.Row]["Select"].ToString()))
                    {
                        // A row can be ticked only when the grid has no Checker column or the
                        // row's Checker cell is non-empty; for example, a row with a blank Checker
                        // cell stays unticked. Unticking below has no such condition.
                        if (gridQuery1.Cols["Checker"] == null || (gridQuery1.Rows[gridQuery1.Row]["Checker"] != null && gridQuery1.Rows[gridQuery1.Row]["Checker"].ToString() != ""))
                        {
                            gridQuery1.Rows[gridQuery1.Row]["Select"] = true;
                        }
                    }
                    else
                    {
                        gridQuery1.Rows[gridQuery1.Row]["Select"] = false;
                    }
                }
            }
        }

        /// <summary>
        /// 全选/全不选
        /// </summary>
        /// <param name="OperType">类型============falses为全不选,true为全选</param>
        private void SelectAll(bool OperType)
        {
            // Acts only when the current row is a data row; with the cursor on a header row,
            // nothing changes.
            if (gridQuery1.Row >= gridQuery1.Rows.Fixed)
            {
                for (int i = gridQuery1.Rows.Fixed; i < gridQuery1.Rows.Count; i++)
                {
                    // Ticking writes the text "True" and unticking writes null, and
                    // AdjustButtonOperation reads both correctly. The Checker rule from the click
                    // handler is not applied here.
                    if (OperType)
                        gridQuery1[i, "Select"] = "True";
                    else
                        gridQuery1[i, "Select"] = null;
                }
            }

        }
        #endregion
    }
}
