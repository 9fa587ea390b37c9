// Stand-in for Helpshift.HelpshiftSdk (the support-chat SDK): shows nothing, has no unread messages.
using System;
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        static readonly HelpshiftSdk s_instance = new HelpshiftSdk();

        public static HelpshiftSdk getInstance() { return s_instance; }

        // No support service here: no count is ever reported back.
        public void requestUnreadMessagesCount(bool isRemote) { }

        public void showFAQs(Dictionary<string, object> configMap)
        {
            Console.WriteLine("[Helpshift] showFAQs: no support service on this host");
        }
    }
}
