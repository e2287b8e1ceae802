/*
 * Builds the request DataSet sent to the server: a one-row OperationObject table that names the
 * operation. Callers such as FrmList.QueryOperation then append their own condition tables to it.
 */
namespace ZENLEREX.Win.Common
{
    /// <summary>
    /// 创建送往应用服务器的参数数据区
    /// </summary>
    public class AccessDataSet
    {
        #region Public Function
        /// <summary>
        /// 创建参数数据区：表 OperationObject 的一行写明操作对象代码，调用方再加入自己的表
        /// </summary>
        public System.Data.DataSet CreatInDataSet(string operationObjectCode)
        {
            System.Data.DataSet dsIn = new System.Data.DataSet();
            System.Data.DataTable dtOperation = dsIn.Tables.Add("OperationObject");
            // The column is added by name only, so its type is string.
            dtOperation.Columns.Add("OperationObjectCode");
            dtOperation.Rows.Add(new object[] { operationObjectCode });
            return dsIn;
        }
        #endregion
    }
}
