using System;
using System.IO;

namespace MideRo
{
    /// <summary>
    /// Carries the settings and card data for writing a lock card, all as plain string properties.
    /// The class does no parsing or validation, so every value, including times and flags, is kept
    /// exactly as assigned.
    /// </summary>
    public class CardInfo_Lock
    {
        /// <summary>
        /// Sets nothing, so every property stays null until a caller assigns it.
        /// </summary>
        public CardInfo_Lock()
        {
        }
        public string OpenTag { get; set; }  //开门标志，1一次性/0连续 
        public string Path { get; set; }  //写卡软件下载目录
        public string Port { get; set; }  //端口
        public string CoID { get; set; }
        public string Soft { get; set; }  //写卡软件路径
        public string Version { get; set; }
        public string RoomNO { get; set; } //房号
        public string Hall { get; set; }  //厅或门d
        public string FloorNO { get; set; }  //楼层 
        /// <summary>
        /// This is a string, not a bool, and nothing here limits which values it may hold.
        /// </summary>
        public string Lift { get; set; }  //是否入梯 
        public string BeginTime { get; set; }  //开始时间
        public string EndTime { get; set; }  //结束时间  2017-02-20 13:00:00
        public string ReaderType { get; set; }// 机型 1标准型/11工程型
        public string HotelPwd { get; set; } //密码
        public string Server { get; set; }  //服务器
        public string Username { get; set; }  //用户名
        public string Password { get; set; }  //密码
        public string Newflag { get; set; }  //E卡标志()
        public string Breakfast { get; set; }  //早餐区间()
        public string Debug { get; set; }  //Debug信息
        public string St { get; set; }
    }

}
