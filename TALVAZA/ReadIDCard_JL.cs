/*
 * Reads an identity card through the native Sdtapi.dll, which fills caller-supplied StringBuilder
 * buffers in one call. Readout wraps ReadIDCard in the same status-0 dictionary or status-1
 * message result as the other readers. ReadIDCard opens the port with InitComm, checks the card
 * with Authenticate, pulls all fields with ReadBaseInfos, then closes with CloseComm; each failed
 * step closes before throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using OBROVIK_COM;


/******************************************
 * 吉林老型号身份证读卡器Sdtapi.dll控件类
 * **************************************/
namespace TALVAZA
{
    public class ReadIDCard_JL
    {
        /********************************
         * 导入必要的API
         * *****************************/
        #region 导入API函数

        [System.Runtime.InteropServices.DllImport("Sdtapi.dll")]
        private static extern int InitComm(int iPort);

        [System.Runtime.InteropServices.DllImport("Sdtapi.dll")]
        private static extern int Authenticate();

        /// <summary>
        /// Each StringBuilder is an output buffer the driver writes into, so its capacity must be
        /// large enough for that field.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Sdtapi.dll")]
        private static extern int ReadBaseInfos(StringBuilder Name, StringBuilder Gender,
            StringBuilder Folk, StringBuilder BirthDay, StringBuilder Code, StringBuilder Address,
            StringBuilder Agency, StringBuilder ExpireStart, StringBuilder ExpireEnd);

        [System.Runtime.InteropServices.DllImport("Sdtapi.dll")]
        private static extern int CloseComm();

        #endregion

        //成功返回字符串，错误返回错误字符
        public DataResult Readout()
        {
            DataResult result = new DataResult();
            try
            {
                //读取身份证信息
                Public_CardMsg card = ReadIDCard(1);

                // CardID appears under the key CardNo; PhotoDirectory here carries the working
                // directory set by ReadIDCard.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("Name", card.Name);
                dic.Add("Sex", card.Sex);
                dic.Add("CardNo", card.CardID);
                dic.Add("Nationality", card.Nationality);
                dic.Add("Birthday", card.Birthday);
                dic.Add("Address", card.Address);
                dic.Add("PhotoDirectory", card.PhotoDirectory);
                result.resultData = dic;
                result.resultDesc = "";
                result.resultStauts = 0;

                return result;
            }
            catch (Exception ex)
            {
                // The catch turns any exception from ReadIDCard into status 1 with its message,
                // replacing the dictionary with an empty string.
                result.resultData = "";
                result.resultDesc = ex.Message;
                result.resultStauts = 1;

                return result;
            }
        }

        public Public_CardMsg ReadIDCard(int Port)
        {
            // Capacities set the size of each native buffer; the agency and validity buffers are
            // filled by ReadBaseInfos but not copied into the card.
            StringBuilder strname = new StringBuilder(31);//名字
            StringBuilder strsex = new StringBuilder(3);//性别
            StringBuilder strnation = new StringBuilder(10);//民族
            StringBuilder strbirth = new StringBuilder(9);//出生
            StringBuilder strDNum = new StringBuilder(19);
            StringBuilder straddr = new StringBuilder(71);
            StringBuilder strdepartment = new StringBuilder(31);
            StringBuilder strexpirestart = new StringBuilder(9);
            StringBuilder strexpireend = new StringBuilder(9);
            //与读卡器进行通讯。1001代表USB端口，此处通讯端口号为模拟串口号
            int intStatus = InitComm(1001);

            if (intStatus != 1)
            {
                CloseComm();
                throw new Exception("读卡器连接失败，请先检查连接线！");
            }

            //检测二代证卡片是否和读卡器在一起
            int intPP = Authenticate();

            if (intPP != 1)
            {
                CloseComm();
                throw new Exception("请放身份证！");
            }

            //读取身份证内容
            int iSucc = ReadBaseInfos(strname, strsex, strnation, strbirth, strDNum, straddr, strdepartment, strexpirestart, strexpireend);

            if (iSucc != 1)
            {
                CloseComm();
                throw new Exception("读取身份证出错！");
            }


            Public_CardMsg card = new Public_CardMsg();
            card.Name = strname.ToString().Trim();
            card.Sex = strsex.ToString().Trim();
            card.CardID = strDNum.ToString().Trim();
            card.Nationality = strnation.ToString().Trim();
            card.Birthday = strbirth.ToString().Trim();
            card.Address = straddr.ToString().Trim();
            // PhotoDirectory is the process's current working directory at the time of the read,
            // not a value from the card.
            card.PhotoDirectory = Directory.GetCurrentDirectory();

            CloseComm();

            return card;
        }

    }
}
