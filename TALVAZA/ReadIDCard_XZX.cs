/*
 * Reads an identity card through the native SynIDCardAPI.dll, which returns all fields in one
 * fixed-layout struct. Readout calls ReadIDCard on port 1001 and wraps the card in the same
 * status-0 dictionary or status-1 message result as the other readers. ReadIDCard first sets
 * driver output options, then opens the port, finds and selects the card, reads it into
 * CardMsg_XZX, and copies six text fields plus the photo file name into a Public_CardMsg. Unlike
 * the other readers, this driver reports success with 0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OBROVIK_COM;


/******************************************
 * 吉林新型号身份证读卡器SynIDCardAPI.dll 控件类
 * **************************************/

namespace TALVAZA
{
    public class ReadIDCard_XZX
    {

        #region 导入API函数
        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_OpenPort(int iPort);

        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_ClosePort(int iPort);

        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Syn_SetPhotoPath(int iOption, byte[] cPhotoPath);

        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_SetNationType(int iType);

        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_SetSexType(int iType);

        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_SetBornType(int iType);

        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_SetPhotoName(int iType);

        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_StartFindIDCard(int iPort, byte[] pucIIN, int iIfOpen);

        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_SelectIDCard(int iPort, byte[] pucIIN, int iIfOpen);

        /// <summary>
        /// pIDCardData is passed by ref, so the driver writes into a marshalled copy of the struct
        /// that is copied back on return.
        /// </summary>
        [DllImport(@"SynIDCardAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Syn_ReadMsg(int iPort, int iIfOpen, ref CardMsg_XZX  pIDCardData);


        /// <summary>
        /// With no CharSet on StructLayout, each ByValTStr field marshals as an ANSI buffer of
        /// SizeConst bytes, laid out back to back with Pack = 1; the order and sizes must match the
        /// native struct exactly or every later field shifts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CardMsg_XZX
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string Name;//姓名

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string Sex;//性别

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Nation;//民族

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string Born;//出生日期

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 72)]
            public string Address;//住址

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
            public string IDCardNo;//身份证号

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string GrantDept;//发证机关

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string UserLifeBegin;//开始日期

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string UserLifeEnd;//结束日期

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string PassID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string IssuesTimes;//签发次数

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string reserved;//保留

            /// <summary>
            /// At 255 bytes this field has the same size as the photoPath buffer passed to
            /// Syn_SetPhotoPath.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string PhotoFileName;//照片存储路径

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public string CardType;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 122)]
            public string EngName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string CertVol;

        }
        #endregion

        //成功返回字符串，错误返回错误字符
        public DataResult Readout()
        {
            DataResult result = new DataResult();
            try
            {
                //读取身份证信息
                Public_CardMsg card = ReadIDCard(1001);

                // CardID goes out as CardNo, and PhotoDirectory carries the PhotoFileName field
                // reported by the driver.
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
                // Any exception from ReadIDCard becomes status 1 with its message, and resultData
                // becomes an empty string rather than a dictionary.
                result.resultData = "";
                result.resultDesc = ex.Message;
                result.resultStauts = 1;

                return result;
            }

        }

        /// <summary>
        /// 读取身份证信息
        /// </summary>
        /// <param name="Port">1001为读卡器端口</param>
        /// <returns></returns>
        public Public_CardMsg ReadIDCard(int Port)
        {
            // PUCIIN and PUCSN are scratch buffers for the find and select calls; their contents
            // are not read back here.
            byte[] PUCIIN = new byte[4];
            byte[] PUCSN = new byte[8];
            byte[] photoPath = new byte[255];//照片存储地址
            CardMsg_XZX iDCardData = new CardMsg_XZX();//身份证信息
            Public_CardMsg card = new Public_CardMsg();//响应的身份证信息对象

            // Output options are set before the port is opened, on every read; the numeric
            // arguments are passed to the driver as given.
            Syn_SetPhotoPath(1, photoPath);//照片存储
            Syn_SetPhotoName(2);
            Syn_SetNationType(1);
            Syn_SetSexType(1);
            Syn_SetBornType(1);
            int open_Result = Syn_OpenPort(Port);//1001为读卡器端口

            // Syn_OpenPort returns 0 on success, the opposite convention from the 1 used by the
            // Termb and Sdtapi readers.
            if (open_Result == 0)
            {
                // The find and select results are not checked; only Syn_ReadMsg's return value
                // decides whether the read failed. Each call is followed by a 10 ms pause before
                // the next.
                Syn_StartFindIDCard(Port, PUCIIN, 0);
                System.Threading.Thread.Sleep(10);
                Syn_SelectIDCard(Port, PUCSN, 0);
                System.Threading.Thread.Sleep(10);
                int syn_read_msg = Syn_ReadMsg(Port, 0, ref iDCardData);//读卡
                if (syn_read_msg != 0)
                {
                    Syn_ClosePort(Port);
                    throw new Exception("读取身份证失败！");
                }
            }
            else
            {
                // The port is closed even though opening failed, then the error is thrown.
                Syn_ClosePort(Port);//关闭端口
                throw new Exception("读卡器连接失败，请先检查连接线！");
            }
            // ByValTStr strings already end at the first NUL, so Trim only removes surrounding
            // whitespace; fields are copied only after a read returned 0.
            card.Name = iDCardData.Name.Trim();
            card.Sex = iDCardData.Sex.Trim();
            card.CardID = iDCardData.IDCardNo.Trim();
            card.Nationality = iDCardData.Nation.Trim();
            card.Birthday = iDCardData.Born.Trim();
            card.Address = iDCardData.Address.Trim();
            card.PhotoDirectory = iDCardData.PhotoFileName.Trim();

            // Closing the port here ends the success path, matching the close done before each
            // throw.
            Syn_ClosePort(Port);//关闭端口
            return card;
        }


    }
}
