using System;
using System.Text;
using System.Runtime.InteropServices;
using OBROVIK_COM;
using MideRo;

namespace CALDEZO
{
    //安得V75
    public class Lock_Adel_V75
    {
        #region 操作函数

        /// <summary>
        /// 软件初始化
        /// </summary>
        /// <param name="Software">初始化报警器</param>
        /// <param name="Server">门锁数据服务器地址</param>
        /// <param name="Name">门锁数据库中制卡授权用户名</param>
        /// <param name="Port">端口,用于区别不同酒店的授权，不使用填0</param>
        /// <param name="Encoder">读卡器类型：0UID只读485读卡器，1磁条，2UID可读磁485读卡器， 3高频读卡器</param>
        /// <param name="TMEncoder">TM读卡器类型：0普通TM读卡器，>=1直読式TM读卡器 (不用TM读卡器时请置为0)</param>
        /// <returns></returns>
        [DllImport("MainDll.Dll")]
        public static extern int Init(int SOFT, string SERVER, string UNAME, int PORT, int Encoder, int TMEncoder);

        /// <summary>
        /// 新建钥匙
        /// </summary>
        /// <param name="ROOMNO"></param>
        /// <param name="GATE"></param>
        /// <param name="STIME"></param>
        /// <param name="GUESTNAME"></param>
        /// <param name="GUESTID"></param>
        /// <param name="LIFT"></param>
        /// <param name="OVERFLAG"></param>
        /// <param name="Breakfast"></param>
        /// <param name="CARDNO"></param>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        [DllImport("MainDll.Dll")]
        public static extern int NewKey(string ROOMNO, string GATE, string STIME, string GUESTNAME, string GUESTID, string LIFT, int OVERFLAG, int Breakfast, int CARDNO, string str1, string str2);

        /// <summary>
        /// 补办钥匙
        /// </summary>
        /// <param name="ROOMNO"></param>
        /// <param name="GATE"></param>
        /// <param name="STIME"></param>
        /// <param name="GUESTNAME"></param>
        /// <param name="GUESTID"></param>
        /// <param name="LIFT"></param>
        /// <param name="OVERFLAG"></param>
        /// <param name="Breakfast"></param>
        /// <param name="CARDNO"></param>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        [DllImport("MainDll.Dll")]
        public static extern int DupKey(string ROOMNO, string GATE, string STIME, string GUESTNAME, string GUESTID, string LIFT, int OVERFLAG, int Breakfast, int CARDNO, string str1, string str2);

        /// <summary>
        /// 读卡
        /// </summary>
        /// <param name="ROOMNO"></param>
        /// <param name="GATE"></param>
        /// <param name="STIME"></param>
        /// <param name="GUESTNAME"></param>
        /// <param name="GUESTID"></param>
        /// <param name="LIFT"></param>
        /// <param name="track1"></param>
        /// <param name="track2"></param>
        /// <param name="CARDNO"></param>
        /// <param name="st"></param>
        /// <param name="Breakfast"></param>
        /// <returns></returns>
        [DllImport("MainDll.Dll")]
        public static extern int ReadCard(StringBuilder ROOMNO, string GATE, string STIME, string GUESTNAME, string GUESTID, string LIFT, string track1, string track2, ref int CARDNO, int st, int Breakfast);

        /// <summary>
        /// 清卡
        /// </summary>
        /// <param name="cardno1"></param>
        /// <param name="track11"></param>
        /// <param name="track22"></param>
        /// <returns></returns>
        [DllImport("MainDll.Dll")]
        public static extern int EraseCard(int cardno1, string track11, string track22);

        /// <summary>
        /// 发报警器
        /// </summary>
        /// <param name="Sound"></param>
        /// <returns></returns>
        [DllImport("MainDll.Dll")]
        public static extern int Reader_Beep(int Sound);

        /// <summary>
        /// 取消会话
        /// </summary>
        /// <returns></returns>
        [DllImport("MainDll.Dll")]
        public static extern int EndSession();


        #endregion



