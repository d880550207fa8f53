/*
 * Downloads one update package with an HTTP GET, streams it to a file in
 * StartupConfig.DownloadFolder, and unpacks it over the application base directory. Download
 * starts the request and passes DownFileProgress as the handler. The handler acts on each event's
 * state: Ready opens the file, Active writes a chunk and may report progress, and Success or
 * Cancel closes the stream. The stream and the file path are fields shared by both methods, so
 * Download relies on a Ready event having set the path before it checks for the file. When the
 * item's UpdateTag equals SelfConfig's, the package is downloaded but not unpacked.
 */
using System;
using System.IO;
using System.Timers;
using Privonex.Startup.Common.HttpRequest;
using Privonex.Startup.Log;
using Privonex.Startup.Model;
using System.Windows;
using Privonex.Startup.Common.HttpRequest.Enum;
using Privonex.Startup.Common;

namespace Privonex.Startup.BLL
{
    /// <summary>
    /// 下载文件
    /// </summary>
    public class BDownload
    {
        /// <summary>
        /// 进度回调
        /// </summary>
        Action<ConfigItem, long, long> DownloadProgress { get; set; }

        /// <summary>
        /// 更新配置文件
        /// </summary>
        Model.Response.Res_Config mUpdateConfig { get; set; }

        /// <summary>
        /// 本地更新配置项
        /// </summary>
        ConfigItem mLocalConfig;


        string mDownloadFilePath = "";

        FileStream mFileStream;

        /// <summary>
        /// This is the next fraction of TotalBytes at which progress is reported. It starts at
        /// 0.01, grows by 0.01 after each report and is never reset, so one instance paces one
        /// download.
        /// </summary>
        double ProgressPer = 0.01;


        /// <summary>
        /// 下载模块
        /// </summary>
        /// <param name="aUpdateModel">更新模型</param>
        /// <param name="aDownloadCallback">下载进度回调</param>
        public BDownload(UpdateModel aUpdateModel, Action<ConfigItem, long, long> aDownloadCallback)
        {
            this.DownloadProgress = aDownloadCallback;
            this.mLocalConfig = aUpdateModel.LocalConfig;
            this.mUpdateConfig = aUpdateModel.UpdateConfig;
        }

        #region 下载
        /// <summary>
        /// 下载服务器更新文件并保存到本地
        /// </summary>
        public bool Download()
        {
            try
            {
                // The URL is the uup value from the server's config response. IsCancle on this
                // same object is read after the call to tell a cancellation apart from a failure.
                Common.HttpRequest.RequestParament _UP_Paramete = new Common.HttpRequest.RequestParament(mUpdateConfig.uup, Common.HttpRequest.Enum.RequestMethod.GET);
                var _DownRes = Common.HttpRequest.HttpRequestBase.HttpWebRequestFile(_UP_Paramete, this.DownFileProgress);
                if (_DownRes.State == EWebStatus.Success)
                {
                    //如果是更新自己 跳过复制操作
                    if (mLocalConfig.UpdateTag == StartupConfig.SelfConfig.UpdateTag) { return true; }

                    // mDownloadFilePath is set only by the Ready event in DownFileProgress, so an
                    // empty value here means no file was ever created.
                    if (string.IsNullOrEmpty(this.mDownloadFilePath) || !File.Exists(this.mDownloadFilePath))
                    {
                        MyLog.Log("Download 源文件丢失", null); return false;
                    }
                    try
                    {
                        // The package is unpacked into the base directory, where LoadConfig looks
                        // for executables. A false result returns before the delete, so the
                        // package stays in the download folder.
                        bool _Success = FolderCompression.UncompressFile(AppDomain.CurrentDomain.BaseDirectory, this.mDownloadFilePath, true);
                        if (!_Success)
                        {
                            MyLog.Log("Download 解压缩失败", null);
                            return false;
                        }
                        try
                        {
                            // A failed delete is only logged, because the update already counts as
                            // done once extraction worked.
                            File.Delete(this.mDownloadFilePath);
                        }
                        catch (Exception e) { MyLog.Log("Delete File", e); }
                    }
                    catch (Exception ex)
                    {
                        MyLog.Log("Download 解压缩失败", ex); return false;
                    }
                    return true;
                }
                if (_UP_Paramete.IsCancle)
                {
                    MyLog.Log("Download 取消下载", null);
                }
                else
                {
                    MyLog.Log("Download 下载失败", null);
                }
                return false;
            }
            catch (Exception ex)
            {
                MyLog.Log("下载服务器更新文件 并保存到本地失败：", ex);
                return false;
            }
            finally
            {
                // The stream is closed whatever the outcome, which covers paths where no Success
                // or Cancel event closed it. The null-conditional covers a run in which Ready
                // never opened it.
                try { this.mFileStream?.Close(); } catch (Exception ex) { MyLog.Log("Close File", ex); }
            }
        }

        /// <summary>
        /// 下载 文件 进度
        /// </summary>
        private void DownFileProgress(RequestHandlerEvent evt)
        {
            try
            {
                if (evt.State == ERequestState.Ready)
                {
                    //创建下载目录
                    if (!Directory.Exists(StartupConfig.DownloadFolder)) { Directory.CreateDirectory(StartupConfig.DownloadFolder); }
                    //创建下载文件
                    mDownloadFilePath = Path.Combine(StartupConfig.DownloadFolder, mLocalConfig.UpdateTag);
                    // FileMode.Create truncates an existing file with the same UpdateTag name, so
                    // a repeated download starts from zero bytes.
                    mFileStream = new FileStream(mDownloadFilePath, FileMode.Create);
                }
                else if (evt.State == ERequestState.Active)
                {
                    // Offset is the number of valid bytes in CurData, so only that prefix of the
                    // buffer is written.
                    this.mFileStream.Write(evt.CurData, 0, evt.Offset);
                    // With TotalBytes 1,000,000 the first report comes once ReadedBytes reaches
                    // 10,000, and the threshold then moves to 20,000. Only one step is taken per
                    // event, so a chunk that crosses several thresholds catches up over later
                    // events. When the count exceeds the announced total, no report is made.
                    if (evt.ReadedBytes <= evt.TotalBytes
                        && this.DownloadProgress != null && evt.ReadedBytes >= this.ProgressPer * evt.TotalBytes)
                    {
                        this.DownloadProgress(mLocalConfig, evt.ReadedBytes, evt.TotalBytes);
                        this.ProgressPer += 0.01;
                    }
                }
                else if (evt.State == ERequestState.Success)
                {
                    if (this.DownloadProgress != null)
                    {
                        // Success always sends a final report, so the bar reaches its total even
                        // when the last one-percent step was not crossed.
                        this.DownloadProgress(mLocalConfig, evt.ReadedBytes, evt.TotalBytes);
                    }
                    this.mFileStream.Close();
                    this.mFileStream.Dispose();
                }
                else if (evt.State == ERequestState.Cancel)
                {
                    //下载取消后执行  没有这步直接删文件会报错 文件被占用
                    this.mFileStream.Close();
                }
            }
            catch (Exception ex)
            {
                MyLog.Log("DownFileProgress：", ex);
                // The exception is rethrown after logging, so the failure is not swallowed inside
                // the handler.
                throw;
            }
        }
        #endregion
    }
}
