/*
 * Drives a card reader through the native LockSDK library to make, read or cancel a guest card
 * described by a CardInfo_Lock, and returns the outcome as a DataResult. Operation acts only on
 * the OpenTag values MK, RK and XK. It first configures the library with the reader type and, if
 * that succeeds, runs the one card call chosen by OpenTag. A return value of 1 from either step
 * counts as success (0). MK rewrites the card's times in place before writing, RK copies the room
 * number read from the card into the card object, and debug mode replaces the status with 999 and
 * shows the read lock number.
 */
using MideRo;
using OBROVIK_COM;
using System;
using System.Text;

namespace CALDEZO
{
    /// <summary>
    /// 洋哥锁(LockSDK.Dll)
    /// </summary>
    public class Lock_YangGe_V33
    {
        /// <summary>
        /// Operation passes StringBuilder buffers with a capacity of 100 for the StringBuilder
        /// parameters, and reads room_no back only after TP_ReadGuestCardEx.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("LockSDK.dll")]

        public static extern int TP_Configuration(int LockType);//固件初始化
        [System.Runtime.InteropServices.DllImport("LockSDK.dll")]
        public static extern int TP_MakeGuestCardEx(StringBuilder card_snr, string room_no, string checkin_time, string checkout_time, int iflags);//制作
        [System.Runtime.InteropServices.DllImport("LockSDK.dll")]
        public static extern int TP_ReadGuestCardEx(StringBuilder card_snr, StringBuilder room_no, StringBuilder checkin_time, StringBuilder checkout_time, ref int iflags);//读取
        [System.Runtime.InteropServices.DllImport("LockSDK.dll")]
        public static extern int TP_CancelCard(StringBuilder card_snr);//清空


        /// <summary>
        /// 洋哥锁(LockSDK.Dll)(所有操作)
        /// </summary>
        public DataResult Operation(CardInfo_Lock card)
        {
            int r = 0;
            DataResult dataResult = new DataResult();
            // cardCode is passed to all three card calls but never read afterwards. roomNO is
            // passed only to TP_ReadGuestCardEx, so it stays empty for MK and XK.
            StringBuilder cardCode = new StringBuilder(100);
            StringBuilder roomNO = new StringBuilder(100);

            // Any other OpenTag makes no native call and returns the DataResult with none of its
            // fields set.
            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {

                // ReaderType must be an integer string, since int.Parse throws on anything else
                // before any native call. A result of 1 is turned into 0 here so that it passes
                // the success check below.
                r = TP_Configuration(int.Parse(card.ReaderType));
                if (r == 1)
                {
                    r = 0;
                }
                if (r == 0)
                {
                    if (card.OpenTag == "MK")//开卡
                    {
                        // Both times must be exactly in yyyyMMddHHmm form, or ParseExact throws.
                        // They are rewritten in yyyy-MM-dd HH:mm:ss form on the card object
                        // itself, so resultData carries the reformatted values back to the caller.
                        card.BeginTime = DateTime.ParseExact(card.BeginTime, "yyyyMMddHHmm", null).ToString("yyyy-MM-dd HH:mm:ss");
                        card.EndTime = DateTime.ParseExact(card.EndTime, "yyyyMMddHHmm", null).ToString("yyyy-MM-dd HH:mm:ss");
                        // Newflag "1" passes iflags 0; any other value, null included, passes 8.
                        if (card.Newflag == "1")//补卡标志(0：新开卡，1：补卡)
                        {
                            r = TP_MakeGuestCardEx(cardCode, card.RoomNO, card.BeginTime, card.EndTime, 0);
                        }
                        else
                        {
                            r = TP_MakeGuestCardEx(cardCode, card.RoomNO, card.BeginTime, card.EndTime, 8);
                        }
                    }
                    if (card.OpenTag == "RK")//读卡
                    {
                        // RoomNO is cleared first, so a read that leaves the buffer empty returns
                        // an empty room number rather than the caller's earlier value. The times
                        // and flag read from the card are discarded.
                        card.RoomNO = "";
                        int flag = 0;
                        StringBuilder StartTime = new StringBuilder(100);
                        StringBuilder endTime = new StringBuilder(100);
                        r = TP_ReadGuestCardEx(cardCode, roomNO, StartTime, endTime, ref flag);
                        if (roomNO.Length > 0)
                        {
                            card.RoomNO = roomNO.ToString();
                        }
                    }
                    if (card.OpenTag == "XK")//清卡
                    {
                        r = TP_CancelCard(cardCode);
                    }
                }
                // This second mapping also covers a card call that returns 1. A configuration
                // failure keeps its own code, because no card call ran.
                if (r == 1)
                {
                    r = 0;
                }

                // Debug value "1" overrides whatever status r holds with 999. It also shows the
                // roomNO buffer, which only RK fills, so for MK and XK the text ends right after
                // the prefix.
                if (card.Debug == "1")
                {
                    dataResult.resultData = card;
                    dataResult.resultStauts = 999;
                    dataResult.resultDesc = "调试模式：锁号：" + roomNO.ToString();
                }
                else
                {
                    dataResult.resultData = card;
                    dataResult.resultStauts = r;
                    dataResult.resultDesc = GetErrorText(r);
                }
            }
            return dataResult;
        }

        /// <summary>
        /// 获取返回值错误信息
        /// </summary>
        public string GetErrorText(int returnValue)
        {
            string errorText;
            // Only 0 and the listed negative codes have fixed texts; any other value, such as -13
            // or a positive code, gets the default text with the number appended. Operation never
            // passes 1 here, since it maps 1 to 0, and the debug status 999 bypasses this method.
            switch (returnValue)
            {
                case 0:
                    errorText = "操作成功！";
                    break;
                case -1:
                    errorText = "没检测到卡片";
                    break;
                case -2:
                    errorText = "没检测到读卡器";
                    break;
                case -3:
                    errorText = "无效卡";
                    break;
                case -4:
                    errorText = "卡类型错误";
                    break;
                case -5:
                    errorText = "读写错误";
                    break;
                case -6:
                    errorText = "端口未打开";
                    break;
                case -7:
                    errorText = "数据卡结束";
                    break;
                case -8:
                    errorText = "无效参数";
                    break;
                case -9:
                    errorText = "无效操作";
                    break;
                case -10:
                    errorText = "其它错误";
                    break;
                case -11:
                    errorText = "端口已被占用";
                    break;
                case -12:
                    errorText = "通讯错误";
                    break;
                case -20:
                    errorText = "客户码错误";
                    break;

                case -29:
                    errorText = "未注册";
                    break;
                case -30:
                    errorText = "无授权卡信息";
                    break;
                case -31:
                    errorText = "房数超出了可用扇区";
                    break;
                default:
                    errorText = "操作失败，返回值：" + returnValue;
                    break;
            }
            return errorText;
        }

    }
}
