#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for LeftProgress.xaml
    /// </summary>
    public partial class LeftProgress : UserControl
    {
        public LeftProgress()
        {
            InitializeComponent();
            var copyright = "@ Copyright 2002-" + DateTime.Now.Year + Environment.NewLine + "Garsania Technologies LLC" + Environment.NewLine + "All rights reserved.";
            CopyrightText.DataContext = copyright;
        }
    }
}
