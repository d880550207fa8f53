/*
 * Runs SoftService and BDownload end to end against the local UpdateServer. ServerFixture is built
 * once for the class through xUnit's IClassFixture: it picks a free loopback port, points
 * StartupConfig.ServerUrl at it and writes zip packages into a temp folder that the server serves,
 * so packages added by one test are visible to the others. The tests expect ordinary packages to
 * unpack into the program folder, and the launcher's own package to stay in the download folder
 * under its tag.
 */
using Privonex.Startup.BLL;
using Privonex.Startup.Common;
using Privonex.Startup.Model;
using Privonex.Startup.Model.Response;
using Privonex.Startup.MyEnum;
using Privonex.Startup.Service;
using Privonex.Startup.Stubs;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Privonex.Startup.Tests
{
    /// <summary>
    /// 在本机空闲端口上启动更新服务器替身，并让程序指向它
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly UpdateServer mServer;

        public ServerFixture()
        {
            // Binding port 0 lets the operating system pick a free port, which is read back and
            // released so HttpListener can claim it.
            TcpListener _Probe = new TcpListener(IPAddress.Loopback, 0);
            _Probe.Start();
            StartupConfig.ServerUrl = $"http://127.0.0.1:{((IPEndPoint)_Probe.LocalEndpoint).Port}/";
            _Probe.Stop();
            mServer = new UpdateServer(Folder, StartupConfig.ServerUrl);
        }

        /// <summary>
        /// 添加更新包 &lt;目录&gt;/&lt;aTag&gt;/&lt;aVersion&gt;.zip，内容为 aFiles 中的文本文件
        /// </summary>
        public void AddPackage(string aTag, string aVersion, params string[] aFiles)
        {
            Directory.CreateDirectory(Path.Combine(Folder, aTag));
            using ZipArchive _Zip = ZipFile.Open(Path.Combine(Folder, aTag, aVersion + ".zip"), ZipArchiveMode.Create);
            foreach (string _File in aFiles)
            {
                using StreamWriter _Writer = new StreamWriter(_Zip.CreateEntry(_File).Open());
                // Each entry's text is its own name, so file contents need not be tracked.
                _Writer.Write(_File);
            }
        }

        public void Dispose() => mServer.Dispose();
    }

    public class UpdateTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture mServer;

        public UpdateTests(ServerFixture aServer) => mServer = aServer;

        /// <summary>
        /// Body comes back untyped, so its JSON text is deserialized again into Res_Config.
        /// </summary>
        static Res_Config GetConfig(string aTag) => MyJson.Deserialize<Res_Config>(new SoftService().GetConfig(aTag).Body.ToString());

        [Fact]
        public void GetConfig_AnswersNewestVersion()
        {
            mServer.AddPackage("app", "1.2.0.0", "a.txt");
            mServer.AddPackage("app", "1.10.0.0", "a.txt");

            Res_Config _Config = GetConfig("app");

            Assert.Equal("1.10.0.0", _Config.vc);
            Assert.Equal(StartupConfig.ServerUrl + "app/1.10.0.0.zip", _Config.uup);
            ResultModel _Missing = new SoftService().GetConfig("none");
            // An unknown tag has no package folder, and the test expects Failure with no Body.
            Assert.Equal(EResultStatus.Failure, _Missing.Status);
            Assert.Null(_Missing.Body);
        }

        [Fact]
        public void Download_UnpacksPackageIntoProgramFolder()
        {
            // A fresh GUID name keeps the extracted files apart from earlier runs, because they
            // land in the shared program folder.
            string _Name = Guid.NewGuid().ToString();
            mServer.AddPackage("tool", "2.0.0.0", _Name + ".txt", _Name + "/sub/b.txt");
            ConfigItem _Item = new ConfigItem { ExeName = "Tool.exe", UpdateTag = "tool" };
            List<long[]> _Progress = new List<long[]>();

            // The callback records (value, total) pairs and ignores its first argument.
            bool _Success = new BDownload(new UpdateModel { LocalConfig = _Item, UpdateConfig = GetConfig("tool") }, (c, v, t) => _Progress.Add(new[] { v, t })).Download();

            Assert.True(_Success);
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _Name + ".txt")));
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _Name, "sub", "b.txt")));
            long _Total = new FileInfo(Path.Combine(mServer.Folder, "tool", "2.0.0.0.zip")).Length;
            // The last progress report must show the whole zip read, with value and total both
            // equal to its byte size.
            Assert.Equal(new[] { _Total, _Total }, _Progress[^1]);
            // Nothing named after the tag may remain in the download folder after an ordinary
            // package is unpacked.
            Assert.False(File.Exists(Path.Combine(StartupConfig.DownloadFolder, "tool")));
        }

        [Fact]
        public void Download_FailsOnMissingPackage()
        {
            // This package was never added, so the server answers 404 and Download must return
            // false without leaving a file behind.
            Res_Config _Config = new Res_Config { vc = "1.0.0.0", uup = StartupConfig.ServerUrl + "gone/1.0.0.0.zip" };

            Assert.False(new BDownload(new UpdateModel { LocalConfig = new ConfigItem { UpdateTag = "gone" }, UpdateConfig = _Config }, null).Download());
            Assert.False(File.Exists(Path.Combine(StartupConfig.DownloadFolder, "gone")));
        }

        [Fact]
        public void Download_KeepsOwnPackageInDownloadFolder()
        {
            mServer.AddPackage(StartupConfig.SelfConfig.UpdateTag, "9.0.0.0", "self.txt");

            Assert.True(new BDownload(new UpdateModel { LocalConfig = StartupConfig.SelfConfig, UpdateConfig = GetConfig(StartupConfig.SelfConfig.UpdateTag) }, null).Download());
            // The launcher's own package is kept as a file named after its tag and is not unpacked
            // into the program folder.
            Assert.True(File.Exists(Path.Combine(StartupConfig.DownloadFolder, StartupConfig.SelfConfig.UpdateTag)));
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "self.txt")));
        }

        [Fact]
        public void Download_FailsAndReleasesFileWhenDiskIsFull()
        {
            //下载文件指向 /dev/full，写入时报磁盘已满
            mServer.AddPackage(StartupConfig.SelfConfig.UpdateTag, "8.0.0.0", Enumerable.Range(0, 200).Select(i => i + ".txt").ToArray());
            string _Path = Path.Combine(StartupConfig.DownloadFolder, StartupConfig.SelfConfig.UpdateTag);
            Directory.CreateDirectory(StartupConfig.DownloadFolder);
            // Deleting first clears any package left by another test. The symbolic link then makes
            // writes to the saved package fail as disk-full, which requires a system with
            // /dev/full.
            File.Delete(_Path);
            File.CreateSymbolicLink(_Path, "/dev/full");
            try
            {
                Res_Config _Config = new Res_Config { vc = "8.0.0.0", uup = StartupConfig.ServerUrl + StartupConfig.SelfConfig.UpdateTag + "/8.0.0.0.zip" };

                Assert.False(new BDownload(new UpdateModel { LocalConfig = StartupConfig.SelfConfig, UpdateConfig = _Config }, null).Download());
                // Opening with FileShare.None succeeds only if Download closed its handle after
                // the failed write.
                File.Open(_Path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
            finally { File.Delete(_Path); }
        }
    }
}
