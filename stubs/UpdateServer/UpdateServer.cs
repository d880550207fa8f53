// Stand-in for the update server (the real one cannot be had): it answers from a folder of packages on loopback.
using System.Net;
using System.Text;
using System.Text.Json;

namespace Privonex.Startup.Stubs
{
    /// <summary>
    /// 更新服务器替身：&lt;目录&gt;/&lt;updateTag&gt;/&lt;version&gt;.zip 即更新包
    /// </summary>
    public class UpdateServer : IDisposable
    {
        readonly HttpListener mListener = new HttpListener();
        readonly string mFolder;
        readonly string mPrefix;

        /// <summary>
        /// 启动：dotnet run --project stubs/UpdateServer -- &lt;更新包目录&gt; &lt;地址，如 http://127.0.0.1:8090/&gt;
        /// </summary>
        public static void Main(string[] args)
        {
            using (new UpdateServer(args[0], args[1]))
            {
                Console.WriteLine($"更新服务器替身已启动：{args[1]}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public UpdateServer(string aFolder, string aPrefix)
        {
            mFolder = Path.GetFullPath(aFolder);
            mPrefix = aPrefix.EndsWith('/') ? aPrefix : aPrefix + "/";
            mListener.Prefixes.Add(mPrefix);
            mListener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            mListener.Close();
        }

        private async Task Listen()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext _Context;
                try { _Context = await mListener.GetContextAsync(); } catch { return; }
                try { Answer(_Context); }
                catch (Exception ex) { Console.Error.WriteLine(ex); _Context.Response.StatusCode = 500; }
                finally { _Context.Response.Close(); }
            }
        }

        #region 应答
        private void Answer(HttpListenerContext aContext)
        {
            string _Path = Uri.UnescapeDataString(aContext.Request.Url!.AbsolutePath.Substring(new Uri(mPrefix).AbsolutePath.Length));
            if (_Path == "soft/config")
            {
                //该标识下版本最高的更新包
                string _Tag = aContext.Request.QueryString["updateTag"] ?? string.Empty;
                string _TagFolder = Path.Combine(mFolder, _Tag);
                Version? _Newest = !Directory.Exists(_TagFolder) ? null : Directory.GetFiles(_TagFolder, "*.zip")
                    .Select(f => Version.TryParse(Path.GetFileNameWithoutExtension(f), out Version? v) ? v : null).Max();
                object _Answer = _Newest == null
                    ? new { Status = 2 }
                    : new { Status = 0, Body = new { vc = _Newest.ToString(), uup = $"{mPrefix}{Uri.EscapeDataString(_Tag)}/{_Newest}.zip" } };
                aContext.Response.ContentType = "application/json";
                Write(aContext.Response, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(_Answer)));
                return;
            }
            string _File = Path.Combine(mFolder, _Path);
            if (!File.Exists(_File)) { aContext.Response.StatusCode = 404; return; }
            Write(aContext.Response, File.ReadAllBytes(_File));
        }

        private static void Write(HttpListenerResponse aResponse, byte[] aData)
        {
            aResponse.ContentLength64 = aData.Length;
            aResponse.OutputStream.Write(aData, 0, aData.Length);
        }
        #endregion
    }
}
