/*
 * Turns any object into a JSON string with Json.NET default settings.
 */
using Newtonsoft.Json;

namespace OBROVIK_COM
{
    public class JsonTool
    {
        //对象转JSON字符串
        public static string ObjectToJsonWithJsonNet(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
