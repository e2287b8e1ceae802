/*
 * Query-condition grid whose column captions come from a dictionary of ColumnStyle keyed by column
 * name. Turning on ShowSelectColumn registers a style captioned 选择 for the select column.
 * Assigning GridDataSource adds that column as bool, set to false in each existing row, then binds
 * the table and applies the captions. SelectColumnName must be set before ShowSelectColumn is
 * turned on, and both before GridDataSource is assigned; otherwise the style is not registered or
 * the column is not added.
 */
namespace ZENLEREX.Win.UserControl
{
    /// <summary>
    /// 录入网格的列样式
    /// </summary>
    public class ColumnStyle
    {
        public string FieldsName;
        public string Caption;
        public int DataType;
    }

    /// <summary>
    /// 查询条件录入网格：勾选列选择条件行
    /// </summary>
    public class GridInput : C1.Win.C1FlexGrid.C1FlexGrid
    {
        #region private variable define
        private System.Data.DataTable gridDataSource = new System.Data.DataTable();
        private bool showSelectColumn;
        #endregion

        #region Public Property
        public string SelectColumnName { get; set; }

        /// <summary>
        /// 是否显示勾选列；显示时勾选列也有列样式
        /// </summary>
        public bool ShowSelectColumn
        {
            get
            {
                return showSelectColumn;
            }
            set
            {
                showSelectColumn = value;
                if (value)
                {
                    ColumnStyle style = new ColumnStyle();
                    style.FieldsName = this.SelectColumnName;
                    style.Caption = "选择";
                    // This replaces any style already under that name. A null SelectColumnName
                    // makes the Dictionary throw. Setting the property back to false leaves the
                    // style in place.
                    this.Colmns[this.SelectColumnName] = style;
                }
            }
        }

        /// <summary>
        /// 各列的样式，按列名
        /// </summary>
        public readonly System.Collections.Generic.Dictionary<string, ColumnStyle> Colmns = new System.Collections.Generic.Dictionary<string, ColumnStyle>();

        /// <summary>
        /// 网格的数据表：显示勾选列时补上勾选列，绑定后显示样式的标题
        /// </summary>
        public System.Data.DataTable GridDataSource
        {
            get
            {
                return gridDataSource;
            }
            set
            {
                gridDataSource = value;
                // The caller's table itself gains the column. It is added only if missing, so
                // rebinding the same table keeps the existing ticks. With the select column shown,
                // a null value throws here.
                if (this.ShowSelectColumn && !value.Columns.Contains(this.SelectColumnName))
                {
                    value.Columns.Add(this.SelectColumnName, typeof(bool));
                    foreach (System.Data.DataRow dr in value.Rows)
                    {
                        dr[this.SelectColumnName] = false;
                    }
                }
                // Binding rebuilds Cols, so captions are applied afterwards. Columns without a
                // style keep the caption the grid gave them.
                this.DataSource = value;
                foreach (C1.Win.C1FlexGrid.Column col in this.Cols)
                {
                    if (this.Colmns.ContainsKey(col.Name))
                    {
                        col.Caption = this.Colmns[col.Name].Caption;
                    }
                }
            }
        }
        #endregion
    }
}
