/*
 * Builds a query-condition dialog from style rows. On load it reuses or creates one GridInput per
 * ControlName, gives it a ColumnStyle per field, and fills the grids from the last used scheme for
 * InputControlsStylesCode. CreateQueryConditionString turns each grid's ticked rows into an IN
 * clause on that grid's first style field. It ANDs these into QueryCondition, builds
 * TitleCondition and stores the ticked rows as the current scheme. Schemes sit in a static table
 * for the life of the process, so every form with the same style code shares them.
 */
namespace ZENLEREX.Win.Frm
{
    /// <summary>
    /// 查询条件录入窗体基类：按样式生成录入网格，查询方案，确定与默认
    /// </summary>
    public class FrmQueryConditionInput : System.Windows.Forms.Form
    {
        #region private variable define
        /// <summary>
        /// 查询方案（程序运行期间）：样式代码 → 方案名称 → 各录入网格所选的行，表名为网格名称；最后使用的方案在最后
        /// </summary>
        private static System.Collections.Hashtable schemes = new System.Collections.Hashtable();
        /// <summary>
        /// The schemes entry for this form's style code, set in OnLoad; it is the same object as in
        /// the static table, so saves reach later forms. It is null before OnLoad, so
        /// RestoreScheme, InputControlResume and CreateQueryConditionString need the form loaded
        /// first.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary codeSchemes;
        private System.Collections.Generic.List<ZENLEREX.Win.UserControl.GridInput> inputGrids = new System.Collections.Generic.List<ZENLEREX.Win.UserControl.GridInput>();
        private System.Data.DataRow[] inputStyles;
        /// <summary>
        /// Its trimmed text names the current scheme; a typed new name is saved on the next
        /// successful OK but joins the list only when a form loads again.
        /// </summary>
        private System.Windows.Forms.ComboBox SchemeName = new System.Windows.Forms.ComboBox();
        protected ZENLEREX.Win.UserControl.XPButton OkButton = new ZENLEREX.Win.UserControl.XPButton();
        protected ZENLEREX.Win.UserControl.XPButton DefaultButton = new ZENLEREX.Win.UserControl.XPButton();
        #endregion

        #region init
        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmQueryConditionInput()
        {
            System.Windows.Forms.Label SchemeLabel = new System.Windows.Forms.Label();
            SchemeLabel.Text = "查询方案";
            SchemeLabel.Location = new System.Drawing.Point(8, 12);
            SchemeLabel.AutoSize = true;
            this.SchemeName.Name = "SchemeName";
            this.SchemeName.Bounds = new System.Drawing.Rectangle(72, 8, 266, 21);
            this.OkButton.Text = "确定";
            this.OkButton.Location = new System.Drawing.Point(176, 198);
            this.DefaultButton.Text = "默认";
            this.DefaultButton.Location = new System.Drawing.Point(263, 198);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Controls.AddRange(new System.Windows.Forms.Control[] { SchemeLabel, this.SchemeName, this.OkButton, this.DefaultButton });
        }
        #endregion

        #region Public Property
        /// <summary>
        /// Key for the style rows and the static scheme table; it must be set before loading, since
        /// a null key makes the Hashtable lookup in OnLoad throw.
        /// </summary>
        public string InputControlsStylesCode { get; set; }
        public bool StateExplain { get; set; }

        /// <summary>
        /// 查询条件：表 QueryCondition 的 Condition 列；确定之前为 null
        /// </summary>
        public System.Data.DataSet QueryCondition { get; set; }

        /// <summary>
        /// 显示用的查询条件
        /// </summary>
        public string TitleCondition { get; set; }

        /// <summary>
        /// Raised only after a scheme picked from the list has been copied into the grids, not by
        /// the initial restore in OnLoad.
        /// </summary>
        public event System.EventHandler OnSchemeNameSelectedIndexChanged;
        #endregion

        #region Public Function
        /// <summary>
        /// 按名称查找窗体上的控件，没有时为 null
        /// </summary>
        public System.Windows.Forms.Control FindControl(string controlName)
        {
            System.Windows.Forms.Control[] controls = this.Controls.Find(controlName, true);
            return controls.Length > 0 ? controls[0] : null;
        }

        /// <summary>
        /// 输入控件恢复为当前方案保存的内容
        /// </summary>
        public void InputControlResume()
        {
            this.RestoreScheme(this.SchemeName.Text.Trim());
        }

