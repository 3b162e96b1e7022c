/*
 * Appends exception details to a daily text file under the user's application data folder. A
 * static ReaderWriterLockSlim shared by all callers lets only one thread append at a time.
 */
using System;
using System.IO;
using System.Threading;

namespace Wpf_VideoWall.Helper
{
    public class UtilsHelper
    {
        //读写锁，当资源处于写入模式时，其他线程写入需要等待本次写入结束之后才能继续写入  
        private static readonly ReaderWriterLockSlim _rwl = new ReaderWriterLockSlim();
        private static string LogFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\VideoWallControl5.0\\LocalAudit.ini";
        public static void LogWrite(Exception ex)
        {
            //写锁  
            //1.获得一个写入锁生请求。在它保留写入锁的时候，没有其他线程可以进入读取或写入模式。  
            if (!Directory.Exists(LogFolder))
            {
                // LogFolder is used as a directory here and below, and is created on first use.
                Directory.CreateDirectory(LogFolder);
            }
            DateTime now = DateTime.Now;
            // One file per day in that folder, named yyyyMMdd.
            String path = LogFolder + "\\" + now.Year.ToString() + now.Month.ToString("00") + now.Day.ToString("00")+".txt";

            // Each entry starts on a new line with the local time, then the message, the inner
            // exception text (empty when there is none) and the stack trace.
            string logContext = "\r\n" + DateTime.Now.ToString() + System.Text.RegularExpressions.Regex.Unescape("\uF1CD") + ex.Message
                + System.Text.RegularExpressions.Regex.Unescape("\uF1CD") + ex.InnerException?.ToString() +
                System.Text.RegularExpressions.Regex.Unescape("\uF1CD") + ex.StackTrace
                + System.Text.RegularExpressions.Regex.Unescape("\uF1CF");
            // Only the append is locked; the folder check and creation run outside the lock.
            try
            {
                _rwl.EnterWriteLock();
                File.AppendAllText(path, logContext);

            }
            finally
            {
                _rwl.ExitWriteLock();
            }
        }
    }
   
}
