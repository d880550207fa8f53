/*
 * Runs the launcher's update-then-start flow. ToUpdate starts two background threads. The first
 * asks the service for each configured item's update config, downloads and unpacks every item
 * whose server version is newer, then starts the program named by StartupName with the launcher's
 * argument and exits the process. The second waits about mShowDelay milliseconds and shows the
 * UpdateWindow only if the work has not been marked complete. The two threads share
 * mUpdateComplate, mShow and mLock, and every window change goes through the WPF dispatcher.
 */
using Privonex.Startup.Common;
using Privonex.Startup.Controls;
using Privonex.Startup.Log;
using Privonex.Startup.Model;
using Privonex.Startup.Model.Response;
using Privonex.Startup.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Privonex.Startup.BLL
{
    public class BUpdate
    {
        /// <summary>
        /// 本地启动配置文件
        /// </summary>
        ConfigModel mConfigModel { get; set; }

        /// <summary>
        /// 启动器启动请求参数
        /// </summary>
        string mStartParaemter { get; set; }

        /// <summary>
        /// 显示控件
        /// </summary>
        UpdateWindow mControl { get; set; }

        /// <summary>
        /// This is set only when no item needs an update. The delay thread and ToShow read it to
        /// skip showing the window.
        /// </summary>
        bool mUpdateComplate { get; set; }
        /// <summary>
        /// This is set under mLock in ToShow once the dialog has been queued. ToClose closes the
        /// window only when it is true.
        /// </summary>
        bool mShow { get; set; }

        /// <summary>
        /// This is the delay in milliseconds before the window may appear. The wait loop sleeps 1
        /// ms per step, so the real delay is at least this long.
        /// </summary>
        int mShowDelay = 500;

        /// <summary>
        /// The value is used only as a monitor for the lock statements in ToShow and ToClose.
        /// </summary>
        object mLock = MyTools.NewGuid();

        public BUpdate(ConfigModel aConfig, string aParaemter)
        {
            mUpdateComplate = false;
            mConfigModel = aConfig;
            mStartParaemter = aParaemter;
            // A WPF window belongs to the thread that creates it, and later access goes through
            // Application.Current.Dispatcher. So the constructor has to run on that dispatcher's
            // thread.
            mControl = new Controls.UpdateWindow(mConfigModel);
        }

        /// <summary>
        /// 执行更新
        /// </summary>
        public void ToUpdate()
        {
            try
            {
                // ToUpdate returns at once. All work runs on background threads, which end when
                // the process exits.
                new Thread((o) =>
                {
                    try { this.UpdateWorkFun(); } catch (Exception ex) { MyLog.Log("ToUpdate", ex); }
                })
                { IsBackground = true }.Start();

                // This thread polls mUpdateComplate once per step, so a quick check that finds no
                // updates can finish before the window ever appears.
                new Thread((o) =>
                {
                    try
                    {
                        for (int i = 0; i < mShowDelay; i++)
                        {
                            if (mUpdateComplate) { return; }
                            Thread.Sleep(1);
                        }

                        ToShow();
                    }
                    catch (Exception ex) { MyLog.Log("ToUpdate", ex); }
                })
                { IsBackground = true }.Start();
            }
            catch (Exception ex) { MyLog.Log("ToUpdate", ex); }
        }

        /// <summary>
        /// 执行更新
        /// </summary>
        private void UpdateWorkFun()
        {
            try
            {
                List<UpdateModel> _UpdateModelList = new List<UpdateModel>();
                // Items are checked in parallel, and the shared list is locked on each add. An
                // item whose lookup throws is logged and left out. The list order does not follow
                // ItemList.
                Parallel.ForEach(mConfigModel.ItemList, (ConfigItem) =>
                {
                    try
                    {
                        //获取更新配置
                        SoftService _SoftService = new SoftService();
                        var _Api = _SoftService.GetConfig(ConfigItem.UpdateTag);
                        if (_Api.Status == MyEnum.EResultStatus.Success && _Api.Body != null)
                        {
                            // The response body is converted back to text and parsed as
                            // Res_Config. Its vc field is then compared with the local Version.
                            Model.Response.Res_Config _UpdateConfig = MyJson.Deserialize<Model.Response.Res_Config>(_Api.Body.ToString());
                            //判断是否需要更新
                            if (IsNeedUpdate(ConfigItem.Version, _UpdateConfig.vc))
                            {
                                UpdateModel _UpdateItem = new UpdateModel();
                                _UpdateItem.LocalConfig = ConfigItem;
                                _UpdateItem.UpdateConfig = _UpdateConfig;

                                lock (_UpdateModelList)
                                {
                                    _UpdateModelList.Add(_UpdateItem);
                                }
                            }
                        }
                    }
                    catch (Exception ex) { MyLog.Log(ex); }
                });

                // Downloads run one after another on this thread. Each first resets the bar to 0
                // of 1, and its byte-based progress reports then rescale it.
                if (_UpdateModelList != null && _UpdateModelList.Count > 0)
                {
                    foreach (UpdateModel _UpdateItem in _UpdateModelList)
                    {
                        //开始升级
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            mControl.MyProgressBar.Value = 0;
                            mControl.MyProgressBar.Maximum = 1;
                            mControl.MyProgressBar.Visibility = Visibility.Visible;
                            mControl.TextBlock_Content.Text = $"升级{_UpdateItem.LocalConfig.DescName}...{"1%"}";
                        }));
                        //下载文件
                        BDownload _Download = new BDownload(_UpdateItem, DownloadCallback);
                        if (_Download.Download())
                        {
                            // Only the in-memory Version is changed; nothing in this class writes
                            // mConfigModel back to disk.
                            mConfigModel.ItemList.Find(c => c.UpdateTag == _UpdateItem.LocalConfig.UpdateTag).Version = _UpdateItem.UpdateConfig.vc;
                        }
                    }
                }
                else
                {
                    // The work is marked complete before ToClose, so a delay thread that is still
                    // waiting skips showing the window.
                    mUpdateComplate = true;
                    ToClose();
                }

                //转到目标程序
                string _StartTarget = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mConfigModel.StartupName);
                if (!File.Exists(_StartTarget))
                {
                    MessageBox.Show($@"未找到主程序文件，请重新安装后重试", "提示", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    Environment.Exit(1);
                }
                else
                {
                    try
                    {
                        foreach (UpdateModel item in _UpdateModelList)
                        {
                            mConfigModel.ItemList.Find(c => c.UpdateTag == item.LocalConfig.UpdateTag).Version = item.UpdateConfig.vc;
                        }
                        // An empty launcher argument starts the program with no arguments.
                        // Otherwise the argument string is passed on unchanged.
                        if (string.IsNullOrEmpty(mStartParaemter))
                        {
                            Process.Start(_StartTarget);
                        }
                        else
                        {
                            Process.Start(_StartTarget, mStartParaemter);
                        }
                        // The launcher exits with code 1 after starting the program too, which
                        // ends the background threads and the window.
                        Environment.Exit(1);
                    }
                    catch (Exception ex)
                    {
                        MyLog.Log("启动失败", ex);
                        MessageBox.Show($@"启动失败，请重新安装后重试", "提示", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                        Environment.Exit(1);
                    }
                }
            }
            catch (Exception ex) { MyLog.Log("UpdateWorkFun", ex); }
        }

        /// <summary>
        /// 进度
        /// </summary>
        /// <param name="aConfig"></param>
        /// <param name="aValue"></param>
        /// <param name="aTotal"></param>
        private void DownloadCallback(ConfigItem aConfig, long aValue, long aTotal)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    double _Per = 0;
                    // A value of 0 gives 0% without dividing. For example, 250,000 of 1,000,000
                    // bytes gives 25, shown as 25% after rounding with format "0".
                    if (aValue != 0)
                    {
                        _Per = aValue * 1.0 / aTotal * 100;
                    }
                    string _Per_Str = _Per.ToString("0") + "%";
                    mControl.TextBlock_Content.Text = $"升级{aConfig.DescName}...{_Per_Str}";
                    // Value and Maximum are raw byte counts, so the bar's fill matches the
                    // percentage text.
                    mControl.MyProgressBar.Value = aValue;
                    mControl.MyProgressBar.Maximum = aTotal;
                }));
            }
            catch (Exception ex) { MyLog.Log("DownloadCallback", ex); }
        }

        private void ToShow()
        {
            try
            {
                lock (mLock)
                {
                    // The flag is checked and set under mLock, so the dialog is queued at most
                    // once and not after a no-update completion.
                    if (mShow == false && mUpdateComplate == false)
                    {
                        mShow = true;
                        // BeginInvoke is used because ShowDialog blocks until the window closes.
                        // Invoke would hold this thread, and mLock, until then, and ToClose would
                        // wait on that lock.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            mControl.ShowDialog();
                        }));
                    }
                }
            }
            catch (Exception ex) { MyLog.Log("ToShow", ex); }
        }

        private void ToClose()
        {
            try
            {
                lock (mLock)
                {
                    if (mShow == true)
                    {
                        // Invoke waits for the window to close before mLock is released.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            mControl.Close();
                        }));
                    }
                }
            }
            catch (Exception ex) { MyLog.Log("ToClose", ex); }
        }

        /// <summary>
        /// 是否需要更新
        /// </summary>
        /// <param name="LocalVersion"></param>
        /// <param name="UpdateVersion"></param>
        /// <returns></returns>
        private static bool IsNeedUpdate(string LocalVersion, string UpdateVersion)
        {
            try
            {
                if (string.IsNullOrEmpty(LocalVersion))
                {
                    return true;
                }
                if (string.IsNullOrEmpty(UpdateVersion))
                {
                    return false;
                }
                Version _LocalVersion = new System.Version(LocalVersion);
                Version _UpdateVersion = new Version(UpdateVersion);
                return _UpdateVersion > _LocalVersion;
            }
            catch (Exception ex) { MyLog.Log("IsNeedUpdate", ex); return false; }
        }
    }
}
