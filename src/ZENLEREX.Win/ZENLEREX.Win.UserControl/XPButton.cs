/*
 * Defines one-value enums for button shape and style, and a Button subclass that only adds stored
 * properties for them, an operation state and add/browse/update flags. Nothing in this file reads
 * those values or changes how the button is drawn.
 */
namespace ZENLEREX.Win.UserControl
{
    /// <summary>
    /// 按钮外形与风格的枚举
    /// </summary>
    public class emunType
    {
        /// <summary>
        /// 按钮外形
        /// </summary>
        public enum BtnShape
        {
            Rectangle
        }

        /// <summary>
        /// 按钮风格
        /// </summary>
        public enum XPStyle
        {
            Default
        }
    }

    /// <summary>
    /// XP 风格按钮
    /// </summary>
    public class XPButton : System.Windows.Forms.Button
    {
        #region Public Property
        public emunType.BtnShape BtnShape { get; set; }
        public emunType.XPStyle BtnStyle { get; set; }
        public int OperationState { get; set; }
        public bool StateAdd { get; set; }
        public bool StateBrowse { get; set; }
        public bool StateUpdate { get; set; }
        #endregion
    }
}
