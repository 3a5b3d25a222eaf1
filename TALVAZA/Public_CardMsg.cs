/*
 * Plain holder for identity card fields that each reader class fills and Readout flattens.
 */
namespace TALVAZA
{
    public class Public_CardMsg
    {
        public string Name;
        public string Sex;
        public string CardID;
        public string Nationality;
        public string Birthday;
        public string Address;
        public string PhotoDirectory;
    }
}
