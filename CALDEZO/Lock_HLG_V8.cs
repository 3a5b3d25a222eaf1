/*
 * Serves a CardInfo_Lock request through LockDll.dll. It opens a session, makes one card call
 * chosen by OpenTag, and closes the session again. StartSession receives the parsed Soft and
 * Version values together with the server and user name. Only a zero return lets MK (new or
 * duplicate key), RK (read the room) or XK (erase) run; otherwise the session code itself becomes
 * the reported status.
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
    public class Lock_HLG_V8
    {
        [DllImport("LockDll.dll")]
        public static extern int StartSession(int Software, string Server, string LogUser, int Version);

        [DllImport("LockDll.dll")]
        public static extern int EndSession();

        [DllImport("LockDll.dll")]
        public static extern int NewKey(int Port, string RoomNo, string CommonDoor, string LiftFloor, string TimeStr,
            string Holder, string IDNo, int Breakfast, int overflag, int CardNo);

        [DllImport("LockDll.dll")]
        public static extern int DupKey(int Port, string RoomNo, string CommonDoor, string LiftFloor, string TimeStr,
            string Holder, string IDNo, int Breakfast, int overflag, int CardNo);

        [DllImport("LockDll.dll")]
        public static extern int ReadKeyCard(int Port, StringBuilder RoomNo, string CommonDoor, string LiftFloor, string TimeStr,
            string Holder, string IDNo, int CardNo, int CardStatus, int Breakfast);

        [DllImport("LockDll.dll")]
        public static extern int EraseKeyCard(int Port, int CardNo);

        /// <summary>
        /// Any tag other than MK, RK or XK returns an empty DataResult without opening a session.
        /// </summary>
        public DataResult Operation(CardInfo_Lock card)
        {
            int ret = 0;

            DataResult resultData = new DataResult();
            StringBuilder roomNO = new StringBuilder();


            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                // A failed start skips the try block entirely, so EndSession is not called and ret
                // carries the StartSession code into the result. A non-numeric Soft or Version
                // throws before any session exists.
                ret = StartSession(int.Parse(card.Soft), card.Server, card.Username, int.Parse(card.Version));

                if (ret == 0)//完成串口初始化
                {
                    try
                    {
                        if (card.OpenTag == "MK")
                        {
                            // TimeStr is the begin time followed directly by the end time with no
                            // separator; two 12-character times give a 24-character string.
                            string s_timestr = card.BeginTime + card.EndTime;                        
                            if (card.Newflag == "1")
                            {
                                // NewKey gets overflag 1 and DupKey gets 0. In both, door, lift,
                                // holder and ID are null, CardNo is 0, and Breakfast is parsed
                                // from the request.
                                ret = NewKey(int.Parse(card.Port), card.RoomNO, null, null, s_timestr, null, null, int.Parse(card.Breakfast), 1, 0);
                            }
                            else
                            {
                                ret = DupKey(int.Parse(card.Port), card.RoomNO, null, null, s_timestr, null, null, int.Parse(card.Breakfast), 0, 0);
                            }
                        }
                        if (card.OpenTag == "RK")
                        {
                            card.RoomNO = "";
                            // Only the room output is used. The remaining string arguments are
                            // passed as null and the card number and status as 0.
                            ret = ReadKeyCard(int.Parse(card.Port), roomNO, null, null, null, null, null, 0, 0, int.Parse(card.Breakfast));
                            if (roomNO.Length > 0)
                            {
                                card.RoomNO = roomNO.ToString().Trim();
                            }
                        }
                        if (card.OpenTag == "XK")
                        {
                            // Erases card number 0 on the parsed port.
                            ret = EraseKeyCard(int.Parse(card.Port), 0);
                        }
                    }
                    finally
                    {
                        // The session is closed for every tag once it was opened, also when a value
                        // fails to parse, so the next request can start its own.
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
