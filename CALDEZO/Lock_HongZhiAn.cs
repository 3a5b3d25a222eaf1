/*
 * Serves a CardInfo_Lock request through proRFL.dll on USB device 1, with fixed pauses after
 * opening and after each card call. After initializeUSB returns 0, OpenTag selects a guest card
 * write (MK), a read whose data is then converted to a lock number (RK), or an erase (XK). The
 * buzzer then sounds and the device is closed. CoID is parsed and passed as the dlscoid or coid
 * argument of every card-level call.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Threading;
using OBROVIK_COM;
using System.Data.OleDb;
using MideRo;

namespace CALDEZO
{
    public class Lock_HongZhiAn
    {
        [DllImport("proRFL.dll")]
        public static extern int initializeUSB(byte flagusb);

        [DllImport("proRFL.dll")]
        public static extern int CloseUSB(byte flagusb);

        [DllImport("proRFL.dll")]
        public static extern int Buzzer(byte flagusb, int sc);

        [DllImport("proRFL.dll")]
        public static extern int ReadCard(byte flagusb, StringBuilder carddata);

        [DllImport("proRFL.dll")]
        public static extern int GetGuestLockNoByCardDataStr(int dlscoid, string carddata, StringBuilder lockno);

        [DllImport("proRFL.dll")]
        public static extern int CardErase(byte flagusb,int coid, StringBuilder carddata);

        [DllImport("proRFL.dll")]
        public static extern int GuestCard(byte flagusb,int dlscoid, byte cardno, byte dai, byte llock,
                                            byte pdoors, string BDate, string EDate, string RoomNo, StringBuilder cardhexstr);

        public DataResult Operation(CardInfo_Lock card)
        {
            int ret = 0;

            DataResult resultData = new DataResult();
            StringBuilder roomNO = new StringBuilder();


            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                // Waits 400 ms after opening, even when initializeUSB fails. A nonzero return
                // skips all card calls, the buzzer and CloseUSB, and becomes the reported status.
                ret =  initializeUSB(1);
                Thread.Sleep(400);
                if (ret == 0)//完成串口初始化
                {
                    try
                    {
                        if (card.OpenTag == "MK")
                        {
                            // Turns 12-digit yyyyMMddHHmm times into yyyy-MM-dd HH:mm:ss, so the
                            // seconds are always 00. With a null provider the current culture
                            // applies. A value in any other form throws FormatException; CloseUSB
                            // still runs, but no result is set.
                            card.BeginTime = System.DateTime.ParseExact(card.BeginTime, "yyyyMMddHHmm", null).ToString("yyyy-MM-dd HH:mm:ss");
                            card.EndTime = System.DateTime.ParseExact(card.EndTime, "yyyyMMddHHmm", null).ToString("yyyy-MM-dd HH:mm:ss");
                            // The library writes the card's data into cardhexstr.
                            StringBuilder cardhexstr = new StringBuilder(128);
                            // New and copied cards differ only in the dai argument: 1 when Newflag
                            // is "1", 0 otherwise. cardno, llock and pdoors stay 0, 0 and 1.
                            if (card.Newflag == "1")
                            {
								ret = GuestCard(1, int.Parse(card.CoID), 0, 1, 0, 1, card.BeginTime, card.EndTime, card.RoomNO, cardhexstr);
							}
							else
							{
								ret = GuestCard(1, int.Parse(card.CoID), 0, 0, 0, 1, card.BeginTime, card.EndTime, card.RoomNO, cardhexstr);
							}
                            // Waits 800 ms after the write before the buzzer sounds.
                            Thread.Sleep(800);
                        }
                        if (card.OpenTag == "RK")
                        {
                            card.RoomNO = "";
                            // The card is read first; the library then takes the room out of that card
                            // data.
                            StringBuilder carddata = new StringBuilder(128);
                            ret = ReadCard(1, carddata);
                            // The lookup runs only after a successful read. Otherwise ret keeps
                            // the read error and roomNO stays empty, so RoomNO remains the empty
                            // string.
                            if (ret == 0)
                            {
                                // The lookup's code replaces the read's code as the reported
                                // status.
                                ret = GetGuestLockNoByCardDataStr(int.Parse(card.CoID), carddata.ToString(), roomNO);
                            }
                            if (roomNO.Length > 0)
                            {
                                card.RoomNO = roomNO.ToString().Trim();
                            }
                            Thread.Sleep(800);
                        }
                        if (card.OpenTag == "XK")
                        {
                            //清卡，库把卡数据写回这里
                            ret = CardErase(1,int.Parse(card.CoID), new StringBuilder(128));
                            Thread.Sleep(800);
                        }

                        // The buzzer sounds for success and failure alike.
                        Buzzer(1, 20);
                    }
                    finally
                    {
                        // The USB device is closed after every operation, also when a value fails to
                        // parse.
                        CloseUSB(1);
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

            // Only 0 through 3 have their own texts. Every other code, including the USB open
            // codes, gets the generic text with the number.
            switch (returnValue)
            {
                case 0:
                    returnDescription = "操作成功！";
                    break;
                case 1:
                    returnDescription = "卡数据串无效";
                    break;
                case 2:
                    returnDescription = "非本酒店卡";
                    break;
                case 3:
                    returnDescription = "此卡不是客人卡";
                    break;
                default:
                    returnDescription = "操作失败，返回值：" + returnValue.ToString();
                    break;
            }

            return returnDescription;
        }

    }
}
