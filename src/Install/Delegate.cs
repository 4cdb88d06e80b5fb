/*
 * Declares a callback that carries message text and a finished flag.
 */
namespace webSetup.Install
{
	public delegate void PostMsgEventHandler(string strMsg, bool boolFinish);
}
