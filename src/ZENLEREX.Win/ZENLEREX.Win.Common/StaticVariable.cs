namespace ZENLEREX.Win.Common
{
    /// <summary>
    /// 客户端全局变量
    /// </summary>
    public class StaticVariable
    {
        /// <summary>
        /// 应用服务器
        /// </summary>
        public static ZENLEREXWebService sZENLEREXWebService;

        /// <summary>
        /// 提示框标题
        /// </summary>
        public static string MessageBoxTitle = "系统提示";
    }
}
