using System;
using System.Text;
using System.Runtime.InteropServices;
using OBROVIK_COM;
using MideRo;


namespace CALDEZO
{
    //安得FH335
    public class Lock_Adel_FH335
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
        /// <param name="ROOMNO">房号</param>
        /// <param name="GATE">无权限门编号</param>
        /// <param name="STIME">起始、终止日期</param>
        /// <param name="GUESTNAME">保留，不用则填NULL</param>
        /// <param name="GUESTID">保留，不用则填NULL</param>
        /// <param name="OVERFLAG">不用则填0</param>
        /// <param name="OPENFLAG">是否保险柜卡,1保险柜卡</param>
        /// <param name="CARDNO">卡号(当制卡器没有回读卡号时，可以手工传入卡号)</param>
        /// <param name="Breakfast">是否写入用餐信息save or not save breakfast time1,-2-1</param>
        /// <param name="str1">摸到卡后蜂鸣器提示,NULL表示无提示（不用填0，填NULL）</param>
        /// <param name="str2">蜂鸣器结束后的报警器提示</param>
        /// <param name="LIFT">楼层号:"02";"03";"04"…"29"或"0F보" 为Lv3卡表示不限层，为Lv1卡时表示全层</param>
        /// <param name="fingerflag">传0，不影响写卡，和返回值</param>
        /// <returns>0：  操作成功
        /// 1：  读写错误/数据错误
        /// 2：  卡已损坏
        /// 3：  没有放卡
        /// 4：  串口错误
        /// 5：  卡被更换
        /// 6：  不是新卡
        /// 7：  卡是新卡
        /// 8：  非本系统卡
        /// 9：  不是客人卡           
        /// 10： 不是会员卡
        /// 11： 密码错误
        /// 12： 无开门记录
        /// 13： 卡型不正确
        /// 14： 参数错误，可能是房号未配置！
        /// 15： 用户取消操作
        /// 16： 等待超时
        /// 17： 插卡错误
        /// 18： 卡是空白卡或插卡错误
        /// 19： 保留(为向前兼容)
        /// 20： 没有调用初始化函数，请重新打开制卡窗口
        /// 21： 不支持该版本的门锁软件
        /// 22： 连接(门锁系统数据库)错误
        /// 23： 门锁系统参数不存在
        /// 24： 初始化失败，请重新打开制卡窗口
        /// 25： 没有客人在住/指定客人不存在
        /// 26： 客房已满
        /// 27： 没有此卡记录
        /// 28： 没有调用SetPort函数
        /// 29： 无效的客房房号
        /// 30： 错误的时间范围
        /// 31： 卡号已存在，无法登记
        /// 32： 不支持调用
        /// 33： 无效的授权码，授权码错误或过期
        /// </returns>

        [DllImport("MainDll.Dll")]
        public static extern int NewKey(string ROOMNO, string GATE, string STIME, string GUESTNAME, string GUESTID, int OVERFLAG, int OPENFLAG, string CARDNO, int Breakfast, string str1, string str2, string LIFT, int fingerflag);


        /// <summary>
        /// 补办钥匙
        /// </summary>
        /// <returns></returns>
        [DllImport("MainDll.Dll")]
        public static extern int DupKey(string ROOMNO, string GATE, string STIME, string GUESTNAME, string GUESTID, int OVERFLAG, int OPENFLAG, string CARDNO, int Breakfast, string str1, string str2, string LIFT, int fingerflag);


        /// <summary>
        /// 读卡
        /// </summary>
        /// <param name="ROOMNO">门锁系统的房号</param>
        /// <param name="GATE">22222</param>
        /// <param name="STIME">传入""</param>
        /// <param name="GUESTNAME">保留，不用则填NULL</param>
        /// <param name="GUESTID">保留，不用则填NULL</param>
        /// <param name="track1">""</param>
        /// <param name="track2">""</param>
        /// <param name="LIFT">""</param>
        /// <param name="CARDNO"></param>
        /// <param name="st">0读完卡蜂鸣，st=1表示不显示卡信息窗口，读完后由用户自己蜂鸣</param>
        /// <param name="openflag">0表示普通卡，openflag=1表示读保险柜授权卡</param>
        /// <param name="Breakfast">-1 读取时不返回该值</param>
        /// <returns>1 读写错误/数据错误 
        /// 2 卡已损坏 
        /// 3 没有放卡 
        /// 4 串口错误 
        /// 5 卡被更换 
        /// 6 不是新卡 
        /// 7 卡是新卡 
        /// 8 非本系统卡 
        /// 9 不是客人卡
        /// 10不是会员卡
        /// 11密码错误
        /// 12无开门记录
        /// 13卡型不正确
        /// 14参数错误
        /// 15用户取消操作
        /// 16等待超时
        /// 17插卡错误
        /// 18卡是空白卡或插卡错误
        /// 19保留(为向前兼容)
        /// 20没有调用初始化函数，请重新打开制卡窗口
        /// 21不支持该版本的门锁软件
        /// 22 连接(门锁系统数据库)错误
        /// 23 门锁系统参数不存在
        /// 24 初始化失败，请重新打开制卡窗口
        /// 25 没有客人在住/指定客人不存在
        /// 26 客房已满
        /// 27 没有此卡记录
        /// 28 没有调用SetPort函数
        /// 29 无效的客房房号
        /// 30 错误的时间范围
        /// 31 卡号已存在，无法登记
        /// 32 不支持调用
        /// </returns>
        [DllImport("MainDll.Dll")]
        public static extern int ReadCard(StringBuilder ROOMNO, string GATE, string STIME,
                string GUESTNAME, string GUESTID, string track1, string track2, string LIFT, ref int CARDNO,
                int st, int openflag, int Breakfast);


