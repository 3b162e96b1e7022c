using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// AdminPage.xaml 的交互逻辑
    /// </summary>
    public partial class AdminPage : System.Windows.Controls.Page
    {
        private MahApps.Metro.Controls.MetroWindow m_metoWindow;
        private string matrixAdminCode;
        private string rs232AdminCode;

        [MethodImpl(MethodImplOptions.NoInlining)] 
        public AdminPage(MahApps.Metro.Controls.MetroWindow mw)
        {
            //密码
            this.matrixAdminCode = "8888";
            this.rs232AdminCode = "6666";
            InitializeComponent();
            this.m_metoWindow = mw;
            ViewModel.MainViewInfo.metoWindow = mw;
            this.tips.Visibility = Visibility.Hidden;
            if (ViewModel.MainViewInfo.IsAdmin)
            {
                this.ordinary.IsChecked = false;
                this.admin.IsChecked = true;
            }
            else
            {
                this.ordinary.IsChecked = true;
                this.admin.IsChecked = false;
            }

        }

        void SetUp(object sender, RoutedEventArgs e)
        {
            if (this.ordinary.IsChecked==true)
            {
                ViewModel.MainViewInfo.IsAdmin = false;
                this.m_metoWindow.Close();
                return;
            }
            if (this.code.Password == this.matrixAdminCode)
            { 
                ViewModel.MainViewInfo.mainWindow.LeftOtherChack(false);
                ViewModel.MainViewInfo.IsAdmin = true;
                this.m_metoWindow.Close();
                return;
            }
            if (this.code.Password == this.rs232AdminCode)
            {
                ViewModel.MainViewInfo.mainWindow.LeftOtherChack(true);
                ViewModel.MainViewInfo.IsAdmin = true;
                this.m_metoWindow.Close();
                return;
            }
            this.tips.Visibility = Visibility.Visible;
        }

        void Cancal(object sender, RoutedEventArgs e)
        {
            this.m_metoWindow.Close();
        }

        void PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (tips.Visibility == Visibility.Visible)
            { 
                if(this.code.Password.Length <= 0)
                    this.tips.Visibility = Visibility.Hidden;
            }
           
        }

        void Ordinary(object sender, RoutedEventArgs e)
        {
            if (this.ordinary.IsChecked==true)
            {
                this.code_show.Visibility = Visibility.Hidden;
                if (this.tips.Visibility == Visibility.Visible)
                {
                    this.tips.Visibility = Visibility.Hidden;
                }
            }
        }

        void Admin(object sender, RoutedEventArgs e)
        {
            if (this.admin.IsChecked==true)
            {
                this.code_show.Visibility = Visibility.Visible;
            }
        }
    }
}