        /// <summary>
        /// 
        /// </summary>
        /// <param name="Server">访问路径</param>
        /// <param name="AccountNO">房号</param>
        /// <param name="timeSize">时间段</param>
        /// <param name="Newflag">0为补制房卡，1表示新制房卡</param>
        /// <param name="OpenTag">RK为读卡，MK为制卡，XK为消卡</param>
        /// <param name="UserName">授权名称</param>
        /// <param name="Breakfast">是否用餐</param>
        public DataResult Operation(CardInfo_Lock card)
        {
            // Holds the last vendor return code. An OpenTag that is not recognised leaves the
            // result empty.
            int i = 0;//默认返回成功

            DataResult ret = new DataResult();
            
               

                // Only MK, RK and XK reach the encoder. Any other tag skips Init and returns an
                // unfilled DataResult.
                if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
                {

                    StringBuilder roomNO = new StringBuilder();
                    int cardNO = 0;
                    //初始化
                    i = Init(30, card.Server, card.Username, 0, 0, 5);
                    // When Init fails, no card operation, beep or EndSession runs, and the Init
                    // code becomes the reported status.
                    if (i == 0)
                    {
                        try
                        {
                            if (card.OpenTag == "MK")
                            {
                                // The begin and end strings are concatenated into one STIME argument
                                // with no separator.
                                string s_timestr = card.BeginTime + card.EndTime;
                                // Any Newflag other than "1", including null, makes a duplicate key.
                                if (card.Newflag == "1")
                                {
                                    // In this signature LIFT comes before OVERFLAG and CARDNO is an
                                    // int, so arguments cannot be copied from the FH335 call order.
                                    // This call throws on a null or non-numeric Breakfast before any
                                    // result is set; EndSession still runs.
                                    i = NewKey(card.RoomNO, "010203", s_timestr, null, null, "06", 1, int.Parse(card.Breakfast), 0, null, null);
                                }
                                else
                                {
                                    i = DupKey(card.RoomNO, "010203", s_timestr, null, null, "06", 1, int.Parse(card.Breakfast), 0, null, null);
                                }
                            }

                            if (card.OpenTag == "RK")
                            {
                                // Cleared so that a failed read leaves RoomNO empty rather than
                                // echoing the input.
                                card.RoomNO = "";
                                i = ReadCard(roomNO, "010203", "", "", "", "", "", "", ref cardNO, 0, 0);
                                if (roomNO.Length > 0)
                                {
                                    card.RoomNO = roomNO.ToString().Trim();
                                }
                            }

                            if (card.OpenTag == "XK")
                            {
                                // The read supplies the card number in cardNO for EraseCard. The card is
                                // erased only when the read succeeded; otherwise the read's code is kept.
                                i = ReadCard(roomNO, "010203", "", "", "", "", "", "", ref  cardNO, 0, 0);
                                if (i == 0)
                                {
                                    i = EraseCard(cardNO, "", "");
                                }
                            }

                            // The beep runs after every operation that passed Init, whether it
                            // succeeded or failed. Its return value is ignored.
                            Reader_Beep(16);
                        }
                        finally
                        {
                            // EndSession runs after every operation that passed Init, also when it threw.
                            EndSession();
                        }
                    }
                    ret.resultData = card;
                    ret.resultStauts = i;
                    ret.resultDesc = GetErrorText(i);
                }
           

            return ret;

        }


        /// <summary>
        /// 返回结果信息
        /// </summary>
        /// <param name="returnValue"></param>
        /// <returns></returns>
        public string GetErrorText(int returnValue)
        {
            string msg;
            // This maps codes 0 to 33 to the encoder's messages. Unknown codes keep their number
            // in the default text.
            switch (returnValue)
            {
                case 0:
                    msg = "操作成功！";
                    break;
                case 1:
                    msg = "读写错误/数据错误";
                    break;
                case 2:
                    msg = "卡已损坏";
                    break;
                case 3:
                    msg = "没有放卡";
                    break;
                case 4:
                    msg = "串口错误";
                    break;
                case 5:
                    msg = "卡被更换";
                    break;

                case 6:
                    msg = "不是新卡";
                    break;
                case 7:
                    msg = "卡是新卡";
                    break;
                case 8:
                    msg = "非本系统卡";
                    break;
                case 9:
                    msg = "不是客人卡";
                    break;
                case 10:
                    msg = "不是会员卡";
                    break;
                case 11:
                    msg = "密码错误";
                    break;
                case 12:
                    msg = "无开门记录";
                    break;
                case 13:
                    msg = "卡型不正确";
                    break;
                case 14:
                    msg = "参数错误";
                    break;
                case 15:
                    msg = "用户取消操作";
                    break;
                case 16:
                    msg = "等待超时";
                    break;
                case 17:
                    msg = "插卡错误";
                    break;
                case 18:
                    msg = "卡是空白卡或插卡错误";
                    break;
                case 19:
                    msg = "保留(为向前兼容)";
                    break;
                case 20:
                    msg = "没有调用初始化函数，请重新打开制卡窗口";
                    break;
                case 21:
                    msg = "不支持该版本的门锁软件";
                    break;
                case 22:
                    msg = "连接(门锁系统数据库)错误";
                    break;
                case 23:
                    msg = "门锁系统参数不存在";
                    break;
                case 24:
                    msg = "初始化失败，请重新打开制卡窗口";
                    break;
                case 25:
                    msg = "没有客人在住/指定客人不存在";
                    break;
                case 26:
                    msg = "客房已满";
                    break;
                case 27:
                    msg = "没有此卡记录";
                    break;
                case 28:
                    msg = "没有调用SetPort函数";
                    break;
                case 29:
                    msg = "无效的客房房号";
                    break;
                case 30:
                    msg = "错误的时间范围";
                    break;
                case 31:
                    msg = "卡号已存在，无法登记";
                    break;
                case 32:
                    msg = "不支持调用";
                    break;
                case 33:
                    msg = "无效的授权码，授权码错误或过期";
                    break;

                default:
                    msg = "操作失败，返回值：" + returnValue.ToString();
                    break;

            }
            return msg;
        }
    }
}
