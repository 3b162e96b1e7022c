using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// RenamePage.xaml 的交互逻辑
    /// </summary>
    public partial class RenamePage : System.Windows.Controls.Page
    {
        private ViewModel.MainViewModel m_mainVm;
        private ObservableCollection<string> m_screenNames;

        [MethodImpl(MethodImplOptions.NoInlining)] 
        public RenamePage(MahApps.Metro.Controls.MetroWindow mw)
        {
            this.m_screenNames = new ObservableCollection<string>();
            InitializeComponent();
            ViewModel.MainViewInfo.metoWindow = mw;
            this.m_mainVm = ViewModel.MainViewModel.GetViewModel();
            this.DataContext = this.m_mainVm;
            this.m_screenNames = this.m_mainVm.ScreenList;
            this.screenBox.SelectedIndex = 0;
        }
        void Ok(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.set_text.Text))
            {
                return;
            }
            int index = this.m_screenNames.IndexOf(this.screenBox.Text);
            if (index < 0)
            {
                return;
            }
            this.m_screenNames[index] = this.set_text.Text;
            this.m_mainVm.ScreenList = new ObservableCollection<string>(this.m_screenNames);
            this.screenBox.SelectedIndex = index;
            new ViewModel.GridViewModel().SetSaveScreenList(this.m_screenNames);
        }
    }
}
