/*
 * Two form helpers. One writes a value into named child controls of a browse row. The other reads
 * the input control styles file and returns the rows for one style code; FrmList uses those rows
 * to set its grid column captions.
 */
namespace ZENLEREX.Win.Frm
{
    /// <summary>
    /// 窗体公共处理
    /// </summary>
    public class CommonProcess
    {
        #region Public Function
        /// <summary>
        /// 在浏览行中名为 controlName 的子控件上显示数据
        /// </summary>
        public void BrowseRowData(System.Windows.Forms.Control browseRow, string controlName, string value)
        {
            // Find with true searches nested children at any depth, so every control with that
            // name gets the value. When no control matches, nothing changes.
            foreach (System.Windows.Forms.Control control in browseRow.Controls.Find(controlName, true))
            {
                control.Text = value;
            }
        }

        /// <summary>
        /// 读取输入控件样式：程序目录下 InputControlsStyles.xml 中该样式代码的行
        /// </summary>
        /// <returns>样式行：StylesCode, ControlName, FieldsName, Caption, DataType</returns>
        public System.Data.DataRow[] GetInputControlsStyles(string stylesCode)
        {
            System.Data.DataSet dsStyles = new System.Data.DataSet();
            // The file is read again on each call. If it is missing, ReadXml throws.
            dsStyles.ReadXml(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "InputControlsStyles.xml"));
            // Only the first table in the file is filtered; for example, code A01 gives the filter
            // StylesCode = 'A01'.
            return dsStyles.Tables[0].Select("StylesCode = '" + stylesCode + "'");
        }
        #endregion
    }
}
