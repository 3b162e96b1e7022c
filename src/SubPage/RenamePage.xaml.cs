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
        private ObservableCollection<string> m_con;

        [MethodImpl(MethodImplOptions.NoInlining)] 
        public RenamePage(MahApps.Metro.Controls.MetroWindow mw)
        {
            this.m_con = new ObservableCollection<string>();
            InitializeComponent();
            ViewModel.MainViewInfo.metoWindow = mw;
            this.m_mainVm = ViewModel.MainViewModel.GetViewModel();
            this.DataContext = this.m_mainVm;
            this.m_con = this.m_mainVm.ScreenList;
            this.screenBox.SelectedIndex = 0;
        }
        void Ok(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.set_text.Text))
            {
                return;
            }
            int index = this.m_con.IndexOf(this.screenBox.Text);
            if (index < 0)
            {
                return;
            }
            this.m_con[index] = this.set_text.Text;
            this.m_mainVm.ScreenList = new ObservableCollection<string>(this.m_con);
            this.screenBox.SelectedIndex = index;
            new ViewModel.GridViewModel().SetSaveScreenList(this.m_con);
        }
    }
}
