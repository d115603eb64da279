/*
 * Holds UnreadMessages, a static count that starts at zero.
 */
namespace ChatSystem
{
    public class ChatSystemMain
    {
        public static int UnreadMessages = 0;
    }
}
