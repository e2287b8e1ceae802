/*
 * Passes text, caption, buttons and icon straight to MessageBox.Show and returns the button the
 * user pressed; FrmList uses it to show server error messages.
 */
namespace ZENLEREX.Win.Common
{
    /// <summary>
    /// 提示框
    /// </summary>
    public class MessageWindow
    {
        /// <summary>
        /// 显示提示框
        /// </summary>
        /// <returns>用户按下的按钮</returns>
        public static System.Windows.Forms.DialogResult Show(string text, string caption, System.Windows.Forms.MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
