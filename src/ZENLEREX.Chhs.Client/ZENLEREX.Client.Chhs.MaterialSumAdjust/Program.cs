/*
 * Starts the client: the data file is the first argument, or ZENLEREXData.xml in the program
 * folder when there are no arguments; it builds the shared web service from that file, then runs
 * the material sum adjust list window.
 */
namespace ZENLEREX.Client.Chhs
{
    /// <summary>
    /// 程序入口
    /// </summary>
    public class Program
    {
        /// <summary>
        /// 连接应用服务器（args[0]：数据文件，缺省为程序目录下的 ZENLEREXData.xml），打开物料总帐调整
        /// </summary>
        [System.STAThread]
        public static void Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ZENLEREXData.xml");
            // This must be set before the window runs, because FrmList.QueryOperation calls
            // Execute on this shared static.
            ZENLEREX.Win.Common.StaticVariable.sZENLEREXWebService = new ZENLEREX.Win.Common.ZENLEREXWebService(dataFile);
            System.Windows.Forms.Application.Run(new Chhs_MaterialSumAdjustList());
        }
    }
}
