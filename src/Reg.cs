using System;
namespace gFunction
{
    //資料庫設定
    class Reg
    {
        //遠端主機: 環境變數 NET_DATABASE 為 1
        public static bool isNet_DataBase()
        {
            return Environment.GetEnvironmentVariable("NET_DATABASE") == "1";
        }
    }
}
