/*
 * Drives a CA310 color meter through the CA200SRVRLib COM interfaces and presents it as an
 * IColorMeter. StartConnect_Meter auto-connects once, caches the first meter with its single probe
 * and memory, then runs a setup that ends in one measurement. CloseConnect_Meter only turns remote
 * mode off. Two flags share the state: uPowerStatus marks that the cached connection objects
 * exist, and m_useCa310 marks that remote mode is on and readings may be taken.
 */
using CA200SRVRLib;
using System;
using System.Xml.Serialization;
using Wpf_VideoWall.Color_Analyzer.Color_Adjust;
using Wpf_VideoWall.Helper;

using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;
 

namespace Wpf_VideoWall.Color_Analyzer.CA310
{
    public class Meter_CA310 : IColorMeter
    {

        ICa200 myIca200 = null;
        ICas myIcas = null;
        ICa myICa = null;
        IProbe myIprobe = null;
        IMemory myIMemory = null;
        public bool uPowerStatus;
        bool m_useCa310;

        public Meter_CA310()
        {
            myIca200 = new Ca200Class();
        }


        /// <summary>
        /// There are three paths. The first call auto-connects and caches the objects. After a
        /// PowerDown, uPowerStatus is still true, so the call only turns remote mode back on. When
        /// remote mode is already on, it goes straight to setup. A failure in setup turns remote
        /// mode off again, so GetMeterMeasure_Data then returns null.
        /// </summary>
        bool ControlPower()
        {
            if (!uPowerStatus)
            {
                try
                {

                    myIca200.AutoConnect();
                }
                catch
                {
                    String showmsg = "Please check CA310 !!";
                    if (MainViewInfo.SoftLanguage == 1)
                        showmsg = "CA310을 확인해 주세요 !!";
                    else if (MainViewInfo.SoftLanguage == 2)
                        showmsg = "Veuillez vérifier le modèle CA310 !!";

                    new MessageHelper().TipMessage(showmsg);

                    return (false);
                }


                uPowerStatus = true;
                m_useCa310 = true;

                // Only meter number 1 is taken from the collection; its probe and memory serve
                // every later call.
                myIcas = myIca200.Cas;
                myICa = myIcas.get_ItemOfNumber(1);
                myIprobe = myICa.SingleProbe;
                myIMemory = myICa.Memory;
            }
            else if (m_useCa310 == false)
            {
                try
                {
                    myICa.RemoteMode = 1;
                    uPowerStatus = true;
                    m_useCa310 = true;
                }
                catch
                {
                    return (false);
                }
            }
            try
            {
                init_ColorMeter();
                return (true);
            }
            catch
            {
                myICa.RemoteMode = 0;
                m_useCa310 = false;
                return (false);
            }
        }

        bool PowerDown()
        {

            try
            {
                if (m_useCa310)
                {
                    myICa.RemoteMode = 0;
                    m_useCa310 = false;
                    // uPowerStatus stays true so the next connect reuses the cached objects
                    // instead of calling AutoConnect again.
                    uPowerStatus = true;

                    return (true);
                }
            }
            catch
            {
                String showmsg = "Please check CA310 !!";
                if (MainViewInfo.SoftLanguage == 1)
                    showmsg = "CA310을 확인해 주세요 !!";

                new MessageHelper().TipMessage(showmsg);
                return (false);
            }

            // Reached when remote mode was already off: returns false with no message.
            return (false);

        }

        ColorMeasureData getColor_measure()
        {
            Single lv = 0;
            Single sx = 0, sy = 0;
            int displayAvg = 1;

            myICa.Measure(displayAvg);
            sx = myIprobe.sx;
            sy = myIprobe.sy;
            lv = myIprobe.Lv;


            return new ColorMeasureData() { Lv = lv, sx = sx, sy = sy };
        }

        /// <summary>
        /// Does its work only in remote mode. Any exception here propagates to ControlPower, which
        /// turns remote mode off. The result of the closing measurement is discarded.
        /// </summary>
        void init_ColorMeter()
        {
            if (m_useCa310)
            {

                myIMemory.ChannelNO = 90;
                System.Threading.Thread.Sleep(100);

                myICa.SetAnalogRange(2.5f, 2.5f);

                if (myICa.DisplayMode != 0)
                {
                    myICa.DisplayMode = 0;
                }
                myIMemory.SetChannelID("A");

                if (myIMemory.ChannelID != "Ch. 1")
                    myIMemory.SetChannelID("Ch. 1");

                getColor_measure();
                return;
            }
        }
        #region==========IColorMeter Override==========

        public bool StartConnect_Meter()
        {
            return ControlPower();
        }

        public bool CloseConnect_Meter()
        {
            return PowerDown();
        }

        public ColorMeasureData GetMeterMeasure_Data()
        {

            if (m_useCa310)
            {
                return getColor_measure();
            }
            return null;
        }

        public bool GetMeter_Connect()
        {
            return m_useCa310;
        }


        #endregion




    }
}
