/*
 * Runs a local HTTP endpoint through which a hotel web page drives card hardware. Only GET
 * requests whose Referer starts with the configured origin are answered. The query string is
 * parsed into a dictionary. The "type" parameter then picks either a reader class named by IDCtype
 * or a lock class named by Locktype, filled from the other parameters. Each result is serialized
 * to JSON and written as a callback call, IDCBACK(...) or LOCKBACK(...), for the page to evaluate.
 * POST requests are only logged.
 */
using OBROVIK_COM;
using TALVAZA;
using CALDEZO;
using MideRo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace GartaRex
{
    public class MyHttpServer : HttpServer
    {
        //酒店网页的地址（如 http://pms.hotel/），只回答从它发出的请求
        private string origin;

        /// <summary>
        /// A null origin makes every GET request fall into the early return in handleGETRequest, so
        /// nothing is ever answered.
        /// </summary>
        public MyHttpServer(int port, string origin)
            : base(port)
        { this.origin = origin; }

        public override void handleGETRequest(HttpProcessor p)
        {
            // Only the part before '?' is logged, so the query values, including DBPassword and
            // HotelPwd, are not printed.
            Console.WriteLine("request: {0}", p.http_url.Split('?')[0]);
            //其他网页拿不到身份证和房卡数据，也不能制卡、清卡：不回答
            if (origin == null || p.http_referer == null || !p.http_referer.StartsWith(origin.TrimEnd('/') + "/"))
            {
                // Returns before writeSuccess, so no status line or body is written for a rejected
                // request.
                return;
            }
            string[] parameterArr = p.http_url.Split('?');
            string[] itemArr = parameterArr[1].Split('&');
            // The success header goes out before any parameter is read or any device is called. A
            // request with an unknown type or model therefore gets a success response with an
            // empty body.
            p.writeSuccess();
            Dictionary<string, Object> newParameterArr = new Dictionary<string, Object>();
            // Keys are not URL-decoded. A repeated key keeps its last value, and a key without '='
            // maps to an empty string.
            foreach (string item in itemArr)
            {
                string[] param = item.Split('=');
                // Only the text between the first and second '=' is kept. For example, "a=x=y"
                // yields "x". UrlDecode also turns '+' into a space.
                newParameterArr[param[0]] = param.Length > 1 ? HttpUtility.UrlDecode(param[1]) : "";
            }

            // The "type" key must be present, because the dictionary indexer throws for a missing
            // key. Values other than "IDC" and "LOCK" fall through both branches and write
            // nothing.
            if (newParameterArr["type"].ToString() == "IDC")
            {
                // The IDCtype checks are separate ifs with distinct exact strings, so at most one
                // reader runs. A value that matches none writes no body.
                if (newParameterArr["IDCtype"].ToString().Trim() == "JL_IDR210")
                {
                    ReadIDCard_JL r = new ReadIDCard_JL();
                    DataResult dr = r.Readout();
                    // The JSON is wrapped as a call to IDCBACK, so the page can load the response
                    // as a script and receive the reader's DataResult.
                    p.outputStream.WriteLine("IDCBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr) + ")");
                }
                if (newParameterArr["IDCtype"].ToString().Trim() == "XZX_F200")
                {
                    ReadIDCard_XZX r = new ReadIDCard_XZX();
                    DataResult dr = r.Readout();
                    p.outputStream.WriteLine("IDCBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr) + ")");
                }

                if (newParameterArr["IDCtype"].ToString().Trim() == "HS_100UA")
                {
                    ReadIDCard_HS r = new ReadIDCard_HS();
                    DataResult dr = r.Readout();
                    p.outputStream.WriteLine("IDCBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr) + ")");
                }
            }

            if (newParameterArr["type"].ToString() == "LOCK")
            {
                // Every one of these keys must be present in a LOCK request, or the indexer throws
                // before any lock class runs. Path, DBServer and Lift are upper-cased; the other
                // values are only trimmed.
                CardInfo_Lock lockInfo = new CardInfo_Lock();
                lockInfo.Path = newParameterArr["Path"].ToString().Trim().ToUpper();
                lockInfo.Port = newParameterArr["Port"].ToString().Trim();
                lockInfo.CoID = newParameterArr["CoID"].ToString().Trim();
                lockInfo.Soft = newParameterArr["Soft"].ToString().Trim();
                lockInfo.Version = newParameterArr["Version"].ToString().Trim();
                lockInfo.HotelPwd = newParameterArr["HotelPwd"].ToString().Trim();
                lockInfo.ReaderType = newParameterArr["ReaderType"].ToString().Trim();
                lockInfo.Server = newParameterArr["DBServer"].ToString().Trim().ToUpper();
                lockInfo.Username = newParameterArr["DBUsername"].ToString().Trim();
                lockInfo.Password = newParameterArr["DBPassword"].ToString().Trim();
                lockInfo.Debug = newParameterArr["Debug"].ToString().Trim();
                lockInfo.RoomNO = newParameterArr["RoomNO"].ToString().Trim();
                lockInfo.Hall = newParameterArr["Hall"].ToString().Trim();
                lockInfo.FloorNO = newParameterArr["FloorNO"].ToString().Trim();
                lockInfo.Lift = newParameterArr["Lift"].ToString().Trim().ToUpper();
                lockInfo.BeginTime = newParameterArr["BeginTime"].ToString().Trim();
                lockInfo.EndTime = newParameterArr["EndTime"].ToString().Trim();
                lockInfo.Newflag = newParameterArr["Newflag"].ToString().Trim();
                lockInfo.Breakfast = newParameterArr["Breakfast"].ToString().Trim();
                lockInfo.OpenTag = newParameterArr["OpenTag"].ToString().Trim();

                // Locktype is compared exactly and case-sensitively after trimming. Names that
                // share a prefix, such as "Btlock57L" and "Btlock57L_DB", do not overlap, so at
                // most one lock class runs per request.
                if (newParameterArr["Locktype"].ToString().Trim() == "Adel_FH335")
                {
                    Lock_Adel_FH335 l = new Lock_Adel_FH335();
                    DataResult dr1= l.Operation(lockInfo);
                    // Each lock branch sends the same CardInfo_Lock to its class's Operation and
                    // wraps the returned DataResult in LOCKBACK(...), mirroring the IDCBACK
                    // format.
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "Adel_V75")
                {
                    Lock_Adel_V75 l = new Lock_Adel_V75();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "Aierj_proUSB_V9")
                {
                    Lock_Aierj_proUSB_V9 l = new Lock_Aierj_proUSB_V9();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "BaLing_V10")
                {
                    Lock_BaLing_V10 l = new Lock_BaLing_V10();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "BenZhi_V10")
                {
                    Lock_BenZhi_V10 l = new Lock_BenZhi_V10();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "Btlock57L")
                {
                    Lock_Btlock57L l = new Lock_Btlock57L();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "Btlock57L_DB")
                {
                    Lock_Btlock57L_DB l = new Lock_Btlock57L_DB();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "HLG_V8")
                {
                    Lock_HLG_V8 l = new Lock_HLG_V8();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "HongZhiAn")
                {
                    Lock_HongZhiAn l = new Lock_HongZhiAn();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "JinWei_V98")
                {
                    Lock_JinWei_V98 l = new Lock_JinWei_V98();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "KeXing_200601")
                {
                    Lock_KeXing_200601 l = new Lock_KeXing_200601();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "OuBiTe_V1")
                {
                    Lock_OuBiTe_V1 l = new Lock_OuBiTe_V1();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "proUSB_V9")
                {
                    Lock_proUSB_V9 l = new Lock_proUSB_V9();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "TongChuang_V36")
                {
                    Lock_TongChuang_V36 l = new Lock_TongChuang_V36();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
                if (newParameterArr["Locktype"].ToString().Trim() == "YangGe_V33")
                {
                    Lock_YangGe_V33 l = new Lock_YangGe_V33();
                    DataResult dr1 = l.Operation(lockInfo);
                    p.outputStream.WriteLine("LOCKBACK(" + JsonTool.ObjectToJsonWithJsonNet(dr1) + ")");
                }
            }
        }

        /// <summary>
        /// Only the URL is logged. Nothing is read from inputData and no response is written.
        /// </summary>
        public override void handlePOSTRequest(HttpProcessor p, StreamReader inputData)
        {
            Console.WriteLine("POST request: {0}", p.http_url);
        }
    }
}
