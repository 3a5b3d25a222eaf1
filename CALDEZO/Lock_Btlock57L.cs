/*
 * Drives a btlock57L card encoder through two classes. Both take the same CardInfo_Lock request
 * and return a DataResult. Lock_Btlock57L calls the card functions directly on port 0 with the
 * hotel password. Lock_Btlock57L_DB instead passes a parsed port, reader type and database type,
 * plus server credentials, to the library's database variants. In both, OpenTag picks one
 * operation: MK writes a card (new or copied, by Newflag), RK reads the room back into the
 * request, and XK clears or disables the card. Each handled request sounds the reader once and
 * reports the last status code with the text from its class's GetErrorText.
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
    /// <summary>
    /// Holds no fields. The DLL entry points are static, and Operation builds its own buffers on
    /// every call, so one instance can serve repeated requests.
    /// </summary>
    public class Lock_Btlock57L
    {
        /// <summary>
        /// Every import returns an int status that Operation passes to GetErrorText. ReaderType,
        /// the door fields and the times are handed over as strings.
        /// </summary>
        [DllImport("btlock57L.dll")]
        public static extern int Write_Guest_Card(int Port, string ReaderType, int SectorNo, string HotelPwd, int CardNo, int GuestSN, int GuestIdx, 
			string DoorID, string SuitDoor, string PubDoor, string BeginTime, string EndTime);

        [DllImport("btlock57L.dll")]
        public static extern int Copy_Guest_Card(int Port, string ReaderType, int SectorNo, string HotelPwd, int CardNo, int GuestIdx, 
			string DoorID, string SuitDoor, string PubDoor, string BeginTime, string EndTime);

        /// <summary>
        /// The StringBuilder arguments are outputs that the library writes into. Operation reads
        /// only DoorID afterwards.
        /// </summary>
        [DllImport("btlock57L.dll")]
        public static extern int Read_Guest_Card(int Port, string ReaderType, int SectorNo, string HotelPwd, int CardNo, int GuestSN, int GuestIdx, 
			StringBuilder DoorID, StringBuilder SuitDoor, StringBuilder PubDoor, StringBuilder BeginTime, StringBuilder EndTime);

        [DllImport("btlock57L.dll")]
        public static extern int Write_Guest_Lift(int Port, string ReaderType, int SectorNo, string HotelPwd, int CardNo, int BeginAddr, int EndAddr, 
			int MaxLiftAddr, string BeginTime, string EndTime, string LiftData);

        /// <summary>
        /// Supplies the GuestSN value that Operation passes to Write_Guest_Card when it makes a new
        /// card.
        /// </summary>
        [DllImport("btlock57L.dll")]
        public static extern int SerialNo_FromNow();

        [DllImport("btlock57L.dll")]
        public static extern int Reader_Alarm(int Port, string ReaderType, int AlarmCount);

        /// <summary>
        /// Only the tags MK, RK and XK do anything. Any other tag returns the new DataResult
        /// without setting its fields. The card object is changed in place (MK shortens its times,
        /// RK replaces RoomNO) and is returned as resultData.
        /// </summary>
        public DataResult Operation(CardInfo_Lock card)
        {
            int ret = 0;  
            int serialNo = 0;
            DataResult resultData = new DataResult();
            StringBuilder roomNO = new StringBuilder();
            StringBuilder s = new StringBuilder();


            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                // ret is set to 0 and tested at once, so the branch below runs for each handled
                // tag. The status that reaches the result is that of the last card call made.
                ret = 0;

                if (ret == 0)
                {
                    if (card.OpenTag == "MK")
                    {
                        // Keeps ten characters from index 2. For a twelve-digit yyyyMMddHHmm
                        // value, the form other lock classes parse, this drops the first two year
                        // digits and leaves yyMMddHHmm. A time shorter than 12 characters throws
                        // ArgumentOutOfRangeException, which leaves Operation with no result and
                        // no alarm.
                        card.BeginTime = card.BeginTime.Substring(2, 10);
                        card.EndTime = card.EndTime.Substring(2, 10);
                        // Newflag "1" makes a new card with a serial taken from SerialNo_FromNow.
                        // Any other value goes to Copy_Guest_Card, which takes no serial number.
                        // Both calls pass the same door strings and times.
                        if (card.Newflag == "1")
                        {
                            serialNo = SerialNo_FromNow();
                            
                            ret = Write_Guest_Card(0, card.ReaderType, 0, card.HotelPwd, 1, serialNo, 1,
                                card.RoomNO, "0000", "00000001", card.BeginTime, card.EndTime);
                        }
                        else
                        {
                            ret = Copy_Guest_Card(0, card.ReaderType, 0, card.HotelPwd, 1, 1,
								card.RoomNO, "0000", "00000001", card.BeginTime, card.EndTime);
                        }

                        // The lift write's return code is not read, so a lift failure does not
                        // change the status reported for the card write.
                        Write_Guest_Lift(0, card.ReaderType, 0, card.HotelPwd, 1, 96, 97,
								97, card.BeginTime, card.EndTime, card.Lift);
                    }
                    if (card.OpenTag == "RK")
                    {
                        // RoomNO is cleared first, so a read that writes nothing leaves it empty
                        // instead of still holding the room from the request.
                        card.RoomNO = "";
                        // roomNO receives the DoorID output. The other four outputs are all
                        // written into the single builder s, which is not read afterwards.
                        ret = Read_Guest_Card(0, card.ReaderType, 0, card.HotelPwd, 1, 0, 1,
							roomNO, s, s, s,s);
                        if (roomNO.Length > 0)
                        {
                            card.RoomNO = roomNO.ToString().Trim();
                        }
                    }
                    if (card.OpenTag == "XK")
                    {
                        // XK reuses Write_Guest_Card with serial 0 and every door and time field
                        // filled with zeros, instead of calling a separate erase function.
                        ret = Write_Guest_Card(0, card.ReaderType, 0, card.HotelPwd, 1, 0, 1,
							"0000", "0000", "00000000", "0000000000", "0000000000");
                    }

                    // Sounds once for every handled tag, whether ret reports success or failure.
                    // The alarm's own return value is not read.
                    Reader_Alarm(0, card.ReaderType, 1);
                }

                resultData.resultData = card;
                resultData.resultStauts = ret;
                // The numeric code and its text are both stored, so callers can test resultStauts
                // and show resultDesc.
                resultData.resultDesc = GetErrorText(ret);

            }

            return resultData;
        }

        //提供一个函数获去错误信息
        public string GetErrorText(int returnValue)
        {
            // Codes 0 through 6 and 255 have their own texts. Any other value, negative ones
            // included, gets the generic failure text with the number appended; for example, 9
            // yields that text followed by "9".
            string returnDescription;

            switch (returnValue)
            {
                case 0:
                    returnDescription = "操作成功";
                    break;
                case 1:
                    returnDescription = "打开串口错误";
                    break;
                case 2:
                    returnDescription = "无卡错误";
                    break;
                case 3:
                    returnDescription = "卡类型错误";
                    break;
                case 4:
                    returnDescription = "读卡错误";
                    break;
                case 5:
                    returnDescription = "酒店密码错误";
                    break;
                case 6:
                    returnDescription = "写卡错误";
                    break;
                case 255:
                    returnDescription = "操作不成功";
                    break;
                default:
                    returnDescription = "操作失败，返回值：" + returnValue.ToString();
                    break;
            }

            return returnDescription;
        }

    }

    /// <summary>
    /// Same request flow as Lock_Btlock57L, but every call goes through the library's database
    /// variants. Port, ReaderType and Version are parsed to integers, and Version is passed as the
    /// database type. Server, Username and Password fill the data source arguments, and Brand is
    /// always 0.
    /// </summary>
    public class Lock_Btlock57L_DB
    {
        [DllImport("btlock57L.dll")]
        public static extern int DBWrite_New_Guest_Card(int Port, int ReaderType, int DataBaseType, 
            string DoorID, string SuitDoor, string PubDoor, string BeginTime, 
            string EndTime, string DataSource, string UserID, string Password,int Brand);

        [DllImport("btlock57L.dll")]
        public static extern int DBWrite_Copy_Guest_Card(int Port, int ReaderType, int DataBaseType,
            string DoorID, string SuitDoor, string PubDoor, string BeginTime, 
            string EndTime, string DataSource, string UserID, string Password, int Brand);


        [DllImport("btlock57L.dll")]
        public static extern int DBRead_Guest_Card(int Port, int ReaderType, int DataBaseType,
            StringBuilder DoorID, StringBuilder SuitDoor, StringBuilder PubDoor, 
            StringBuilder BeginTime, StringBuilder EndTime, string DataSource, string UserID, 
            string Password, int Brand);

        [DllImport("btlock57L.dll")]
        public static extern int DBDisabled_Card(int Port, int ReaderType, int DataBaseType,
            string DataSource, string UserID, string Password, int Brand);

        [DllImport("btlock57L.dll")]
        public static extern int Reader_Alarm(int Port, int ReaderType, int AlarmCount);

        /// <summary>
        /// int.Parse runs on Port, ReaderType and Version inside each call. A non-numeric value
        /// throws FormatException out of Operation before any result field is set.
        /// </summary>
        public DataResult Operation(CardInfo_Lock card)
        {
            DataResult resultData = new DataResult();

            int ret = 0;
            StringBuilder roomNO = new StringBuilder();
            StringBuilder s = new StringBuilder();


            if (card.OpenTag == "MK" || card.OpenTag == "RK" || card.OpenTag == "XK")
            {
                ret = 0;

                if (ret == 0)
                {
                    if (card.OpenTag == "MK")
                    {
                        //btlock57L.dll会自动补齐时间，所以先截掉多余的
                        card.BeginTime = card.BeginTime.Substring(2, 10);
                        card.EndTime = card.EndTime.Substring(2, 10);
                        // New cards use DBWrite_New_Guest_Card; any other Newflag uses
                        // DBWrite_Copy_Guest_Card. No serial number and no lift data are written
                        // here, and PubDoor is passed as "00000000".
                        if (card.Newflag == "1")
                        {
                            ret = DBWrite_New_Guest_Card(int.Parse(card.Port), int.Parse(card.ReaderType), int.Parse(card.Version),
                                card.RoomNO, "0000", "00000000", card.BeginTime, card.EndTime, card.Server, card.Username, card.Password, 0);
                        }
                        else
                        {
                            ret = DBWrite_Copy_Guest_Card(int.Parse(card.Port), int.Parse(card.ReaderType), int.Parse(card.Version),
                                card.RoomNO, "0000", "00000000", card.BeginTime, card.EndTime, card.Server, card.Username, card.Password, 0);
                        }
                    }
                    if (card.OpenTag == "RK")
                    {
                        card.RoomNO = "";
                        // As in the direct class, roomNO receives the door ID and the remaining
                        // outputs share s. A read that writes nothing leaves RoomNO as the empty
                        // string set just before.
                        ret = DBRead_Guest_Card(int.Parse(card.Port), int.Parse(card.ReaderType), int.Parse(card.Version),
                            roomNO, s, s, s, s, card.Server, card.Username, card.Password, 0);
                        if (roomNO.Length > 0)
                        {
                            card.RoomNO = roomNO.ToString().Trim();
                        }
                    }
                    if (card.OpenTag == "XK")
                    {
                        // XK disables the card through the library instead of writing zero-filled
                        // fields to it.
                        ret = DBDisabled_Card(int.Parse(card.Port), int.Parse(card.ReaderType), int.Parse(card.Version),
                            card.Server, card.Username, card.Password, 0);
                    }

                    // Sounds once for every handled tag regardless of the outcome. The port and
                    // reader type are parsed again for this call.
                    Reader_Alarm(int.Parse(card.Port), int.Parse(card.ReaderType), 1);
                }

                resultData.resultData = card;
                resultData.resultStauts = ret;
                resultData.resultDesc = GetErrorText(ret);

            }

            return resultData;
        }

        public string GetErrorText(int returnValue)
        {
            string returnDescription;

            // Keeps the same texts as the direct class for 0 through 6 and 255, and adds codes 7
            // through 18 for the database-side errors. Unmatched codes fall through to the generic
            // text with the number appended.
            switch (returnValue)
            {
                case 0:
                    returnDescription = "操作成功";
                    break;
                case 1:
                    returnDescription = "打开串口错误";
                    break;
                case 2:
                    returnDescription = "无卡错误";
                    break;
                case 3:
                    returnDescription = "卡类型错误";
                    break;
                case 4:
                    returnDescription = "读卡错误";
                    break;
                case 5:
                    returnDescription = "酒店密码错误";
                    break;
                case 6:
                    returnDescription = "写卡错误";
                    break;
                case 7:
                    returnDescription = "数据库连接失败";
                    break;
                case 8:
                    returnDescription = "房间代号不存在";
                    break;
                case 9:
                    returnDescription = "房卡与房号错误";
                    break;
                case 10:
                    returnDescription = "系统忙";
                    break;
                case 11:
                    returnDescription = "房态错误";
                    break;
                case 12:
                    returnDescription = "客房已满";
                    break;
                case 13:
                    returnDescription = "修改密码失败";
                    break;
                case 14:
                    returnDescription = "该卡不是客人卡";
                    break;
                case 15:
                    returnDescription = "该卡是无效卡，未制过卡";
                    break;
                case 16:
                    returnDescription = "客户标识非法";
                    break;
                case 17:
                    returnDescription = "注册过期";
                    break;
                case 18:
                    returnDescription = "找不到加密狗";
                    break;
                case 255:
                    returnDescription = "操作不成功";
                    break;
                default:
                    returnDescription = "操作失败，返回值：" + returnValue.ToString();
                    break;
            }
            
            return returnDescription;
        }


    }
}