        /// <summary>
        /// 清卡
        /// </summary>
        [DllImport("MainDll.Dll")]
        public static extern int EraseCard(int cardno1, string track11, string track22, string fpindex);


        /// <summary>
        /// 取消会话，如果不需要清空制卡机内存中原有的钥匙信息，不要调用此函数
        /// </summary>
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
            // Holds the last vendor return code, and it is reported as the result status. It
            // starts at 0, so an OpenTag outside MK, RK and XK leaves it unused and returns an
            // empty DataResult.
            int i = 0;
           
            DataResult ret = new DataResult();

            // Only the three operation tags reach the encoder. Any other tag, or a null tag, skips
            // Init and returns a DataResult with no status or message set.
            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {

                // The vendor fills this with the room number during ReadCard. It is created with
                // the default capacity, so the buffer size offered to the native side is whatever
                // StringBuilder starts with.
                StringBuilder roomNO = new StringBuilder();
                // The card number is written here through ref by ReadCard, and the erase branch
                // then passes it on to EraseCard.
                int cardNO = 0;
                //初始化
                i = Init(30, card.Server, card.Username, 0, 0, 5);
                // A non-zero Init result skips every card call and EndSession. That Init code is
                // then reported directly through GetErrorText.
                if (i == 0)
                {
                    try
                    {
                        if (card.OpenTag == "MK")
                        {
                            // STIME is the begin and end strings joined with no separator. For
                            // example, "201901011200" + "201901021200" gives one 24-character period.
                            string s_timestr = card.BeginTime + card.EndTime;
                            // Only "1" issues a new key. Any other Newflag value, including null,
                            // issues a duplicate.
                            if (card.Newflag == "1")
                            {
                                // This call throws if Breakfast is null or not an integer, and it
                                // throws before the result is filled; EndSession still runs. The card
                                // number is passed as null so the encoder supplies it.
                                i = NewKey(card.RoomNO, "010203", s_timestr, null, null, 1, 0, null, int.Parse(card.Breakfast), null, null, card.Lift, 0);
                            }
                            else
                            {
                                i = DupKey(card.RoomNO, "010203", s_timestr, null, null, 1, 0, null, int.Parse(card.Breakfast), null, null, card.Lift, 0);
                            }
                        }

                        if (card.OpenTag == "RK")
                        {
                            // The room is cleared first so that a failed read returns an empty RoomNO
                            // rather than the caller's input.
                            card.RoomNO = "";
                            i = ReadCard(roomNO, "010203", "", "", "", "", "", "", ref cardNO, 0, 0, 0);
                            // The room is copied only when the vendor wrote something. Trim removes
                            // any padding the encoder adds.
                            if (roomNO.Length > 0)
                            {
                                card.RoomNO = roomNO.ToString().Trim();
                            }
                        }

                        if (card.OpenTag == "XK")
                        {
                            // This read exists only to obtain the card number in cardNO. The card is
                            // erased only when the read succeeded; otherwise the read's code is kept.
                            i = ReadCard(roomNO, "010203", "", "", "", "", "", "", ref  cardNO, 0, 0, 0);
                            if (i == 0)
                            {
                                i = EraseCard(cardNO, "", "", "");
                            }
                        }
                    }
                    finally
                    {
                        // EndSession runs after every operation that passed Init, whatever that
                        // operation returned or threw.
                        EndSession();
                    }
                }

                ret.resultData = card;
                // Whatever call ran last decides the status: Init, NewKey or DupKey, ReadCard, or
                // EraseCard.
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
            // These maps codes 0 to 33 to the encoder's messages. Any other code falls to the
            // default message and keeps the raw value.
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
                    // Only codes 4 and 6 append the numeric code to their text.
                    msg = "串口错误" + returnValue.ToString();
                    break;
                case 5:
                    msg = "卡被更换";
                    break;

                case 6:
                    msg = "不是新卡" + returnValue.ToString();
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
                    msg = "参数错误，可能是房号未配置！";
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
