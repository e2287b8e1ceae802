/*
 * A modal dialog where the user sets query conditions for the adjustment list form, including a
 * grid of warehouses loaded from the server. The warehouse grid is found by the control name
 * "Grid" and is reloaded on form load, on the Default button, and when the selected scheme
 * changes. Each reload passes the grid's current data through GetHistoryTable, which marks
 * matching rows in the new data. The OK button builds the condition through the inherited
 * CreateQueryConditionString and closes the dialog only when that call returns true; the list form
 * then reads QueryCondition and TitleCondition.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Client.Chhs
{
    /// <summary>
    /// 功能描述:Chhs_MaterialSumAdjustQC
    /// </summary>
    public class Chhs_MaterialSumAdjustQc : ZENLEREX.Win.Frm.FrmQueryConditionInput
    {
        /// <summary>
        /// Buttons that set or clear the Select cell of the warehouse grid rows.
        /// </summary>
        private ZENLEREX.Win.UserControl.XPButton AllClearButton;
        private ZENLEREX.Win.UserControl.XPButton AllSelectButton;

        #region private variable define		
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
		#endregion

		#region init/dispose
		/// <summary>
		/// 构造函数
		/// </summary>
		public Chhs_MaterialSumAdjustQc()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// As in the list form, the container is released only on an explicit dispose.
			if(disposing)
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code 
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.AllClearButton = new ZENLEREX.Win.UserControl.XPButton();
            this.AllSelectButton = new ZENLEREX.Win.UserControl.XPButton();
            this.SuspendLayout();
            // 
            // DefaultButton
            // 
            this.DefaultButton.Name = "DefaultButton";
            this.DefaultButton.Click += new System.EventHandler(this.DefaultButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Name = "OkButton";
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // AllClearButton
            // 
            this.AllClearButton.BtnShape = ZENLEREX.Win.UserControl.emunType.BtnShape.Rectangle;
            this.AllClearButton.BtnStyle = ZENLEREX.Win.UserControl.emunType.XPStyle.Default;
            this.AllClearButton.Location = new System.Drawing.Point(88, 88);
            this.AllClearButton.Name = "AllClearButton";
            this.AllClearButton.OperationState = 0;
            this.AllClearButton.StateAdd = false;
            this.AllClearButton.StateBrowse = false;
            this.AllClearButton.StateUpdate = false;
            this.AllClearButton.TabIndex = 12;
            this.AllClearButton.Text = "全清";
            this.AllClearButton.Click += new System.EventHandler(this.AllClearButton_Click);
            // 
            // AllSelectButton
            // 
            this.AllSelectButton.BtnShape = ZENLEREX.Win.UserControl.emunType.BtnShape.Rectangle;
            this.AllSelectButton.BtnStyle = ZENLEREX.Win.UserControl.emunType.XPStyle.Default;
            this.AllSelectButton.Location = new System.Drawing.Point(176, 56);
            this.AllSelectButton.Name = "AllSelectButton";
            this.AllSelectButton.OperationState = 0;
            this.AllSelectButton.StateAdd = false;
            this.AllSelectButton.StateBrowse = false;
            this.AllSelectButton.StateUpdate = false;
            this.AllSelectButton.TabIndex = 13;
            this.AllSelectButton.Text = "全选";
            this.AllSelectButton.Click += new System.EventHandler(this.AllSelectButton_Click);
            // 
            // Chhs_MaterialSumAdjustQc
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(346, 229);
            this.Controls.Add(this.AllSelectButton);
            this.Controls.Add(this.AllClearButton);
            this.InputControlsStylesCode = "Chhs_MaterialSumAdjustQc";
            this.Name = "Chhs_MaterialSumAdjustQc";
            this.StateExplain = false;
            this.Text = "物料总帐查询条件";
            this.OnSchemeNameSelectedIndexChanged += new System.EventHandler(this.Chhs_MaterialSumAdjustQc_OnSchemeNameSelectedIndexChanged);
            this.Load += new System.EventHandler(this.Chhs_MaterialSumAdjust_Load);
            this.Controls.SetChildIndex(this.AllClearButton, 0);
            this.Controls.SetChildIndex(this.AllSelectButton, 0);
            this.Controls.SetChildIndex(this.DefaultButton, 0);
            this.Controls.SetChildIndex(this.OkButton, 0);
            this.ResumeLayout(false);

        }
		#endregion

		#region Event Handler
		/// <summary>
		/// 输入控件恢复
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DefaultButton_Click(object sender, System.EventArgs e)
		{
			// Restores the input controls first, then reloads the warehouse grid from the server.
			this.InputControlResume ();
            this.RefreshGrid();
		}


        /// <summary>
        /// 查询条件运算
        /// </summary>
		private void OkButton_Click(object sender, System.EventArgs e)
		{
            // When this returns false, the dialog stays open.
            if (this.CreateQueryConditionString())
            {
                this.Close();
            }
		}
        #endregion

        #region Form Load and Init

        /// <summary>
        /// 窗体加载时绑定Grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chhs_MaterialSumAdjust_Load(object sender, EventArgs e)
        {
            RefreshGrid();
        }

        /// <summary>
        /// 刷新仓库Grid
        /// </summary>
        private void RefreshGrid()
        {
            //绑定库房Grid
                GridInput OrgGrid = (GridInput)FindControl("Grid");
                AccessDataSet clsAd = new AccessDataSet();
                //创建查询参数数据区
                DataSet dsIn;
                // The request names the server operation; the rows it returns are read from
                // ReturnTable.
                dsIn = clsAd.CreatInDataSet("Chhs_MaterialSumAdjust_WareHouse");
                DataSet dsOut;
                if (StaticVariable.sZENLEREXWebService.Execute(dsIn, out dsOut))
                {
                    // The cast above gives null when no control is found, so this check guards the
                    // property writes.
                    if (FindControl("Grid") != null)
                    {
                        OrgGrid.SelectColumnName = "Select";                        
                        OrgGrid.ShowSelectColumn = true;
                        // GetHistoryTable receives the new table while the grid still holds its
                        // old data source. This is what lets the old rows be matched against the
                        // new ones.
                        OrgGrid.GridDataSource = GetHistoryTable("Grid", dsOut.Tables["ReturnTable"]);
                    }
                }
                else
                {
                    // On failure, the message comes from the first row of the response's Exception
                    // table.
                    dsIn.Dispose();
                    MessageWindow.Show(dsOut.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),
                        StaticVariable.MessageBoxTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
        }

        /// <summary>
        /// 获得扩展数据表(解决历史数据问题)
        /// </summary>
        /// <param name="GridName">GridName</param>
        /// <param name="dtSource">数据源</param>
        /// <returns>扩展数据表</returns>
        private DataTable GetHistoryTable(string GridName, DataTable dtSource)
        {
            try
            {
                GridInput Mgrd = (GridInput)FindControl(GridName);
                string controlname = string.Empty;
                string Selectcontrolname = string.Empty;
                int DataType = -1;
                string SelectCol = string.Empty;
                string where = string.Empty;
                // On the first load the grid is empty and there is nothing to match, so the new
                // table is returned unchanged.
                if (Mgrd.GridDataSource.Rows.Count == 0)
                {
                    return dtSource;
                }

                for (int irow = 0; irow < Mgrd.GridDataSource.Rows.Count; irow++)
                {

                    // Column 0 is skipped. Each visible column other than Select or Selected adds
                    // one equality test on its field name.
                    for (int icol = 1; icol < Mgrd.Cols.Count; icol++)
                    {
                        controlname = Mgrd.Cols[icol].Name;

                        Selectcontrolname = Mgrd.Colmns[controlname].FieldsName;

                        DataType = Mgrd.Colmns[controlname].DataType;

                        if (Mgrd.Cols[icol].Visible && Selectcontrolname.ToUpper() != "SELECT" && Selectcontrolname.ToUpper() != "SELECTED")
                        {
                            switch (DataType)
                            {
                                // Data types 1, 2, 4, 5 and 6 are written unquoted. Types 0, 3 and
                                // 7 are quoted, with embedded single quotes doubled, so O'K
                                // becomes 'O''K'. Any other type adds nothing.
                                case 1:
                                case 2:
                                case 4:
                                case 5:
                                case 6:
                                    where = where + Selectcontrolname + "=" + Mgrd.GridDataSource.Rows[irow][Selectcontrolname].ToString() + " AND ";
                                    break;
                                case 0:
                                case 3:
                                case 7:
                                    where = where + Selectcontrolname + "='" + Mgrd.GridDataSource.Rows[irow][Selectcontrolname].ToString().Replace("'", "''") + "' AND ";
                                    break;
                            }
                        }

                        else if (Mgrd.Cols[icol].Visible)
                        {
                            if (Selectcontrolname.ToUpper() == "SELECT" || Selectcontrolname.ToUpper() == "SELECTED")
                                SelectCol = Mgrd.Colmns[controlname].FieldsName;
                        }


                    }
                    where = where.Remove(where.Length - 4, 4);
                    // A fresh table from the server may lack the select column. In that case it is
                    // added as a Boolean column with every row set to false before any match is
                    // marked.
                    if (dtSource.Columns[SelectCol] == null)
                    {
                        dtSource.Columns.Add(SelectCol, System.Type.GetType("System.Boolean"));
                        for (int i = 0; i < dtSource.Rows.Count; i++)
                            dtSource.Rows[i][SelectCol] = false;
                    }

                    // The Remove above cuts the last four characters, "AND ". For example,
                    // "Code='A' AND " becomes "Code='A' " with a trailing space.
                    DataRow[] dr = dtSource.Select(where);
                    where = string.Empty;

                    try
                    {
                        // Marks the first new row that matches the old row's values. With no match
                        // dr is empty, so the index throws and the catch skips that old row.
                        dr[0][SelectCol] = true;
                    }
                    catch
                    {

                    }
                }

            }
            catch
            {
            }
            // Because of the outer catch, a failure partway through still returns dtSource with
            // the marks made so far.
            return dtSource;
        }


        #endregion

        private void AllClearButton_Click(object sender, System.EventArgs e)
        {
            GridInput MasterGrid = (GridInput)FindControl("Grid");
            int iRowCnt = MasterGrid.Rows.Count;
            int iFixRowCnt = MasterGrid.Rows.Fixed;
            //enabled rows are from (iFixRowCnt) To (iRowCnt-1)
            for (int i = iFixRowCnt; i < iRowCnt; ++i)
            {
                // Stops at the first row that does not allow editing, so later rows keep their
                // values. For example, with rows 1 to 3 editable and row 4 locked, only rows 1 to
                // 3 are cleared.
                if (MasterGrid.Rows[i].AllowEditing == false)
                {
                    return;
                }
                MasterGrid[i, "Select"] = false;
            }

        }

        private void AllSelectButton_Click(object sender, System.EventArgs e)
        {
            GridInput MasterGrid = (GridInput)FindControl("Grid");
            int iRowCnt = MasterGrid.Rows.Count;
            int iFixRowCnt = MasterGrid.Rows.Fixed;
            //enabled rows are from (iFixRowCnt) To (iRowCnt-1)
            for (int i = iFixRowCnt; i < iRowCnt; ++i)
            {
                // Uses the same stop rule as AllClearButton_Click, but writes true instead of
                // false.
                if (MasterGrid.Rows[i].AllowEditing == false)
                {
                    return;
                }
                MasterGrid[i, "Select"] = true;
            }
        }

        private void Chhs_MaterialSumAdjustQc_OnSchemeNameSelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the scheme reloads the warehouse list, and the old rows go through
            // GetHistoryTable again.
            RefreshGrid();
        }
    }
}
