/*
 * Drives a card encoder through V9RF.dll without opening or closing a device. By OpenTag,
 * Operation writes a guest card from the room number and end time (MK), reads the room number from
 * a card (RK) or erases a card (XK), then pauses and beeps. The same 128-byte carddata buffer
 * serves RK and XK. The library's status is returned with the card, and GetErrorText names codes 0
 * to 3.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using OBROVIK_COM;
using MideRo;

namespace CALDEZO
{
    //问凡PROUSB100
    public class Lock_proUSB_V9
    {
        #region 操作函数

        [DllImport("V9RF.dll")]
        public static extern int Buzzer(int sc);

        [DllImport("V9RF.dll")]
        public static extern int CardEraseA(int coid, byte[] carddata);

        [DllImport("V9RF.dll")]
        public static extern int WriteGuestCardA(int dlscoid, byte cardno, byte dai, byte llock, string EDate, string RoomNo, StringBuilder cardhexstr);



        [DllImport("V9RF.dll")]
        public static extern int GetGuestCardinfoA(int dlscoid, byte[] carddata, byte[] lockno);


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
 
                // Allocated on every call, even for an OpenTag that is not handled; such a call
                // returns the empty DataResult.
                byte[] carddata = new byte[128];

                if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
                {

                   

                    // i is still 0 here, so this check always passes and each handled tag reaches
                    // its card call.
                    if (i == 0)
                    {
                        if (card.OpenTag == "MK")
                        {
                            //制卡
                            card.EndTime = card.EndTime.Substring(2, 10);
                            // The library writes the card's data into cardhexstr.
                            StringBuilder cardhexstr = new StringBuilder(128);
                            // EndTime has been cut from yyyyMMddHHmm to yyMMddHHmm and written
                            // back into card. dai is 1 for Newflag 1 and 0 otherwise, and no begin
                            // time is passed.
                            if (card.Newflag == "1")
                            {
                                // int.Parse throws on a null or non-numeric CoID, and then no
                                // pause or beep follows.
                                i = WriteGuestCardA(int.Parse(card.CoID), 0, 1, 0, card.EndTime, card.RoomNO, cardhexstr);
                            }
                            else
                            {
                                i = WriteGuestCardA(int.Parse(card.CoID), 0, 0, 0, card.EndTime, card.RoomNO, cardhexstr);
                            }
                        }

                        if (card.OpenTag == "RK")
                        {
                            //读卡
                            card.RoomNO = "";
                            // Each of the first six bytes of lockno becomes one character. The
                            // room number therefore always has six characters, including any zero
                            // bytes left in the buffer.
                            byte[] lockno = new byte[50];
                            i = GetGuestCardinfoA(int.Parse(card.CoID), carddata, lockno);
                            //转化为区间码
                            for (int j = 0; j < 6; j++)
                                card.RoomNO = card.RoomNO + ((Char)lockno[j]).ToString();
                        }

                        if (card.OpenTag == "XK")
                        {
                            //清卡
                            i = CardEraseA(int.Parse(card.CoID), carddata);

                        }

                        // The 100 ms pause and the beep follow every handled tag, whatever the
                        // call returned.
                        Thread.Sleep(100);
                        Buzzer(30);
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
                // Codes outside 0 to 3 get the generic message with the number appended.
                default:
                    msg = "操作失败，返回值：" + returnValue.ToString();
                    break;

            }
            return msg;
        }


   
    }

}
