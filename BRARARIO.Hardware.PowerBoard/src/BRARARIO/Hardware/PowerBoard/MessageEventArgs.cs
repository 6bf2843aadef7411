/*
 * Event data carrying a single text message for event handlers.
 */
namespace BRARARIO.Hardware.PowerBoard
{
    public class MessageEventArgs : System.EventArgs
    {
        public MessageEventArgs(string messageText)
        {
            Message = messageText;
        }

        public string Message;
    }
}
