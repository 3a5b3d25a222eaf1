/*
 * Serves a CardInfo_Lock request through CLock.dll. It connects with dv_connect(1), makes one call
 * chosen by OpenTag, and disconnects in a finally block. The request's RoomNO carries a
 * two-character building in front of the room. MK splits it apart for dv_write_card, and RK
 * rebuilds it from the building and room the card returns. The hotel password is passed as the
 * auth argument of both the write and the read.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using OBROVIK_COM;
using System.Data.OleDb;
using MideRo;

namespace CALDEZO
{
    public class Lock_OuBiTe_V1
    {
        [DllImport("CLock.dll")]
        public static extern int dv_connect(int beep);

        [DllImport("CLock.dll")]
        public static extern int dv_disconnect();

        [DllImport("CLock.dll")]
        public static extern int dv_write_card(string auth, string building, string room, string commdoors, string arrival, string departure);

        [DllImport("CLock.dll")]
        public static extern int dv_read_card(string auth, StringBuilder cardno, StringBuilder building, StringBuilder room, StringBuilder commdoors, string arrival, string departure);

        [DllImport("CLock.dll")]
        public static extern int dv_delete_card(StringBuilder room);

        /// <summary>
        /// Tags other than MK, RK and XK return an empty DataResult without connecting.
        /// </summary>
        public DataResult Operation(CardInfo_Lock card)
        {
            int ret = 0;

            DataResult resultData = new DataResult();
            StringBuilder cardno = new StringBuilder();
            StringBuilder building = new StringBuilder();
            StringBuilder room = new StringBuilder();


            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                // A nonzero code skips the card calls and dv_disconnect, and becomes the reported
                // status.
                ret = dv_connect(1);

                if (ret == 0)
                {
                    try
                    {
                        if (card.OpenTag == "MK")
                        {
                            // RoomNO needs at least six characters. For "021203" the building is
                            // "02" and the room is "1203". Characters after the sixth are dropped,
                            // and a shorter value throws ArgumentOutOfRangeException. card.RoomNO
                            // keeps only the four-character room afterwards.
                            string s_building = card.RoomNO.Substring(0, 2);
                            card.RoomNO = card.RoomNO.Substring(2, 4);

                            // Converts yyyyMMddHHmm times to yyyy-MM-dd HH:mm:ss with the seconds
                            // set to 00. Any other form throws FormatException.
                            card.BeginTime = System.DateTime.ParseExact(card.BeginTime, "yyyyMMddHHmm", null).ToString("yyyy-MM-dd HH:mm:ss");
                                card.EndTime = System.DateTime.ParseExact(card.EndTime, "yyyyMMddHHmm", null).ToString("yyyy-MM-dd HH:mm:ss");
                        
                            // Both branches make the same dv_write_card call with common doors
                            // "00", so Newflag does not change what is written.
                            if (card.Newflag == "1")
                            {
								ret = dv_write_card(card.HotelPwd, s_building, card.RoomNO, "00", card.BeginTime, card.EndTime);
								
                            }
                            else
                            {
                                ret = dv_write_card(card.HotelPwd, s_building, card.RoomNO, "00", card.BeginTime, card.EndTime);
                            }
                        }
                        if (card.OpenTag == "RK")
                        {
                            card.RoomNO = "";
                            string strBuilding = "";
                            // cardno is passed as both the card number and the common-door output.
                            // The request's begin and end times go in as plain strings and are not
                            // updated.
                            ret = dv_read_card(card.HotelPwd, cardno, building, room, cardno, card.BeginTime, card.EndTime);
                            if (building.Length > 0)
                            {
                                // A one-character building is padded to two, so "2" becomes "02",
                                // which matches the two-character split done for MK.
                                strBuilding = building.ToString().PadLeft(2, '0');
                            }
                            // If no room is returned, RoomNO stays empty even when a building was
                            // read.
                            if (room.Length > 0)
                            {
                                card.RoomNO = strBuilding + room.ToString().Trim();
                            }

                        }
                        if (card.OpenTag == "XK")
                        {
                            ret = dv_delete_card(cardno);
                        }
                    }
                    finally
                    {
                        // Disconnects once connected, also when the room or a time fails to parse.
                        dv_disconnect();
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

            // 0 and -9 give plain texts. The other listed negative codes append the code to their
            // text; for example, -6 gives its text followed by "-6". Unlisted codes use the
            // generic text.
            switch (returnValue)
            {
                case 0:
                    returnDescription = "操作成功！";
                    break;
                case -1:
                    returnDescription = "接口错误" + returnValue.ToString();
                    break;
                case -2:
                    returnDescription = "读卡器连接失败" + returnValue.ToString();
                    break;
                case -3:
                    returnDescription = "注册失败" + returnValue.ToString();
                    break;
                case -4:
                    returnDescription = "蜂鸣器静音" + returnValue.ToString();
                    break;
                case -5:
                    returnDescription = "不支持卡类型" + returnValue.ToString();
                    break;
                case -6:
                    returnDescription = "卡密码错误" + returnValue.ToString();
                    break;
                case -7:
                    returnDescription = "供应商密码错误" + returnValue.ToString();
                    break;
                case -8:
                    returnDescription = "卡类型错误" + returnValue.ToString();
                    break;
                case -9:
                    returnDescription = "此卡为空白卡";
                    break;
                case -10:
                    returnDescription = "寻卡请求失败" + returnValue.ToString();
                    break;
                case -11:
                    returnDescription = "寻卡失败" + returnValue.ToString();
                    break;
                case -12:
                    returnDescription = "载卡密码失败" + returnValue.ToString();
                    break;
                case -13:
                    returnDescription = "读设备信息失败" + returnValue.ToString();
                    break;
                case -14:
                    returnDescription = "读卡失败" + returnValue.ToString();
                    break;
                case -15:
                    returnDescription = "写卡失败" + returnValue.ToString();
                    break;
                default:
                    returnDescription = "操作失败，返回值：" + returnValue.ToString();
                    break;
            }

            return returnDescription;
        }

    }
}
