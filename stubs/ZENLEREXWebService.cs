// 替身：ZENLEREX 应用服务器的 Web 服务，在本进程内运行。读入数据文件（stubs/ZENLEREXData.xml）的
// 仓库与物料总帐并保存在内存中，执行本模块调用的三个操作；失败或未知的操作返回 Exception 表，数据不变。
namespace ZENLEREX.Win.Common
{
    /// <summary>
    /// 应用服务器
    /// </summary>
    public class ZENLEREXWebService
    {
        private System.Data.DataSet data = new System.Data.DataSet();

        public ZENLEREXWebService(string dataFile)
        {
            data.Tables.Add("WareHouse").Columns.Add("WareHouseCode");
            data.Tables["WareHouse"].Columns.Add("WareHouseName");
            System.Data.DataTable dtMaterialSum = data.Tables.Add("MaterialSum");
            dtMaterialSum.Columns.Add("WareHouseCode");
            dtMaterialSum.Columns.Add("MaterialCode");
            dtMaterialSum.Columns.Add("MaterialName");
            dtMaterialSum.Columns.Add("EndQuantity", typeof(decimal));
            dtMaterialSum.Columns.Add("EndMoney", typeof(decimal));
            data.ReadXml(dataFile, System.Data.XmlReadMode.IgnoreSchema);
            data.AcceptChanges();
        }

        /// <summary>
        /// 执行 OperationObject 表中指定的操作
        /// </summary>
        /// <param name="dsIn">参数数据区</param>
        /// <param name="dsOut">返回数据区：ReturnTable，失败时为 Exception 表</param>
        /// <returns>是否成功</returns>
        public bool Execute(System.Data.DataSet dsIn, out System.Data.DataSet dsOut)
        {
            dsOut = new System.Data.DataSet();
            System.Data.DataTable dtMaterialSum = data.Tables["MaterialSum"];
            try
            {
                string operationObjectCode = dsIn.Tables["OperationObject"].Rows[0]["OperationObjectCode"].ToString();
                switch (operationObjectCode)
                {
                    case "Chhs_MaterialSumAdjust_WareHouse":
                        dsOut.Merge(data.Tables["WareHouse"]);
                        dsOut.Tables[0].TableName = "ReturnTable";
                        break;
                    case "Chhs_MaterialSumAdjustList_ConditionQuery":
                        //符合条件、无库存而有余额的物料总帐
                        System.Data.DataTable dtReturn = dsOut.Tables.Add("ReturnTable");
                        dtReturn.Columns.Add("Select", typeof(bool));
                        dtReturn.Merge(dtMaterialSum.Clone());
                        foreach (System.Data.DataRow dr in dtMaterialSum.Select("(" + dsIn.Tables["QueryCondition"].Rows[0]["Condition"]
                            + ") AND EndQuantity = 0 AND EndMoney <> 0", "WareHouseCode, MaterialCode"))
                        {
                            dtReturn.Rows.Add(new object[] { false, dr[0], dr[1], dr[2], dr[3], dr[4] });
                        }
                        break;
                    case "Chhs_MaterialSumAdjust_Adjusting":
                        //各行的期末金额减去调整金额；有一行找不到则全部不做
                        foreach (System.Data.DataRow dr in dsIn.Tables["TempCondition"].Rows)
                        {
                            System.Data.DataRow[] drSum = dtMaterialSum.Select("WareHouseCode = '" + dr["WareHouseCode"] + "' AND MaterialCode = '" + dr["MaterialCode"] + "'");
                            if (drSum.Length == 0)
                            {
                                throw new System.Exception("仓库" + dr["WareHouseCode"] + "中没有物料" + dr["MaterialCode"] + "的总帐！");
                            }
                            drSum[0]["EndMoney"] = (decimal)drSum[0]["EndMoney"] - decimal.Parse(dr["EndMoney"].ToString());
                        }
                        dtMaterialSum.AcceptChanges();
                        break;
                    default:
                        throw new System.Exception("未知的操作：" + operationObjectCode);
                }
                return true;
            }
            catch (System.Exception ex)
            {
                dtMaterialSum.RejectChanges();
                dsOut = new System.Data.DataSet();
                dsOut.Tables.Add("Exception").Columns.Add("Message");
                dsOut.Tables[0].Rows.Add(new object[] { ex.Message });
                return false;
            }
        }
    }
}
