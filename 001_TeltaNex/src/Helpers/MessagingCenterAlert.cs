/*
 * Carries an alert's title, message and cancel text, plus a callback to run once it completes.
 */
using System;

namespace TeltaNex.Helpers
{
    public class MessagingCenterAlert
    {
        public static void Init()
        {
            var x = System.DateTime.UtcNow;
        }

        public String Title { get; set; }
        public String Message { get; set; }
        public String Cancel { get; set; }

        public Action OnCompleted { get; set; }
    }
}
