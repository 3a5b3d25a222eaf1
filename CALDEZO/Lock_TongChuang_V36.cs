/*
 * Drives a card reader through the native NewICDLL library to issue, read or cancel a lock card
 * described by a CardInfo_Lock, and reports the outcome as a DataResult. Operation acts only on
 * the OpenTag values MK, RK and XK. It reopens the port, runs one native card call, closes the
 * port, and stores the last status code with the text from GetErrorText. For MK it builds a
 * '|'-separated command string from the room number and the times. For RK it parses the room
 * number out of the returned record and writes it into the same card object.
 */
using MideRo;
using OBROVIK_COM;
using System;
using System.Text;

namespace CALDEZO
{
    /// <summary>
    /// 通程锁(NewICDLL.Dll)
    /// </summary>
    public class Lock_TongChuang_V36
    {
        /// <summary>
        /// Each import returns an int status code, which Operation stores in the result and
        /// GetErrorText turns into text.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewICDLL.dll")]

        public static extern int OpenPort();//开启

        [System.Runtime.InteropServices.DllImport("NewICDLL.dll")]
        public static extern int IssueData(string sData, string CNum, int nBeepFlag);//赋值，开卡

        [System.Runtime.InteropServices.DllImport("NewICDLL.dll")]
        public static extern int ReadData(System.Text.StringBuilder sData, string CNum, int nBeepFlag);//读取

        [System.Runtime.InteropServices.DllImport("NewICDLL.dll")]
        public static extern int CancelCard(string CNum, int nBeepFlag);//清卡

        [System.Runtime.InteropServices.DllImport("NewICDLL.dll")]
        public static extern int ClosePort();//关闭

        /// <summary>
        /// 通程锁(NewICDLL.Dll)(所有操作)
        /// </summary>
        public DataResult Operation(CardInfo_Lock card)
        {
            // r holds whichever native status came last: OpenPort's code if the port fails to
            // open, otherwise the code of the card operation.
            int r = 0;
            DataResult dataResult = new DataResult();
            StringBuilder buffer = new StringBuilder(256);
            string strOper = "";

            // Any other OpenTag skips every native call and returns the DataResult with none of
            // its fields set.
            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                // The port is closed both before opening and after the operation; if OpenPort
                // returns nonzero, no card call runs and the port is not closed a second time.
                ClosePort();
                r = OpenPort();


                if (r == 0)
                {
                    if (card.OpenTag == "MK")//开卡
                    {
                        // Each time contributes the 10 characters starting at index 2, so
                        // BeginTime and EndTime need at least 12 characters. The trailing L field
                        // gets 1 or 0 appended below, depending on Newflag.
                        strOper = "T0|R" + card.RoomNO + "|D" + card.BeginTime.Substring(2, 10) + "|O" + card.EndTime.Substring(2, 10) + "|L";//开始到结束(密码方式)
                        if (card.Newflag == "1")//补卡标志(0：新开卡，1：补卡)
                        {
                            r = IssueData(strOper + "1", "", 1);
                        }
                        else
                        {
                            r = IssueData(strOper + "0", "", 1);
                        }

                    }
                    if (card.OpenTag == "RK")//读卡
                    {
                        strOper = "";
                        string roomNO = "";
                        int index = 0;
                        // The library writes the whole card record into buffer (256 characters).
                        r = ReadData(buffer, "", 1);
                        // The record is parsed whenever the buffer has text, whatever status
                        // ReadData returned. For example, "T0|R8101|D1234567890" has its first R
                        // at index 3, the next 10 characters are "8101|D1234", and the first '|'
                        // in them is at index 4, so RoomNO becomes "8101". The record needs at
                        // least 10 characters after its first R, with a '|' among them.
                        if (buffer.Length > 0)
                        {
                            strOper = buffer.ToString().Trim();
                            index = strOper.IndexOf("R");
                            roomNO = strOper.Substring(index + 1, 10);
                            index = roomNO.IndexOf("|");
                            card.RoomNO = roomNO.Substring(0, index);
                        }
                    }
                    if (card.OpenTag == "XK")//清卡
                    {
                        r = CancelCard("", 1);
                    }

                    ClosePort();

                }

                dataResult.resultData = card;
                dataResult.resultStauts = r;
                dataResult.resultDesc = GetErrorText(r);
            }
            return dataResult;
        }

        /// <summary>
        /// 获取返回值错误信息
        /// </summary>
        public string GetErrorText(int returnValue)
        {
            string errorText;
            // Codes 0 to 5, 7, 10 and 11 have fixed texts; any other value, such as 6, falls to
            // the default text with the number appended.
            switch (returnValue)
            {
                case 0:
                    errorText = "操作成功！";
                    break;
                case 1:
                    errorText = "无卡";
                    break;
                case 2:
                    errorText = "卡错误";
                    break;
                case 3:
                    errorText = "密码错误";
                    break;
                case 4:
                    errorText = "串口通讯错误";
                    break;
                case 5:
                    errorText = "授权错误";
                    break;
                case 7:
                    errorText = "新卡";
                    break;
                case 10:
                    errorText = "数据错误";
                    break;
                case 11:
                    errorText = "配置文件有误";
                    break;
                default:
                    errorText = "操作失败，返回值：" + returnValue;
                    break;
            }
            return errorText;
        }

    }
}
