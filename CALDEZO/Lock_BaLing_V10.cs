/*
 * Drives the MFDLL.dll card encoder on a numbered port. Operation initialises the library from
 * card.Path and opens the port. Then, by OpenTag, it builds and writes a guest card (MK), decodes
 * a card back to its room number (RK) or cancels a card by its number (XK), and closes the port
 * afterwards. Room numbers travel as letter-tagged fields in '|'-separated text, which MK composes
 * and RK takes apart. A library return of 1 counts as success both after opening and after the
 * operation. GetErrorText maps the negative codes, including -10, which Operation sets itself for
 * a failed InitSoft.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using OBROVIK_COM;
using System.IO;
using MideRo;

namespace CALDEZO
{
    //巴玲V10
    public class Lock_BaLing_V10
    {
        #region 操作函数

        [DllImport("MFDLL.dll")]
        public static extern bool InitSoft(string SoftPath);

        /// <summary>
        /// Opening may return 0 or 1 on success. Operation folds 1 into 0 before its check.
        /// </summary>
        [DllImport("MFDLL.dll")]
        public static extern int MakeCardOpenPort(int port);

        [DllImport("MFDLL.dll")]
        public static extern int MakeCardClosePort(int port);

        [DllImport("MFDLL.dll")]
        public static extern int makecard(int CardType, StringBuilder CardData);

        [DllImport("MFDLL.dll")]
        public static extern int GetCardNo(StringBuilder CardNo);

        [DllImport("MFDLL.dll")]
        public static extern int decodedata(StringBuilder CardData);

        [DllImport("MFDLL.dll")]
        public static extern int CancleCard(StringBuilder CardNo);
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
            string CardData = "";
            string CardData2 = "";

            DataResult ret = new DataResult();

           
                // Both buffers are created on every call, even for an OpenTag that is not handled;
                // such a call returns the empty DataResult.
                StringBuilder Data = new StringBuilder(150);
                StringBuilder CardNo = new StringBuilder(16);

                // Inside this branch card.Port is parsed as an integer both to open and to close.
                // A non-numeric Port throws at the open, after InitSoft has run and with no port
                // to close.
                if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
                {

                    // The result of InitSoft is checked together with the port result below.
                    bool softInitialized = InitSoft(card.Path);
                    //初始化
                    i = MakeCardOpenPort(int.Parse(card.Port));
                    // A 1 from opening the port becomes 0, so the single check below covers both
                    // success values.
                    if (i == 1)
                    {
                        i = 0;
                    }

                    if (softInitialized && i == 0)
                    {
                        try
                        {
                            if (card.OpenTag == "MK")
                            {
                                //制卡

                                CardData = "B" + card.RoomNO.Substring(0, 2);
                                // The room number is split by position: characters 0-1 follow B,
                                // 2-3 follow F and 4-8 follow R. RoomNO therefore needs at least
                                // nine characters; for example, 010210101 gives B01|F02|R10101. A
                                // shorter value throws, and the finally block still closes the
                                // port.
                                CardData = CardData + "|F" + card.RoomNO.Substring(2, 2);
                                CardData = CardData + "|R" + card.RoomNO.Substring(4, 5);
                                CardData += "|S00|Y00|A00";
                                CardData = CardData + "|C" + CardNo.ToString();
                                CardData = CardData + "|I" + card.BeginTime.Substring(2, 10) + "|O" + card.EndTime.Substring(2, 10);
                                Data.Append(CardData);

                                if (card.Newflag == "1")
                                {
                                    i = makecard(0, Data);
                                }
                                else
                                {
                                    i = makecard(0, Data);
                                }
                            }

                            if (card.OpenTag == "RK")
                            {
                                //读卡
                                card.RoomNO = "";
                                // Data1 gives the library room for 100 characters of decoded card
                                // text.
                                StringBuilder Data1 = new StringBuilder(100);
                                int index = 0;
                                i = decodedata(Data1);
                                // The card data is parsed only when it was decoded (0 or 1).
                                if (i == 0 || i == 1)
                                {
                                    CardData2 = Data1.ToString();
                                    // Each tag is found with IndexOf, and a fixed count of
                                    // characters after it is taken: 2 after |B, 2 after |F and 5
                                    // after |R. This rebuilds the nine-character layout that MK
                                    // writes, so …|B01|F02|R10101… gives 010210101.
                                    index = CardData2.IndexOf("|B");
                                    card.RoomNO = CardData2.Substring(index + 2, 2);
                                    index = CardData2.IndexOf("|F");
                                    card.RoomNO = card.RoomNO + CardData2.Substring(index + 2, 2);
                                    index = CardData2.IndexOf("|R");
                                    card.RoomNO = card.RoomNO + CardData2.Substring(index + 2, 5);
                                }

                            }

                            if (card.OpenTag == "XK")
                            {
                                //清卡
                                i = GetCardNo(CardNo);
                                // CancleCard receives the number that GetCardNo wrote into CardNo,
                                // and i reports only CancleCard's result.
                                i = CancleCard(CardNo);
                            }
                        }
                        finally
                        {
                            //发卡机关闭，卡数据有误抛出异常时也关闭
                            MakeCardClosePort(int.Parse(card.Port));
                        }
                    }
                    else if (i == 0)
                    {
                        // InitSoft failed: no card operation runs, the port is closed again and the
                        // failure is reported.
                        MakeCardClosePort(int.Parse(card.Port));
                        i = -10;
                    }

                    // A 1 returned by the card operation, such as decodedata's second success
                    // value, is reported as 0.
                    if (i == 1)
                    {
                        i = 0;
                    }


                    // If the port failed to open, i still holds that code and is reported with the
                    // card untouched.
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
                case -1:
                    msg = "没有检测到卡";
                    break;
                case -2:
                    msg = "没有检测到发卡机";
                    break;
                case -3:
                    msg = "这是无效的卡";
                    break;
                case -4:
                    msg = "卡的类型不符";
                    break;
                case -5:
                    msg = "卡读写错误";
                    break;
                case -6:
                    msg = "端口未打开";
                    break;
                case -7:
                    msg = "数据提取完毕";
                    break;
                case -8:
                    msg = "无效的参数";
                    break;
                case -9:
                    msg = "无效的操作";
                    break;
                // Operation also sets -10 itself when InitSoft fails while the port opened.
                case -10:
                    msg = "其他错误";
                    break;
                case -11:
                    msg = "端口正在使用";
                    break;
                case -12:
                    msg = "通信出错";
                    break;
                default:
                    msg = "操作失败，返回值：" + returnValue.ToString();
                    break;

            }
            return msg;
        }
    }
}
