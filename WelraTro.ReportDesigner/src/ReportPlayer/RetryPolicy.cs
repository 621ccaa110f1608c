/*
 * Runs a delegate again after COM exceptions, blocking the thread between tries. Any other
 * exception ends it at once.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WelraTro.ReportPlayer
{
    public static class RetryPolicy
    {
        public static void RetryOnComException(MethodInvoker invoker, int tries = 5, int delayBetweenTries = 200)
        {
            for (var i = 0; i < tries; i++)
            {
                try
                {
                    invoker();
                    break;
                }
                catch (COMException)
                {
                    // With the defaults, the call gets 5 tries and 4 waits of 200 ms each; the
                    // last COMException is rethrown. If tries is 0, the delegate is never called.
                    if (i == tries - 1) throw;
                    Task.Delay(delayBetweenTries).Wait();
                }
            }
        }
    }
}
