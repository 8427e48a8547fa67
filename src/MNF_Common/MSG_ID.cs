namespace MNF_Common
{
    /// <summary>
    /// Ids of the DB jobs the login server queues.
    /// </summary>
    public enum MSG_ID
    {
        TEST_REGIST,
        TEST_LOGIN
    }
}
