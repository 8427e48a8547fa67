namespace MNF_Common
{
    /// <summary>
    /// The login server's packets: a packet's id is the value of its ENUM_CS_ entry, and its body the
    /// PACK_ class of the same name.
    /// </summary>
    public class LoginMessageDefine
    {
        public enum ENUM_CS_
        {
            CS_REGIST,
            CS_LOGIN
        }

        public class PACK_CS_REGIST
        {
            public string id;
            public string pwd;
        }

        public class PACK_CS_LOGIN
        {
            public string id;
            public string pwd;
        }
    }
}
