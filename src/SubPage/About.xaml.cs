using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About : System.Windows.Controls.Page
    {
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public About(MahApps.Metro.Controls.MetroWindow mw)
        {
            InitializeComponent();
        }
    }
}
