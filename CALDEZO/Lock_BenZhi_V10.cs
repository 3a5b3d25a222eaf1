/*
 * Drives the libInterfaceT307V10.dll card encoder through a driver handle. Operation first lets a
 * Port entry in an INI file override card.Port, then creates a handle from CoID, HotelPwd and the
 * port. By OpenTag it writes a guest card from a BenZhi_CardInfo built out of the card's times and
 * room number (MK), reads a card's room number back through the same structure (RK), or destroys
 * the guest card (XK). The handle is kept in the dref field and released in a finally block after
 * every attempt. Statuses may be negative; GetErrorText looks up their absolute value.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using OBROVIK_COM;

using MideRo;


namespace CALDEZO
{
    //本智
    public class Lock_BenZhi_V10
    {
        /// <summary>
        /// The Win32 INI reader writes at most nSize characters, counting the terminator, into
        /// lpReturnedString. It falls back to lpDefault when the section or key is absent.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault,
                        System.Text.StringBuilder lpReturnedString, int nSize, string lpFileName);

        #region 操作函数

        /// <summary>
        /// 创建驱动
        /// </summary>
        /// <param name="pinCode"></param>
        /// <param name="regCode"></param>
        /// <param name="portName"></param>
        /// <param name="flags">暂时不用</param>
        /// <returns></returns>
        [DllImport("libInterfaceT307V10.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DriverCreate(String pinCode, String regCode, String portName, Int32 flags);

        /// <summary>
        ///  释放驱动
        /// </summary>
        /// <param name="dref"></param>
        [DllImport("libInterfaceT307V10.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DriverRefDeallocate(IntPtr dref);


        /// <summary>
        /// 发卡
        /// </summary>
        /// <param name="dref"></param>
        /// <param name="pInfo"></param>
        /// <returns></returns>
        [DllImport("libInterfaceT307V10.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateGuestCard(IntPtr dref, ref BenZhi_CardInfo pInfo);

        /// <summary>
        /// 读房卡信息
        /// </summary>
        /// <param name="dref"></param>
        /// <param name="pInfo"></param>
        /// <returns></returns>
        [DllImport("libInterfaceT307V10.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadCardInfo(IntPtr dref, ref BenZhi_CardInfo pInfo);

        /// <summary>
        /// 退房
        /// </summary>
        /// <param name="dref"></param>
        /// <returns></returns>
        [DllImport("libInterfaceT307V10.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DestroyGuestCard(IntPtr dref);

        /// <summary>
        /// 获取最后错误
        /// </summary>
        /// <returns></returns>
        [DllImport("libInterfaceT307V10.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLastErrno();

        #endregion

        /// <summary>
        /// Set by DriverCreate and released by DriverRefDeallocate within each Operation call,
        /// which overwrites it every time. The field is shared by all calls on one instance.
        /// </summary>
        private IntPtr dref = System.IntPtr.Zero;

        /// <summary>
        /// Passed by reference to the driver. LayoutKind.Sequential keeps the 19 Int32 fields in
        /// declaration order, so that order must stay as written for the native side to read and
        /// fill them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BenZhi_CardInfo
        {
            /// <summary>
            /// 卡类型  1-客人卡 2-清洁卡 3-管理卡 5-员工卡
            /// </summary>
            public Int32 nCardType;

            /// <summary>
            /// 起始时间（年）
            /// </summary>
            public Int32 BeginYear;

            /// <summary>
            ///  起始时间（月）
            /// </summary>
            public Int32 BeginMonth;

            /// <summary>
            /// 起始时间（日）
            /// </summary>
            public Int32 BeginDay;

            /// <summary>
            /// 起始时间（时）
            /// </summary>
            public Int32 BeginHour;

            /// <summary>
            /// 起始时间（分）
            /// </summary>
            public Int32 BeginMinute;

            /// <summary>
            /// 编辑号
            /// </summary>
            public Int32 BeginNum;

            /// <summary>
            /// 楼栋号
            /// </summary>
            public Int32 nBuildingID;

            /// <summary>
            /// 楼层号
            /// </summary>
            public Int32 nFloorID;

            /// <summary>
            /// 房间号
            /// </summary>
            public Int32 nRoomID;

            /// <summary>
            /// 是否挂失 1-挂失 0-未挂失
            /// </summary>
            public Int32 isReportLost;

            /// <summary>
            /// 终止时间（年）
            /// </summary>
            public Int32 EndYear;

            /// <summary>
            /// 终止时间（月）
            /// </summary>
            public Int32 EndMonth;

            /// <summary>
            /// 终止时间（日）
            /// </summary>
            public Int32 EndDay;

            /// <summary>
            ///终止时间（时）
            /// </summary>
            public Int32 EndHour;

            /// <summary>
            /// 终止时间（分）
            /// </summary>
            public Int32 EndMinute;

            /// <summary>
            /// Operation sets these three fields to 0 when it writes a card.
            /// </summary>
            public Int32 Reserved1;
            public Int32 Reserved2;
            public Int32 Reserved3;
        }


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

            // Info starts zeroed. MK fills it before writing, and RK hands it to the driver to
            // fill.
            BenZhi_CardInfo Info = new BenZhi_CardInfo();

            // With a 10-character buffer, at most 9 characters of the INI value are read.
            System.Text.StringBuilder value = new System.Text.StringBuilder(10);
            //目前来看，很多酒店的软件只能用本智自已的配置，所以这里用API去配置文件中成功读取
            //读取端口
            GetPrivateProfileString("SYS", "Port", "", value, 10, "D:\\SYS\\DoorLock\\LockConfig.ini");
            // The INI file is read on every call, whatever the OpenTag. An empty or missing Port
            // entry leaves card.Port as passed in; otherwise the INI value replaces it.
            if (value.Length > 0)
            {
                card.Port = value.ToString();
            }

            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                

                // CoID and HotelPwd are passed as the pin code and registration code. A zero
                // handle skips every card call, and the driver's last error is reported.
                dref = DriverCreate(card.CoID, card.HotelPwd, card.Port, 0);

                try
                {
                    if (dref != System.IntPtr.Zero)
                    {
                        if (card.OpenTag == "MK")
                        {
                            //制卡
                            Info.nCardType = 1;
                            // BeginTime and EndTime are split by position as yyyyMMddHHmm, so each
                            // needs at least twelve digits. Anything else makes Substring or
                            // int.Parse throw, and the handle is still released in finally.
                            Info.BeginYear = int.Parse(card.BeginTime.Substring(0, 4));
                            Info.BeginMonth = int.Parse(card.BeginTime.Substring(4, 2));
                            Info.BeginDay = int.Parse(card.BeginTime.Substring(6, 2));
                            Info.BeginHour = int.Parse(card.BeginTime.Substring(8, 2));
                            Info.BeginMinute = int.Parse(card.BeginTime.Substring(10, 2));
                            Info.BeginNum = 10; 
                            // RoomNO is split into two digits of building, two of floor and four
                            // of room. For example, 01020305 gives building 1, floor 2, room 305.
                            Info.nBuildingID = int.Parse(card.RoomNO.Substring(0, 2));
                            Info.nFloorID = int.Parse(card.RoomNO.Substring(2, 2));
                            Info.nRoomID = int.Parse(card.RoomNO.Substring(4, 4));
                            Info.EndYear = int.Parse(card.EndTime.Substring(0, 4));
                            Info.EndMonth = int.Parse(card.EndTime.Substring(4, 2));
                            Info.EndDay = int.Parse(card.EndTime.Substring(6, 2));
                            Info.EndHour = int.Parse(card.EndTime.Substring(8, 2));
                            Info.EndMinute = int.Parse(card.EndTime.Substring(10, 2));
                            Info.Reserved1 = 0;
                            Info.Reserved2 = 0;
                            Info.Reserved3 = 0;
                            if (card.Newflag == "1")
                            {
                           
                                // Newflag 1 sets isReportLost to 1 and any other value sets it to
                                // 0; the rest of the structure is the same for both.
                                Info.isReportLost = 1;
                                i = CreateGuestCard(dref, ref Info);
                            }
                            else
                            {
                           
                                Info.isReportLost = 0;
                                i = CreateGuestCard(dref, ref Info);
                            }
                        }

                        if (card.OpenTag == "RK")
                        {
                            card.RoomNO = "";
                            //读卡
                            i = ReadCardInfo(dref, ref Info);
                            // The numbers read back are zero-padded to the 2+2+4 layout that MK
                            // splits, so building 1, floor 2, room 305 becomes 01020305. The room
                            // number is assembled whatever ReadCardInfo returned.
                            string building = Info.nBuildingID.ToString().PadLeft(2, '0');
                            string floor = Info.nFloorID.ToString().PadLeft(2, '0');
                            string room = Info.nRoomID.ToString().PadLeft(4, '0');
                            card.RoomNO = building + floor + room;
                        }

                        // Only the handle is passed; no card data is read first.
                        if (card.OpenTag == "XK")
                        {
                            //清卡
                            i = DestroyGuestCard(dref);
                        }

                    }
                    else
                    {
                        // When DriverCreate gave a zero handle, the driver's last error number
                        // becomes the status.
                        i = GetLastErrno();
                    }
                }
                finally
                {
                    // The handle is released even when it is zero, also when a value fails to parse.
                    DriverRefDeallocate(dref);
                }

                // The card goes back in resultData with RoomNO and Port as changed above.
                ret.resultData = card;
                ret.resultStauts = i;
                // The message is that of the status, taken as an absolute value.
                ret.resultDesc = GetErrorText(Math.Abs(i));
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
            // Operation passes the absolute value, so statuses -4 and 4 both get the message for
            // case 4.
            switch (returnValue)
            {
                case 0:
                    msg = "操作成功！";
                    break;
                case 1:
                    msg = "无效参数";
                    break;
                case 2:
                    msg = "打开串口错误";
                    break;
                case 3:
                    msg = "写卡超时";
                    break;
                case 4:
                    msg = "读卡超时";
                    break;
                case 5:
                    msg = "卡数据格式错误";
                    break;
                case 6:
                    msg = "代理商识别号错误";
                    break;
                case 7:
                    msg = "无卡";
                    break;
                case 8:
                    msg = "授权信息无效";
                    break;
                case 9:
                    msg = "无效的操作";
                    break;
                // Values above 9 get the generic message, which shows the absolute value, not the
                // original sign.
                default:
                    msg = "操作失败，返回值：" + returnValue.ToString();
                    break;

            }
            return msg;
        }

    }
}
