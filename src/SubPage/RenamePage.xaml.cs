using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// RenamePage.xaml 的交互逻辑
    /// </summary>
    public class RenamePage : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
    {
        private ViewModel.MainViewModel m_mainVm;
        private ObservableCollection<string> m_con;

        internal System.Windows.Controls.ComboBox screenBox;
        internal System.Windows.Controls.TextBox set_text;
        internal System.Windows.Controls.Button ok;
        private bool _contentLoaded;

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
            this.m_mainVm.ScreenList = this.m_con;
            this.screenBox.SelectedIndex = index;
            new ViewModel.GridViewModel().SetSaveScreenList(this.m_con);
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
            System.Uri resourceLocater = new System.Uri("/VideoWallControl;component/subpage/renamepage.xaml", System.UriKind.Relative);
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
            this.screenBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 2:
            this.set_text = ((System.Windows.Controls.TextBox)(target));
            return;
            case 3:
            this.ok = ((System.Windows.Controls.Button)(target));
            this.ok.Click += new System.Windows.RoutedEventHandler(this.Ok);
            return;
            }
            this._contentLoaded = true;
        }
    }
}
