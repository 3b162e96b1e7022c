/*
 * Stores a window handle in an XML file under the application's base directory and sends a
 * copy-data message to a window. SetIntPtr writes the handle as text. SendMessage reads it back
 * and messages the handle passed in, or the stored one when the passed handle is zero. Both paths
 * first create the directory and a file holding "0" if the file is missing, so a read before any
 * SetIntPtr yields a zero handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace Wpf_VideoWall.Helper
{
    public class WPFNoSecond
    {
        /// <summary>
        /// Sent as the message id, with a CopyDataStruct passed as lParam.
        /// </summary>
        public const int NoSecond_DATA = 74; //CopyData的DATA ID

        //自定义的跨程序传输结构类
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        private static string MyDir;
        private static string FileName; //模拟线程锁的文件名称及后台创建目录

        static WPFNoSecond()
        {
            MyDir = AppDomain.CurrentDomain.BaseDirectory + @"\WPFNoSecond";
            FileName = @"\" + "WPFNoSecond.xml";
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref CopyDataStruct lParam);


        public static void SendMessage(IntPtr thisIntPtr)
        {
            var savedIntPtr = new IntPtr(ReadStoredHandle());
            // Nothing is sent when neither the passed handle nor the stored handle is set.
            if (savedIntPtr == IntPtr.Zero && thisIntPtr == IntPtr.Zero)
            {
                return;
            }
            CopyDataStruct data = new CopyDataStruct();
            data.dwData = IntPtr.Zero;
            data.lpData = "It is running";
            data.cbData = 4;

            // A non-zero passed handle takes precedence over the stored one.
            SendMessage(thisIntPtr.ToInt32() == 0 ? savedIntPtr : thisIntPtr, NoSecond_DATA, 0, ref data);
         }

        private static void CreateWaitFileDir()
        {
            try
            {
                if (!File.Exists(MyDir + FileName))
                {
                    if (!Directory.Exists(MyDir))
                    {
                        Directory.CreateDirectory(MyDir);
                    }

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "gb2312", ""));
                    XmlElement ele = xmlDoc.CreateElement("IntPtr");
                    // The initial "0" makes ReadStoredHandle return zero until SetIntPtr stores a
                    // real handle.
                    ele.InnerText = "0";
                    xmlDoc.AppendChild(ele);
                    xmlDoc.Save(MyDir + FileName);
                }

             }
            catch (Exception)
            {
                // Rethrown, so the real cause shows instead of the load's file-not-found.
                throw;
            }
        }

        private static int ReadStoredHandle()
        {
            CreateWaitFileDir();
            // The root text must parse as an Int32, or Convert.ToInt32 throws.
            return Convert.ToInt32(XDocument.Load(MyDir + FileName).Root.Value);
        }

        public static void SetIntPtr(string intPtr)
        {
            CreateWaitFileDir();
            var xmlDoc = XDocument.Load(MyDir + FileName);
            // The value is written as given, with no check that it is a number.
            xmlDoc.Root.Value = intPtr;
            xmlDoc.Save(MyDir + FileName);
        }
    }
}
