using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public class About : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)] 
        public About(MahApps.Metro.Controls.MetroWindow mw)
        {
            InitializeComponent();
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
            System.Uri resourceLocater = new System.Uri("/VideoWallControl;component/subpage/about.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.8.1.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
