/*
 * Holds one log line's text and its time string for display in a list.
 */
namespace MideRa.ViewModel
{
    class LogTextItem
    {
        public string logText { get; set; }
        public string time { get; set; }

        public LogTextItem(string _logText, string _time)
        {
            logText = _logText;
            time = _time;
        }

    }
}
