/*
 * Code-behind for a WPF page whose constructor only loads the page's XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Wpf_VideoWall.SubViews
{
    /// <summary>
    /// AzureGridView.xaml 的互動邏輯
    /// </summary>
    public partial class AzureGridView : Page
    {
        #region 建構函數
        public AzureGridView()
        {
            InitializeComponent();
        }
        #endregion
    }

 }
