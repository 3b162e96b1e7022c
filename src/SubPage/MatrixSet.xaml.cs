using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// MatrixSet.xaml 的交互逻辑
    /// </summary>
    public partial class MatrixSet : System.Windows.Controls.Page
    {
        private ViewModel.MatrixViewModel m_matrixvmd;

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
    }
}
