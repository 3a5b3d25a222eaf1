/*
 * Serves a CardInfo_Lock request through es200601.dll, which works against a database opened with
 * the request's user name and password. Once OpenDatabase returns 0, OpenTag selects one of three
 * calls. MK writes a card with type 1 when new and 0 otherwise, RK reads the room as an integer,
 * and XK writes a card for room "000000". CloseDatabase follows in a finally block. GetErrorText
 * turns the resulting code into one of the messages for 0 to 33.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using OBROVIK_COM;
using System.Data.OleDb;
using MideRo;

namespace CALDEZO
{
    public class Lock_KeXing_200601
    {
        [DllImport("es200601.dll")]
        public static extern int OpenDatabase(string Username, string Password);

        [DllImport("es200601.dll")]
        public static extern int WriteGuestCard2(string GuestName, int GuestCardType, string pcRoomNo, string pcBeginTime, string pcEndTime, int GetCardNo);

        /// <summary>
        /// RoomNo is passed by reference so the driver can return the room as an integer. Begintime
        /// and Endtime are plain strings and are never read back.
        /// </summary>
        [DllImport("es200601.dll")]
        public static extern int ReadCardData2(int GetCardType, int GetCardN, int GuestBatchID, ref int RoomNo, string Begintime, string Endtime);

        [DllImport("es200601.dll")]
        public static extern int CloseDatabase();

        /// <summary>
        /// Tags other than MK, RK and XK return an empty DataResult without opening the database.
        /// </summary>
        public DataResult Operation(CardInfo_Lock card)
        {
            int ret = 0;

            DataResult resultData = new DataResult();

            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                // A nonzero code skips the card calls and CloseDatabase, and is reported as the
                // status.
                ret = OpenDatabase(card.Username, card.Password);

                if (ret == 0)
                {
                    try
                    {
                        if (card.OpenTag == "MK")
                        {
                            // Keeps ten characters from index 2, which drops the first two year
                            // digits of a yyyyMMddHHmm time. Shorter input throws
                            // ArgumentOutOfRangeException inside the try block.
                            card.BeginTime = card.BeginTime.Substring(2, 10);
                            card.EndTime = card.EndTime.Substring(2, 10);
                            // Newflag "1" writes GuestCardType 1 and anything else writes 0. In
                            // both cases the guest name is null and GetCardNo is 0.
                            if (card.Newflag == "1")
                            {
                                ret = WriteGuestCard2(null, 1, card.RoomNO, card.BeginTime, card.EndTime, 0);
                            }
                            else
                            {
                                ret = WriteGuestCard2(null, 0, card.RoomNO, card.BeginTime, card.EndTime, 0);
                            }
                        }
                        if (card.OpenTag == "RK")
                        {
                            // The driver writes the card's room into roomNO as a number.
                            int roomNO = 0;
                            ret = ReadCardData2(0, 0, 0, ref roomNO, null, null);
                            // RoomNO is overwritten even when the read fails. If the driver leaves
                            // the number untouched, RoomNO becomes "0". Leading zeros do not
                            // survive the integer, so 801 comes back as "801" even if the room was
                            // entered as "0801".
                            card.RoomNO = roomNO.ToString();
                        }
                        if (card.OpenTag == "XK")
                        {
                            //000000代指空房
                            ret = WriteGuestCard2(null, 1, "000000", null, null, 0);
                        }
                    }
                    finally
                    {
                        // Runs for every tag once the database was opened, also when a time is too
                        // short, so the database is not left open between requests.
                        CloseDatabase();
                    }
                }

                resultData.resultData = card;
                resultData.resultStauts = ret;
                resultData.resultDesc = GetErrorText(ret);

            }

            return resultData;
        }

        //提供一个函数获去错误信息
        public string GetErrorText(int returnValue)
        {
            string returnDescription;

            // Codes 0 to 33 each have their own text. Anything else, including negative values,
            // gets the generic text with the number appended.
            switch (returnValue)
            {
                case 0:
                    returnDescription = "操作成功！";
                    break;
                case 1:
                    returnDescription = "读写错误/数据错误";
                    break;
                case 2:
                    returnDescription = "卡已损坏";
                    break;
                case 3:
                    returnDescription = "没有放卡";
                    break;
                case 4:
                    returnDescription = "串口错误";
                    break;
                case 5:
                    returnDescription = "卡被更换";
                    break;
                case 6:
                    returnDescription = "不是新卡";
                    break;
                case 7:
                    returnDescription = "卡是新卡";
                    break;
                case 8:
                    returnDescription = "非本系统卡";
                    break;
                case 9:
                    returnDescription = "不是客人卡";
                    break;
                case 10:
                    returnDescription = "不是会员卡";
                    break;
                case 11:
                    returnDescription = "密码错误";
                    break;
                case 12:
                    returnDescription = "无开门记录";
                    break;
                case 13:
                    returnDescription = "卡型不正确";
                    break;
                case 14:
                    returnDescription = "参数错误";
                    break;
                case 15:
                    returnDescription = "用户取消操作";
                    break;
                case 16:
                    returnDescription = "等待超时";
                    break;
                case 17:
                    returnDescription = "插卡错误";
                    break;
                case 18:
                    returnDescription = "卡是空白卡或插卡错误";
                    break;
                case 19:
                    returnDescription = "保留(为向前兼容)";
                    break;
                case 20:
                    returnDescription = "没有调用初始化函数，请重新打开制卡窗口";
                    break;
                case 21:
                    returnDescription = "不支持该版本的门锁软件";
                    break;
                case 22:
                    returnDescription = "连接(门锁系统数据库)错误";
                    break;
                case 23:
                    returnDescription = "门锁系统参数不存在";
                    break;
                case 24:
                    returnDescription = "初始化失败，请重新打开制卡窗口";
                    break;
                case 25:
                    returnDescription = "没有客人在住/指定客人不存在";
                    break;
                case 26:
                    returnDescription = "客房已满";
                    break;
                case 27:
                    returnDescription = "没有此卡记录";
                    break;
                case 28:
                    returnDescription = "没有调用SetPort函数";
                    break;
                case 29:
                    returnDescription = "无效的客房房号";
                    break;
                case 30:
                    returnDescription = "错误的时间范围";
                    break;
                case 31:
                    returnDescription = "卡号已存在，无法登记";
                    break;
                case 32:
                    returnDescription = "不支持调用";
                    break;
                case 33:
                    returnDescription = "无效的授权码，授权码错误或过期";
                    break;
                default:
                    returnDescription = "操作失败，返回值：" + returnValue.ToString();
                    break;
            }

            return returnDescription;
        }

    }
}
