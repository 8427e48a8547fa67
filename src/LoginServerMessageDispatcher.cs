/*
 * Turns client register and login packets into DB requests. Each handler copies the id and pwd
 * into a DB payload and pairs that payload with the session that sent it. It then queues the pair
 * through TcpHelper under a MSG_ID code and returns 0 straight away.
 */
using MNF;
using MNF_Common;

public class LoginServerMessageDispatcher : DefaultDispatchHelper<LoginServerSession, LoginMessageDefine, LoginMessageDefine.ENUM_CS_>
{
    private int onCS_REGIST( LoginServerSession session, object message )
    {
        LoginMessageDefine.PACK_CS_REGIST recvMessage = (LoginMessageDefine.PACK_CS_REGIST)message;
        DBRegist regist = new DBRegist();
        regist.ID = recvMessage.id;
        regist.PWD = recvMessage.pwd;

        CustomMessage customMsg = new CustomMessage();
        customMsg.session = session;
        customMsg.messageData = regist;

        // The session goes with the payload so the DB message handler can reach the requesting
        // client. The handler does not wait for a DB result.
        TcpHelper.Instance.RequestDBMessage<CustomMessage>((int)MSG_ID.TEST_REGIST, customMsg);

        return 0;
    }

    private int onCS_LOGIN(LoginServerSession session, object message)
    {
        LoginMessageDefine.PACK_CS_LOGIN recvMessage = (LoginMessageDefine.PACK_CS_LOGIN)message;
        DBLogin login = new DBLogin();
        login.ID = recvMessage.id;
        login.PWD = recvMessage.pwd;

        CustomMessage customMsg = new CustomMessage();
        customMsg.session = session;
        customMsg.messageData = login;

        // This differs from registration only in the payload type and the TEST_LOGIN code.
        TcpHelper.Instance.RequestDBMessage<CustomMessage>((int)MSG_ID.TEST_LOGIN, customMsg);

        return 0;
    }
}
