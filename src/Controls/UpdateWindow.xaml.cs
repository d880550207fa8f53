/*
 * The window's constructor shows the configured startup logo, resolved against the executable
 * folder, only when the setting is non-empty and the file exists; otherwise Image_Logo is left as
 * it is.
 */
using Privonex.Startup.Model;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Privonex.Startup.Controls
{
    /// <summary>
    /// 更新进度窗口
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public UpdateWindow(ConfigModel aConfig)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(aConfig.StartupLogo))
            {
                string _LogoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, aConfig.StartupLogo);
                if (File.Exists(_LogoPath)) { Image_Logo.Source = new BitmapImage(new Uri(_LogoPath)); }
            }
        }
    }
}
