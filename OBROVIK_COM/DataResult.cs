namespace OBROVIK_COM
{
    /// <summary>
    /// 返回给网页的结果：resultData 为数据（字典或 CardInfo_Lock），resultDesc 为说明，resultStauts 为状态码
    /// </summary>
    public class DataResult
    {
        public object resultData;
        public string resultDesc;
        public int resultStauts;
    }
}
