/*
 * Checks connectivity by opening a stream to the InternetCheckAddress app setting and closing it
 * at once. Any exception, including one from a missing setting, means false, and NotAvailable
 * negates the result.
 */
using AttendProLite;
using System.Net;

namespace AttendProLite.Services{
    class InternetConnection
    {
        public bool  Available()
        {
            try
            {
                using (WebClient client = new WebClient())
                using (client.OpenRead(System.Configuration.ConfigurationManager.AppSettings["InternetCheckAddress"]))
                    return true;
            }
            catch
            {
                return false;
            }
        }

        public bool NotAvailable()
        {
            return !Available();
        }
    }
}
