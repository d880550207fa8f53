/*
 * Startup handler for the launcher: it loads the ini beside the executable and passes that config,
 * with the command-line arguments joined by single spaces, to BUpdate.ToUpdate.
 */
using Privonex.Startup.BLL;
using Privonex.Startup.Common;
using Privonex.Startup.Model;
using System.Windows;

namespace Privonex.Startup
{
    public partial class App : Application
    {
        #region 启动
        /// <summary>
        /// 读取启动配置并执行更新，更新完成后由 BUpdate 启动主程序并退出
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ConfigModel _Config = new BConfig().LoadConfig(StartupConfig.ConfigPath);
            if (_Config == null)
            {
                MessageBox.Show($@"未找到启动配置文件，请重新安装后重试", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                // LoadConfig gives null for a missing file, so the launcher exits with code 1.
                Shutdown(1);
                return;
            }
            new BUpdate(_Config, string.Join(" ", e.Args)).ToUpdate();
        }
        #endregion
    }
}
