using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// MatrixSet.xaml 的交互逻辑
    /// </summary>
    public class MatrixSet : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
    {
        private ViewModel.MatrixViewModel m_matrixvmd;

        internal System.Windows.Controls.ComboBox m_type;
        internal System.Windows.Controls.Button add;
        internal System.Windows.Controls.ComboBox matrix_id;
        internal System.Windows.Controls.Button matrix_view;
        internal System.Windows.Controls.TextBox matrix_addr;
        internal System.Windows.Controls.TextBox matrix_channel;
        internal System.Windows.Controls.TextBlock matrix_info;
        internal System.Windows.Controls.Primitives.Popup Pop;
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)] 
        public MatrixSet(MahApps.Metro.Controls.MetroWindow mw)
        {
            InitializeComponent();
            ViewModel.MainViewInfo.metoWindow = mw;
            this.m_matrixvmd = new ViewModel.MatrixViewModel();
            this.DataContext = this.m_matrixvmd;
            if (ViewModel.MainViewInfo.IsAdmin)
            {
                this.add.Visibility = Visibility.Visible;
            }
            else
            {
                this.add.Visibility = Visibility.Hidden;
            }
        }

        void NumberInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]");
            e.Handled = re.IsMatch(e.Text);
        }

        void MatrixAddClickEvent(object sender, RoutedEventArgs e)
        {
            MahApps.Metro.Controls.MetroWindow metro = new Model.MetroWindowBase().GetMetro();
            metro.Title = this.add.Content.ToString();
            metro.Width = 800;
            metro.Height = 480;
            Matrix.ProtocolAddPage addPage = new Matrix.ProtocolAddPage(metro);
            addPage.InitViewModel(this.m_matrixvmd);
            metro.Content = addPage;
            metro.ShowDialog();
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            var matrix = ViewModel.MainViewInfo.MatrixModel;
            if (matrix == null)
            {
                this.m_type.SelectedIndex = 0;
                this.matrix_id.SelectedIndex = 0;
                this.matrix_channel.Text = "";
                this.matrix_addr.Text = "";
            }
            else
            {
                this.m_matrixvmd.MatrixTypeSelect = matrix.MatrixType;
                this.m_matrixvmd.MatrixAddr = matrix.MatrixIdAddr.ToString();
                this.m_matrixvmd.MatrixChannel = matrix.MatrixChannel.ToString();
            }
        }

        void ViewMatrix(object sender, RoutedEventArgs e)
        {
            this.Pop.IsOpen = true;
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
            System.Uri resourceLocater = new System.Uri("/VideoWallControl;component/subpage/matrixset.xaml", System.UriKind.Relative);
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
            ((MatrixSet)(target)).Loaded += new System.Windows.RoutedEventHandler(this.PageLoaded);
            return;
            case 2:
            this.m_type = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 3:
            this.add = ((System.Windows.Controls.Button)(target));
            this.add.Click += new System.Windows.RoutedEventHandler(this.MatrixAddClickEvent);
            return;
            case 4:
            this.matrix_id = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 5:
            this.matrix_view = ((System.Windows.Controls.Button)(target));
            this.matrix_view.Click += new System.Windows.RoutedEventHandler(this.ViewMatrix);
            return;
            case 6:
            this.matrix_addr = ((System.Windows.Controls.TextBox)(target));
            this.matrix_addr.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.NumberInput);
            return;
            case 7:
            this.matrix_channel = ((System.Windows.Controls.TextBox)(target));
            this.matrix_channel.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.NumberInput);
            return;
            case 8:
            this.matrix_info = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 9:
            this.Pop = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
