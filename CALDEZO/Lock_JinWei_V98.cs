/*
 * Serves a CardInfo_Lock request through LockDll.dll in a fixed order: StartSession_v2, one call
 * chosen by OpenTag, a beep that carries the result, then EndSession. Compared with the
 * Lock_HLG_V8 class, the session start takes Version before Server. The key functions also take a
 * single Gate argument where that class passes separate common door and lift floor strings.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Timers;
using OBROVIK_COM;
using System.Data.OleDb;
using MideRo;

namespace CALDEZO
{
    public class Lock_JinWei_V98
    {
        [DllImport("LockDll.dll")]
        public static extern int StartSession_v2(int Software, int Version, string Server, string LogUser);

        [DllImport("LockDll.dll")]
        public static extern int EndSession();

        [DllImport("LockDll.dll")]
        public static extern int NewKey(int Port, string RoomNo, string Gate, string TimeStr,
            string Holder, string IDNo, int Breakfast, int overflag, int CardNo);

        [DllImport("LockDll.dll")]
        public static extern int DupKey(int Port, string RoomNo, string Gate, string TimeStr,
            string Holder, string IDNo, int Breakfast, int overflag, int CardNo);


        [DllImport("LockDll.dll")]
        public static extern int ReadKeyCard(int Port, StringBuilder RoomNo, string Gate, string TimeStr,
            string Holder, string IDNo, int CardNo, int CardStatus, int Breakfast);

        [DllImport("LockDll.dll")]
        public static extern int EraseKeyCard(int Port, int CardNo);

        [DllImport("LockDll.dll")]
        public static extern int BeepControl(int Port, int Success);

        /// <summary>
        /// Tags other than MK, RK and XK return an empty DataResult without touching the device.
        /// </summary>
        public DataResult Operation(CardInfo_Lock card)
        {
            int ret = 0;

            DataResult resultData = new DataResult();
            StringBuilder roomNO = new StringBuilder();


            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                // Soft and Version are parsed first; a FormatException here leaves Operation
                // before any session exists. A nonzero return skips the card calls, the beep and
                // EndSession.
                ret = StartSession_v2(int.Parse(card.Soft), int.Parse(card.Version), card.Server, card.Username);
                
                if (ret == 0)//完成串口初始化
                {
                    try
                    {
                        if (card.OpenTag == "MK")
                        {
                            // Begin and end times are joined with no separator, which gives 24
                            // characters for two 12-character times.
                            string s_timestr = card.BeginTime + card.EndTime;
                            if (card.Newflag == "1")
                            {
                                // New keys pass overflag 1 and duplicates 0. Gate, holder and ID
                                // are null, CardNo is 0, and Breakfast is parsed from the request.
                                ret = NewKey(int.Parse(card.Port), card.RoomNO, null, s_timestr, null, null, int.Parse(card.Breakfast), 1, 0);
                            }
                            else
                            {
                                ret = DupKey(int.Parse(card.Port), card.RoomNO, null, s_timestr, null, null, int.Parse(card.Breakfast), 0, 0);
                            }
                        }
                        if (card.OpenTag == "RK")
                        {
                            card.RoomNO = "";
                            // RoomNO was cleared just before, so it stays empty if the library
                            // writes nothing into roomNO.
                            ret = ReadKeyCard(int.Parse(card.Port), roomNO, null, null, null, null, 0, 0, int.Parse(card.Breakfast));
                            if (roomNO.Length > 0)
                            {
                                card.RoomNO = roomNO.ToString().Trim();
                            }
                        }
                        if (card.OpenTag == "XK")
                        {
                            // Erases card number 0. Like the other branches, its code is then
                            // passed to BeepControl as the Success argument.
                            ret = EraseKeyCard(int.Parse(card.Port), 0);
                        }

                        //提示一下声音
                        BeepControl(int.Parse(card.Port), ret);
                    }
                    finally
                    {
                        // The session is closed only after the beep, since the beep is sent on the
                        // same port; also when a value fails to parse.
                        EndSession();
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
            // Only 0 and 1 have their own texts. Every other code shows the generic text with the
            // number.
            string returnDescription;

            switch (returnValue)
            {
                case 0:
                    returnDescription = "操作成功！";
                    break;
                case 1:
                    returnDescription = "卡型错误";
                    break;
                default:
                    returnDescription = "操作失败，返回值：" + returnValue.ToString();
                    break;
            }

            return returnDescription;
        }

    }
}
