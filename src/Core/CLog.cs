/*
 * Pairs an error code with a message in an object that cannot be changed after creation; App keeps
 * these in its log list.
 */
namespace CyveTra.Core
{
    public class CLog 
    {
        private ErrorCode _code;
        private string _msg;

        public ErrorCode Code
        {
            get { return _code; }
        }

        public string Message
        {
            get { return _msg; }
        }

        public CLog(ErrorCode code, string msg) {
            _code = code;
            _msg = msg;
        }
    }
}
