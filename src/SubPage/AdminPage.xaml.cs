using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// AdminPage.xaml 的交互逻辑
    /// </summary>
    public class AdminPage : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
    {
        private MahApps.Metro.Controls.MetroWindow m_metoWindow;
        private string matrixAdminCode;
        private string rs232AdminCode;

        internal System.Windows.Controls.RadioButton ordinary;
        internal System.Windows.Controls.RadioButton admin;
        internal System.Windows.Controls.StackPanel code_show;
        internal System.Windows.Controls.PasswordBox code;
        internal System.Windows.Controls.TextBlock tips;
        internal System.Windows.Controls.Button ok;
        internal System.Windows.Controls.Button cancel;
        private bool _contentLoaded;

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
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.8.1.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VideoWallControl;component/subpage/adminpage.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.8.1.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ordinary = ((System.Windows.Controls.RadioButton)(target));
            this.ordinary.Checked += new System.Windows.RoutedEventHandler(this.Ordinary);
            return;
            case 2:
            this.admin = ((System.Windows.Controls.RadioButton)(target));
            this.admin.Checked += new System.Windows.RoutedEventHandler(this.Admin);
            return;
            case 3:
            this.code_show = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 4:
            this.code = ((System.Windows.Controls.PasswordBox)(target));
            this.code.KeyDown += new System.Windows.Input.KeyEventHandler(this.PreviewKeyDown);
            return;
            case 5:
            this.tips = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.ok = ((System.Windows.Controls.Button)(target));
            this.ok.Click += new System.Windows.RoutedEventHandler(this.SetUp);
            return;
            case 7:
            this.cancel = ((System.Windows.Controls.Button)(target));
            this.cancel.Click += new System.Windows.RoutedEventHandler(this.Cancal);
            return;
            }
            this._contentLoaded = true;
        }
    }
}
