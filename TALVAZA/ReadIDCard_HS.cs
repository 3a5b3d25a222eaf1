/*
 * Reads an identity card through the native Termb.dll and reports it as a card object or a
 * DataResult. Readout calls ReadIDCard on port 1001 and turns the outcome into a keyed dictionary
 * with status 0, or the exception message with status 1. ReadIDCard runs its native calls in a
 * fixed order: open the port, authenticate, read content, fetch each text field into a byte
 * buffer, then close. Each failed check closes the port before throwing.
 */
using OBROVIK_COM;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace TALVAZA
{
    public class ReadIDCard_HS
    {

        private class CVRSDK
        {

            [DllImport("Termb.dll")]
            public static extern int CVR_InitComm(int Port);
            [DllImport("Termb.dll")]
            public static extern int CVR_Authenticate();
            [DllImport("Termb.dll")]
            public static extern int CVR_Read_Content(int Active);
            [DllImport("Termb.dll")]
            public static extern int CVR_CloseComm();


            //只能读取文字信息
            [DllImport("Termb.dll")]
            public static extern int GetPeopleName(ref byte strTmp, ref int strLen);
            [DllImport("Termb.dll")]
            public static extern int GetPeopleSex(ref byte strTmp, ref int strLen);
            [DllImport("Termb.dll")]
            public static extern int GetPeopleNation(ref byte strTmp, ref int strLen);
            [DllImport("Termb.dll")]
            public static extern int GetPeopleBirthday(ref byte strTmp, ref int strLen);
            [DllImport("Termb.dll")]
            public static extern int GetPeopleIDCode(ref byte strTmp, ref int strLen);
            [DllImport("Termb.dll")]
            public static extern int GetPeopleAddress(ref byte strTmp, ref int strLen);


        }

        //成功返回字符串，错误返回错误字符
        public DataResult Readout()
        {
            DataResult result = new DataResult();
            try
            {
                //读取身份证信息  1001代表横山读卡器USB端口
                Public_CardMsg card = ReadIDCard(1001);

                // Keys are fixed, so Add never meets a duplicate; CardID is published under the
                // key CardNo. PhotoDirectory is not assigned by ReadIDCard here, so its value is
                // null.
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
                // On failure resultData is an empty string instead of a dictionary, so callers
                // should test resultStauts before casting it.
                result.resultData = "";
                result.resultDesc = ex.Message;
                result.resultStauts = 1;

                return result;
            }

        }

        public Public_CardMsg ReadIDCard(int Port)
        {

            //尝试连接读卡器
            int intTmp = ReadIDCard_HS.CVRSDK.CVR_InitComm(Port);

            // CVR_InitComm signals success with 1; any other value closes the port before
            // throwing.
            if (intTmp != 1)
            {
                //初始化失败
                ReadIDCard_HS.CVRSDK.CVR_CloseComm();
                throw new Exception("读卡器连接失败，请先检查连接线！");
            }

            //尝试读取身份证
            intTmp = ReadIDCard_HS.CVRSDK.CVR_Authenticate();

            if (intTmp != 1)
            {
                ReadIDCard_HS.CVRSDK.CVR_CloseComm();
                throw new Exception("请重新放置身份证！");
            }

            // The argument 4 is passed to the driver as given; both 1 and 2 are accepted as a
            // successful read.
            intTmp = ReadIDCard_HS.CVRSDK.CVR_Read_Content(4);

            if (intTmp != 1 && intTmp != 2)
            {
                ReadIDCard_HS.CVRSDK.CVR_CloseComm();
                throw new Exception("读身份证失败！");
            }

            int intLen;
            //读取姓名
            byte[] PeopleName = new byte[128];
            // intLen is passed by ref, so the driver may rewrite it; resetting it to 128 before
            // each call keeps the stated capacity equal to the buffer size.
            intLen = 128;
            // Passing ref to element 0 hands the driver a pointer to the start of the array, which
            // it fills in place.
            ReadIDCard_HS.CVRSDK.GetPeopleName(ref PeopleName[0], ref intLen);

            //读取身份证
            byte[] PeopleIDCode = new byte[128];
            intLen = 128;
            ReadIDCard_HS.CVRSDK.GetPeopleIDCode(ref PeopleIDCode[0], ref intLen);

            //读取性别
            byte[] PeopleSex = new byte[128];
            intLen = 128;
            ReadIDCard_HS.CVRSDK.GetPeopleSex(ref PeopleSex[0], ref intLen);

            //读取民族
            byte[] PeopleNation = new byte[128];
            intLen = 128;
            ReadIDCard_HS.CVRSDK.GetPeopleNation(ref PeopleNation[0], ref intLen);

            //读取出生日期
            byte[] PeopleBirthday = new byte[128];
            intLen = 128;
            ReadIDCard_HS.CVRSDK.GetPeopleBirthday(ref PeopleBirthday[0], ref intLen);

            //读取地址
            byte[] PeopleAddress = new byte[128];
            intLen = 128;
            ReadIDCard_HS.CVRSDK.GetPeopleAddress(ref PeopleAddress[0], ref intLen);

            Public_CardMsg card = new Public_CardMsg();

            // Each buffer is decoded as GB2312 over all 128 bytes, so NUL padding after the text
            // is stripped with Replace before Trim; a field the driver left untouched becomes an
            // empty string.
            card.Name = Encoding.GetEncoding("GB2312").GetString(PeopleName).Replace("\0", "").Trim();
            card.Sex = Encoding.GetEncoding("GB2312").GetString(PeopleSex).Replace("\0", "").Trim();
            card.CardID = Encoding.GetEncoding("GB2312").GetString(PeopleIDCode).Replace("\0", "").Trim();
            card.Nationality = Encoding.GetEncoding("GB2312").GetString(PeopleNation).Replace("\0", "").Trim();
            card.Birthday = Encoding.GetEncoding("GB2312").GetString(PeopleBirthday).Replace("\0", "").Trim();
            card.Address = Encoding.GetEncoding("GB2312").GetString(PeopleAddress).Replace("\0", "").Trim();


            // Closing comes after all six fields are fetched, so the success path also ends with
            // the port closed.
            ReadIDCard_HS.CVRSDK.CVR_CloseComm();

            return card;
        }


    }
}
