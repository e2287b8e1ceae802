// 替身：ComponentOne C1FlexGrid（商业控件，任何包源都没有）。
// 只有本模块与客户端框架调用的成员：绑定一张 DataTable，画出表头与单元格，
// 鼠标按下时指针下的单元格成为当前单元格，允许编辑时切换布尔单元格。
namespace C1.Win.C1FlexGrid
{
    public enum TreeStyleFlags
    {
        None
    }

    public class GridTree
    {
        public TreeStyleFlags Style;
    }

    public class Column
    {
        public string Name = string.Empty;
        public string Caption = string.Empty;
        public bool Visible = true;
    }

    /// <summary>
    /// 列集合：第 0 列为固定列；按列名取列，没有此列时为 null
    /// </summary>
    public class ColumnCollection : System.Collections.Generic.List<Column>
    {
        public Column this[string name]
        {
            get { return this.Find(delegate(Column col) { return col.Name == name; }); }
        }
    }

    public class Row
    {
        internal C1FlexGrid grid;
        internal int index;
        public bool AllowEditing = true;

        public object this[string colName]
        {
            get { return grid[index, colName]; }
            set { grid[index, colName] = value; }
        }
    }

    /// <summary>
    /// 行集合：第 0 行为表头；绑定时行数为表头加数据行
    /// </summary>
    public class RowCollection
    {
        internal C1FlexGrid grid;
        internal System.Collections.Generic.List<Row> rows = new System.Collections.Generic.List<Row>();
        private int count;
        public int Fixed = 1;
        public int DefaultSize = 18;

        public int Count
        {
            get { return grid.DataSource == null ? count : Fixed + ((System.Data.DataTable)grid.DataSource).Rows.Count; }
            set { count = value; }
        }

        public Row this[int index]
        {
            get
            {
                while (rows.Count <= index)
                {
                    Row row = new Row();
                    row.grid = grid;
                    row.index = rows.Count;
                    rows.Add(row);
                }
                return rows[index];
            }
        }
    }

    /// <summary>
    /// 网格：读写所绑定 DataTable 的行
    /// </summary>
    public class C1FlexGrid : System.Windows.Forms.Control, System.ComponentModel.ISupportInitialize
    {
        private System.Data.DataTable table;
        public RowCollection Rows = new RowCollection();
        public ColumnCollection Cols = new ColumnCollection();
        public GridTree Tree = new GridTree();
        public bool AllowEditing = true;
        public int Row = -1;
        public int Col = -1;

        public C1FlexGrid()
        {
            this.Rows.grid = this;
            this.Cols.Add(new Column());
            this.BackColor = System.Drawing.SystemColors.Window;
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        /// <summary>
        /// 数据源（DataTable）：每个字段一列，当前行为第一数据行
        /// </summary>
        public object DataSource
        {
            get
            {
                return table;
            }
            set
            {
                // Only a DataTable is accepted here; any other object fails the cast, and null
                // throws on the next lines. C1FlexGrid also binds other sources, such as a
                // DataView, and accepts null to unbind.
                table = (System.Data.DataTable)value;
                this.Rows.rows.Clear();
                this.Cols.RemoveRange(1, this.Cols.Count - 1);
                foreach (System.Data.DataColumn column in table.Columns)
                {
                    Column col = new Column();
                    col.Name = column.ColumnName;
                    col.Caption = column.ColumnName;
                    this.Cols.Add(col);
                }
                this.Row = table.Rows.Count > 0 ? this.Rows.Fixed : -1;
                this.Col = -1;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 单元格的值：DBNull 读作 null，写 null 存为 DBNull
        /// </summary>
        public object this[int row, string colName]
        {
            get
            {
                object value = table.Rows[row - this.Rows.Fixed][colName];
                return value == System.DBNull.Value ? null : value;
            }
            set
            {
                table.Rows[row - this.Rows.Fixed][colName] = value ?? System.DBNull.Value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, whereas C1FlexGrid uses them to defer
        /// updates while initialization code sets properties.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        #region Paint and Mouse
        /// <summary>
        /// 单元格的位置：固定列宽 20，其余列宽 100，隐藏列不占位置
        /// </summary>
        private System.Drawing.Rectangle CellBounds(int row, int col)
        {
            int x = 0;
            for (int i = 0; i < col; i++)
            {
                // Widths are fixed at 20 for the fixed column and 100 for the others, with no
                // scrolling. In C1FlexGrid each column has its own settable Width.
                x += this.Cols[i].Visible ? (i == 0 ? 20 : 100) : 0;
            }
            return new System.Drawing.Rectangle(x, row * this.Rows.DefaultSize, col == 0 ? 20 : 100, this.Rows.DefaultSize);
        }

        private bool IsBoolCell(int row, int col)
        {
            return table != null && row >= this.Rows.Fixed && col > 0 && table.Columns[this.Cols[col].Name].DataType == typeof(bool);
        }

        /// <summary>
        /// 画出表头与单元格，布尔值画作勾选框
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int row = 0; row < this.Rows.Count; row++)
            {
                for (int col = 0; col < this.Cols.Count; col++)
                {
                    if (!this.Cols[col].Visible)
                    {
                        continue;
                    }
                    System.Drawing.Rectangle cell = CellBounds(row, col);
                    if (row < this.Rows.Fixed || col == 0)
                    {
                        e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Control, cell);
                    }
                    e.Graphics.DrawRectangle(System.Drawing.SystemPens.ControlDark, cell);
                    if (IsBoolCell(row, col))
                    {
                        System.Windows.Forms.ControlPaint.DrawCheckBox(e.Graphics, cell.X + 43, cell.Y + 2, 13, 13,
                            true.Equals(this[row, this.Cols[col].Name]) ? System.Windows.Forms.ButtonState.Checked : System.Windows.Forms.ButtonState.Normal);
                    }
                    else if (row < this.Rows.Fixed || (col > 0 && table != null))
                    {
                        e.Graphics.DrawString(row < this.Rows.Fixed ? this.Cols[col].Caption : System.Convert.ToString(this[row, this.Cols[col].Name]),
                            this.Font, System.Drawing.SystemBrushes.ControlText, cell.X + 2, cell.Y + 2);
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标按下：指针下的单元格成为当前单元格（随后引发 Click），允许编辑时切换布尔单元格
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            this.Focus();
            this.Row = -1;
            this.Col = -1;
            for (int row = 0; row < this.Rows.Count; row++)
            {
                for (int col = 0; col < this.Cols.Count; col++)
                {
                    if (this.Cols[col].Visible && CellBounds(row, col).Contains(e.Location))
                    {
                        this.Row = row;
                        this.Col = col;
                    }
                }
            }
            if (this.AllowEditing && IsBoolCell(this.Row, this.Col) && this.Rows[this.Row].AllowEditing)
            {
                this[this.Row, this.Cols[this.Col].Name] = !true.Equals(this[this.Row, this.Cols[this.Col].Name]);
            }
            base.OnMouseDown(e);
        }
        #endregion
    }
}
