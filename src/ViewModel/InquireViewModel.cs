/*
 * Holds fixed, per-language label lists of two kinds, a two-entry control list and a six-entry
 * inquiry list. It hands out one of them according to a list type and the language number in
 * MainViewInfo.SoftLanguage. All eight lists are built once in the constructor, and GetInquireList
 * only chooses among them. It returns the stored list itself, so a caller that changes the
 * returned list also changes what later calls return.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.ViewModel
{
    public class InquireViewModel
    {
        private List<string> listCN_Control;
        private List<string> listCN_Inquire;
        private List<string> listTW_Control;
        private List<string> listTW_Inquire;
        private List<string> listEN_Control;
        private List<string> listEN_Inquire;
        private List<string> listJA_Control;
        private List<string> listJA_Inquire;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetInquireList(int type)
        {
            // Type 0 selects a control list and type 1 an inquiry list. Any other type skips the
            // switch and returns null, so callers must handle null.
            switch (type)
            {
                case 0:
                    // The language checks run in this order: 1 gives the EN list, a value equal to
                    // SoftLanguage.ZH_HANT gives the TW list, 3 gives the JA list, and a value
                    // matching none of them falls through to the CN list. For example,
                    // SoftLanguage 3 with type 0 returns listJA_Control.
                    if (MainViewInfo.SoftLanguage == 1)
                    {
                        return listEN_Control;
                    }
                    if (MainViewInfo.SoftLanguage == SoftLanguage.ZH_HANT)
                    {
                        return listTW_Control;
                    }
                    if (MainViewInfo.SoftLanguage == 3)
                    {
                        return listJA_Control;
                    }
                    return listCN_Control;
                // Uses the same language order as case 0, applied to the six-entry inquiry lists.
                // For example, SoftLanguage 1 with type 1 returns listEN_Inquire.
                case 1:
                    if (MainViewInfo.SoftLanguage == 1)
                    {
                        return listEN_Inquire;
                    }
                    if (MainViewInfo.SoftLanguage == SoftLanguage.ZH_HANT)
                    {
                        return listTW_Inquire;
                    }
                    if (MainViewInfo.SoftLanguage == 3)
                    {
                        return listJA_Inquire;
                    }
                    return listCN_Inquire;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public InquireViewModel()
        {
            // Each inquiry list begins with the same two entries as the control list for its
            // language and adds four more, so an index from the first two entries points to the
            // same item in both lists. Entries 4 and 5 (volume, mute: keys 4 and 5 of
            // InquireSet.Seach_Click) carry the labels of InquireSet's query table in the list's
            // language.
            listCN_Control = new List<string>
            {
				Strings.DecryptString(4302),
				Strings.DecryptString(4318)
            };
            listCN_Inquire = new List<string>
            {
                Strings.DecryptString(4302),
                Strings.DecryptString(4318),
                Strings.DecryptString(4334),
                Strings.DecryptString(4346),
                "音量状态查询",
                "静音状态查询"
            };
            listTW_Control = new List<string>
            {
				Strings.DecryptString(4358),
				Strings.DecryptString(4374)
            };
            listTW_Inquire = new List<string>
            {
				Strings.DecryptString(4358),
				Strings.DecryptString(4374),
				Strings.DecryptString(4390),
				Strings.DecryptString(4402),
				"音量狀態查詢",
				"靜音狀態查詢"
            };
            // Every control list has two entries and every inquiry list has six. An index chosen
            // against one language's list therefore stays in range after SoftLanguage changes and
            // a caller fetches another language's list of the same type.
            listEN_Control = new List<string>
            {
                Strings.DecryptString(4414),
                Strings.DecryptString(4464)
            };
            listEN_Inquire = new List<string>
            {
			    Strings.DecryptString(4414),
				Strings.DecryptString(4464),
				Strings.DecryptString(4508),
				Strings.DecryptString(4534),
				"Volume query",
				"Mute query"
            };
            listJA_Control = new List<string>
            {
				Strings.DecryptString(4562),
				Strings.DecryptString(4578)
            };
            listJA_Inquire = new List<string>
            {
				Strings.DecryptString(4562),
				Strings.DecryptString(4578),
				Strings.DecryptString(4608),
				Strings.DecryptString(4626),
				"Volume query",
				"Mute query"
            };
        }
    }
}
