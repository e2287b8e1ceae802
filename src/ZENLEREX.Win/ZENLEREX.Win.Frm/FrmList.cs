/*
 * Base list form with a toolbar, a hidden query-condition bar and a read-only grid. QueryOperation
 * builds a request with AccessDataSet and adds a copy of every table in QueryCondition. It sends
 * the request through the shared web service and binds the returned table named by
 * QueryReturnTableName to the grid. It then replaces column captions with those in the styles
 * file. If Execute fails, the server's message is shown instead. ServerQueryOperationObjectCode,
 * QueryCondition, QueryReturnTableName and InputControlsStylesCode must be set, and the static web
 * service created, before a query runs.
 */
namespace ZENLEREX.Win.Frm
{
    /// <summary>
    /// 列表窗体基类：工具栏、查询条件栏与列表网格
    /// </summary>
    public class FrmList : System.Windows.Forms.Form
    {
        #region protected variable define
        protected System.Windows.Forms.ToolBar toolBarBase;
        protected System.Windows.Forms.ImageList imageListBase;

        /// <summary>
        /// 查询条件栏，其中的 QueryCondition 标签显示查询条件
        /// </summary>
        protected System.Windows.Forms.Panel TitleBar;
        protected C1.Win.C1FlexGrid.C1FlexGrid gridQuery1;
        protected System.Data.DataSet BrowseRowQueryCondition;
        #endregion

        #region init
        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmList()
        {
            this.imageListBase = new System.Windows.Forms.ImageList();
            this.toolBarBase = new System.Windows.Forms.ToolBar();
            this.toolBarBase.ImageList = this.imageListBase;
            System.Windows.Forms.Label lblQueryCondition = new System.Windows.Forms.Label();
            lblQueryCondition.Name = "QueryCondition";
            lblQueryCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            lblQueryCondition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.TitleBar = new System.Windows.Forms.Panel();
            this.TitleBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.TitleBar.Height = 24;
            // The bar starts hidden, and nothing in this class makes it visible.
            this.TitleBar.Visible = false;
            this.TitleBar.Controls.Add(lblQueryCondition);
            this.gridQuery1 = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.gridQuery1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridQuery1.AllowEditing = false;
            this.BrowseRowQueryCondition = new System.Data.DataSet();
            // The form sees key presses before the focused control does.
            this.KeyPreview = true;
            // WinForms docks from the last control added back to the first. The toolbar (Top by
            // default) therefore takes the top edge first, the TitleBar goes below it, and the
            // grid, added first, fills the rest. Changing this order changes the layout.
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.gridQuery1, this.TitleBar, this.toolBarBase });
        }
        #endregion

        #region Public Property
        public string BrowseQueryConditionColmnsCode { get; set; }

        /// <summary>
        /// 输入控件样式代码：列表的列标题取自其中
        /// </summary>
        public string InputControlsStylesCode { get; set; }
        public string QueryReturnTableName { get; set; }
        public string ServerQueryOperationObjectCode { get; set; }

        /// <summary>
        /// 调用方已给出查询条件，不弹出查询条件窗口
        /// </summary>
        public bool ShowFormQuery { get; set; }
        public System.Data.DataSet QueryCondition { get; set; }
        #endregion

        #region Protected Function
        /// <summary>
        /// 按查询条件向服务器查询，在列表中显示返回的数据
        /// </summary>
        protected void QueryOperation()
        {
            ZENLEREX.Win.Common.AccessDataSet clsAd = new ZENLEREX.Win.Common.AccessDataSet();
            System.Data.DataSet dsInput = clsAd.CreatInDataSet(this.ServerQueryOperationObjectCode);
            // Each table is copied because a DataTable can belong to only one DataSet. Adding the
            // caller's table would throw, and the copy leaves QueryCondition as it was. A null
            // QueryCondition throws here.
            foreach (System.Data.DataTable dtCondition in this.QueryCondition.Tables)
            {
                dsInput.Tables.Add(dtCondition.Copy());
            }
            System.Data.DataSet dsOutput;
            // Execute returns true with the result set in dsOutput. On false, dsOutput is expected
            // to hold an Exception table.
            if (ZENLEREX.Win.Common.StaticVariable.sZENLEREXWebService.Execute(dsInput, out dsOutput))
            {
                // Binding rebuilds the grid columns from this table's fields, each named after its
                // field, so captions can only be set after this line.
                this.gridQuery1.DataSource = dsOutput.Tables[this.QueryReturnTableName];
                foreach (System.Data.DataRow drStyle in new CommonProcess().GetInputControlsStyles(this.InputControlsStylesCode))
                {
                    // A styled field that the returned table lacks gives a null column and is
                    // skipped. For example, a style row for Qty changes nothing if the query
                    // returned no Qty field.
                    C1.Win.C1FlexGrid.Column col = this.gridQuery1.Cols[drStyle["FieldsName"].ToString()];
                    if (col != null)
                    {
                        col.Caption = drStyle["Caption"].ToString();
                    }
                }
            }
            else
            {
                // Only the first row's Message is shown, trimmed.
                ZENLEREX.Win.Common.MessageWindow.Show(dsOutput.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),
                    ZENLEREX.Win.Common.StaticVariable.MessageBoxTitle,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
        #endregion
    }
}