        /// <summary>
        /// 由各录入网格所选的行生成查询条件（第一个样式字段 IN (...)）与显示用条件，并保存为当前方案
        /// </summary>
        /// <returns>每个网格都有所选的行</returns>
        public bool CreateQueryConditionString()
        {
            System.Collections.Generic.List<string> conditions = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> titles = new System.Collections.Generic.List<string>();
            System.Data.DataSet dsScheme = new System.Data.DataSet();
            foreach (ZENLEREX.Win.UserControl.GridInput grid in this.inputGrids)
            {
                // Each grid in inputGrids came from a style row with its name, so Array.Find finds
                // one; with several rows for a grid, the first row's field is filtered on.
                ZENLEREX.Win.UserControl.ColumnStyle style = grid.Colmns[System.Array.Find(this.inputStyles,
                    delegate(System.Data.DataRow dr) { return dr["ControlName"].ToString() == grid.Name; })["FieldsName"].ToString()];
                // Clone copies only the columns; naming the table after the grid lets
                // RestoreScheme find it again.
                System.Data.DataTable dtSelected = grid.GridDataSource.Clone();
                dtSelected.TableName = grid.Name;
                System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();
                foreach (System.Data.DataRow dr in grid.GridDataSource.Select(grid.SelectColumnName + " = true"))
                {
                    dtSelected.ImportRow(dr);
                    string value = dr[style.FieldsName].ToString();
                    texts.Add(value);
                    // DataType 0, 3 and 7 are quoted with embedded quotes doubled, others go in as
                    // they are: values 01 and O'K become '01','O''K', while the title keeps
                    // 01,O'K.
                    values.Add(style.DataType == 0 || style.DataType == 3 || style.DataType == 7 ? "'" + value.Replace("'", "''") + "'" : value);
                }
                // The first grid with nothing ticked stops everything: QueryCondition,
                // TitleCondition and the saved scheme keep their previous values, so on a new form
                // QueryCondition stays null.
                if (values.Count == 0)
                {
                    ZENLEREX.Win.Common.MessageWindow.Show("请选择" + style.Caption + "！", ZENLEREX.Win.Common.StaticVariable.MessageBoxTitle,
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                // Field WareHouseCode with caption C and ticks 01 and 03 give WareHouseCode IN
                // ('01','03') and C：01,03; several grids join with AND and the full-width
                // semicolon.
                conditions.Add(style.FieldsName + " IN (" + string.Join(",", values) + ")");
                titles.Add(style.Caption + "：" + string.Join(",", texts));
                dsScheme.Tables.Add(dtSelected);
            }
            this.QueryCondition = new System.Data.DataSet();
            this.QueryCondition.Tables.Add("QueryCondition").Columns.Add("Condition");
            this.QueryCondition.Tables[0].Rows.Add(new object[] { string.Join(" AND ", conditions) });
            this.TitleCondition = string.Join("；", titles);
            // Remove then Add moves the name to the end of the ordered list, which is how OnLoad
            // finds the last used scheme; Remove does nothing for a new name.
            this.codeSchemes.Remove(this.SchemeName.Text.Trim());
            this.codeSchemes.Add(this.SchemeName.Text.Trim(), dsScheme);
            return true;
        }
        #endregion

        #region Private Function
        /// <summary>
        /// 加载前按样式生成录入网格，并恢复最后使用的查询方案
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            this.inputStyles = new CommonProcess().GetInputControlsStyles(this.InputControlsStylesCode);
            foreach (System.Data.DataRow drStyle in this.inputStyles)
            {
                // A control of this name that is not a GridInput makes the cast throw; when none
                // exists a grid is made at a fixed place below the scheme box.
                ZENLEREX.Win.UserControl.GridInput grid = (ZENLEREX.Win.UserControl.GridInput)this.FindControl(drStyle["ControlName"].ToString());
                if (grid == null)
                {
                    grid = new ZENLEREX.Win.UserControl.GridInput();
                    grid.Name = drStyle["ControlName"].ToString();
                    grid.Bounds = new System.Drawing.Rectangle(8, 116, 330, 74);
                    this.Controls.Add(grid);
                }
                if (!this.inputGrids.Contains(grid))
                {
                    this.inputGrids.Add(grid);
                }
                // One style per field name, so a repeated field replaces the earlier style;
                // DataType must parse as an integer.
                ZENLEREX.Win.UserControl.ColumnStyle style = new ZENLEREX.Win.UserControl.ColumnStyle();
                style.FieldsName = drStyle["FieldsName"].ToString();
                style.Caption = drStyle["Caption"].ToString();
                style.DataType = int.Parse(drStyle["DataType"].ToString());
                grid.Colmns[style.FieldsName] = style;
            }
            if (!schemes.ContainsKey(this.InputControlsStylesCode))
            {
                schemes[this.InputControlsStylesCode] = new System.Collections.Specialized.OrderedDictionary();
            }
            this.codeSchemes = (System.Collections.Specialized.OrderedDictionary)schemes[this.InputControlsStylesCode];
            string[] schemeNames = new string[this.codeSchemes.Count];
            this.codeSchemes.Keys.CopyTo(schemeNames, 0);
            this.SchemeName.Items.AddRange(schemeNames);
            // The last saved name becomes current, or 默认方案 when the code has no schemes yet, which
            // leaves the grids with empty tables.
            this.SchemeName.Text = schemeNames.Length > 0 ? schemeNames[schemeNames.Length - 1] : "默认方案";
            this.RestoreScheme(this.SchemeName.Text);
            // Attached only after items and text are set, so loading neither restores twice nor
            // raises OnSchemeNameSelectedIndexChanged.
            this.SchemeName.SelectedIndexChanged += new System.EventHandler(this.SchemeName_SelectedIndexChanged);
            // Called last, so Load handlers find the grids and scheme rows already in place.
            base.OnLoad(e);
        }

        /// <summary>
        /// 各录入网格的数据表恢复为方案保存的行，没有此方案时为空表
        /// </summary>
        private void RestoreScheme(string schemeName)
        {
            System.Data.DataSet dsScheme = (System.Data.DataSet)this.codeSchemes[schemeName];
            foreach (ZENLEREX.Win.UserControl.GridInput grid in this.inputGrids)
            {
                // A copy, so ticks made in the grid leave the saved scheme alone until the next
                // successful OK.
                grid.GridDataSource = dsScheme != null ? dsScheme.Tables[grid.Name].Copy() : new System.Data.DataTable();
            }
        }

        private void SchemeName_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.SchemeName.SelectedIndex >= 0)
            {
                this.RestoreScheme(this.SchemeName.SelectedItem.ToString());
                if (this.OnSchemeNameSelectedIndexChanged != null)
                {
                    this.OnSchemeNameSelectedIndexChanged(this, e);
                }
            }
        }
        #endregion
    }
}
