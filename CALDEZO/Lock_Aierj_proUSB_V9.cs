/*
 * Drives a USB card encoder through proRFL.dll, one request per call. Operation opens the device
 * and pauses. Then, by OpenTag, it writes a guest card (MK), reads the room out of a card (RK) or
 * erases a card (XK). It then beeps and closes the device. A fixed pause follows each card call.
 * The status of the last native call is returned with the card, and GetErrorText turns it into
 * text; its table names codes 0 to 3 only.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using OBROVIK_COM;
using MideRo;

namespace CALDEZO
{
    //迪蒙
    public class Lock_Aierj_proUSB_V9
    {
        #region 操作函数

        /// <summary>
        /// Returns 0 when the device opened. Any other value stays in i, so no card call, beep or
        /// CloseUSB follows, and that code is reported.
        /// </summary>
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
        public static extern int CardErase(byte flagusb, int coid, StringBuilder carddata);

        /// <summary>
        /// Operation passes cardno 0, llock 0 and pdoors 1, with dai 1 for a new card and 0 for a
        /// reissue. Both times are given as yyyy-MM-dd HH:mm:ss text.
        /// </summary>
        [DllImport("proRFL.dll")]
        public static extern int GuestCard(byte flagusb, int dlscoid, byte cardno, byte dai,
            byte llock, byte pdoors, string BDate, string EDate, string RoomNo, StringBuilder cardhexstr);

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
            int i = 0;//默认返回成功

            DataResult ret = new DataResult();

           
                // Any other OpenTag returns the DataResult with nothing set and the device
                // untouched.
                if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
                {
                    // 初始化
                    i = initializeUSB(1);

                    // The 400 ms pause runs whether or not initialisation succeeded.
                    Thread.Sleep(400);
                    if (i == 0)
                    {
                        try
                        {
                            if (card.OpenTag == "MK")
                            {
                                //制卡

                                card.BeginTime = DateTime.ParseExact(card.BeginTime, "yyyyMMddHHmm", null).ToString("yyyy-MM-dd HH:mm:ss");
                                // ParseExact throws FormatException unless each time is exactly in
                                // yyyyMMddHHmm form. For example, yyyyMMdd1830 becomes yyyy-MM-dd
                                // 18:30:00. The rewritten times stay in card and go back in
                                // resultData.
                                card.EndTime = DateTime.ParseExact(card.EndTime, "yyyyMMddHHmm", null).ToString("yyyy-MM-dd HH:mm:ss");

                                // The library writes the card's data into cardhexstr.
                                StringBuilder cardhexstr = new StringBuilder(128);
                                if (card.Newflag == "1")
                                {
                                    // int.Parse throws on a null or non-numeric CoID. The
                                    // exception leaves through the finally block, so the beep is
                                    // skipped but the device is still closed.
                                    i = GuestCard(1, int.Parse(card.CoID), 0, 1, 0, 1, card.BeginTime, card.EndTime, card.RoomNO, cardhexstr);
                                }
                                else
                                {
                                    i = GuestCard(1, int.Parse(card.CoID), 0, 0, 0, 1, card.BeginTime, card.EndTime, card.RoomNO, cardhexstr);
                                }
                                // The 800 ms pause after each card call also runs when that call
                                // failed.
                                Thread.Sleep(800);

                            }

                            if (card.OpenTag == "RK")
                            {
                                //读卡
                                card.RoomNO = "";
                                // The card is read first; the library then takes the room out of that
                                // card data into lockno, which is copied back into RoomNO.
                                StringBuilder carddata = new StringBuilder(128);
                                StringBuilder lockno = new StringBuilder();
                                i = ReadCard(1, carddata);
                                if (i == 0)
                                {
                                    i = GetGuestLockNoByCardDataStr(int.Parse(card.CoID), carddata.ToString(), lockno);
                                }
                                // When ReadCard fails, lockno is never passed to the library, so
                                // RoomNO comes back empty and the status is ReadCard's.
                                card.RoomNO = lockno.ToString().Trim();

                                Thread.Sleep(800);

                            }

                            if (card.OpenTag == "XK")
                            {
                                //清卡，库把卡数据写回这里
                                i = CardErase(1, int.Parse(card.CoID), new StringBuilder(128));


                                Thread.Sleep(800);
                            }

                            // The beep follows every operation that passed initialisation.
                            Buzzer(1, 50);
                        }
                        finally
                        {
                            // CloseUSB runs after every operation that passed initialisation, also
                            // when a value fails to parse.
                            CloseUSB(1);
                        }
                    }
                    // When initialisation failed, i still holds its code, so the result reports
                    // that code with the card as it came in.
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
            switch (returnValue)
            {
                case 0:
                    msg = "操作成功！";
                    break;
                case 1:
                    msg = "卡数据串无效";
                    break;
                case 2:
                    msg = "非本酒店卡";
                    break;
                case 3:
                    msg = "此卡不是客人卡";
                    break;
                // Codes outside 0 to 3, including initialisation failures, fall through to the
                // generic message with the number appended.
                default:
                    msg = "操作失败，返回值：" + returnValue.ToString();
                    break;

            }
            return msg;
        }

    }
}
