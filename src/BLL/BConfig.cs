/*
 * Reads the launcher's settings from the Config section of an INI file into a ConfigModel, and
 * writes them back. LoadConfig reads StartupName, StartupLogo and a JSON ItemList. It fills each
 * item's Version and DescName from the executable that sits beside the application. When an
 * ItemList value is present, it also makes sure StartupConfig.SelfConfig is in the list.
 * SaveConfig writes StartupName and the item list as JSON. Both methods log exceptions and report
 * failure as null or false instead of throwing.
 */
using Privonex.Startup.Common;
using Privonex.Startup.Log;
using Privonex.Startup.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Privonex.Startup.BLL
{
    public class BConfig
    {
        #region 获取配置信息
        /// <summary>
        /// Returns null when the path is empty, when the file is missing or when any step throws. A
        /// file with no ItemList value gives a model whose ItemList is left at ConfigModel's
        /// default and which gets no SelfConfig entry.
        /// </summary>
        public ConfigModel LoadConfig(string aPath)
        {
            ConfigModel _Res = null;
            try
            {
                if (string.IsNullOrEmpty(aPath) || !File.Exists(aPath)) { return null; }
                IniFileHelper _Ini = new IniFileHelper(aPath);
                if (_Ini == null) { return null; }

                string _StartupName = _Ini.ReadString("Config", "StartupName", string.Empty);
                string _StartupLogo = _Ini.ReadString("Config", "StartupLogo", string.Empty);
                string _ItemListJson = _Ini.ReadString("Config", "ItemList", string.Empty);

                _Res = new ConfigModel();
                _Res.StartupName = _StartupName;
                _Res.StartupLogo = _StartupLogo;
                if (!string.IsNullOrEmpty(_ItemListJson))
                {
                    _Res.ItemList = MyJson.Deserialize<List<ConfigItem>>(_ItemListJson);
                    if (_Res.ItemList != null && _Res.ItemList.Count > 0)
                    {
                        for (int i = 0; i < _Res.ItemList.Count; i++)
                        {
                            ConfigItem _ConfigItem = _Res.ItemList[i];
                            // ExeName is resolved against the application base directory, not
                            // against the folder of the INI file.
                            string _ExePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _ConfigItem.ExeName);
                            if (File.Exists(_ExePath))
                            {
                                FileVersionInfo _Info = FileVersionInfo.GetVersionInfo(_ExePath);
                                // The version comes from the executable's own version resource and
                                // replaces whatever the JSON held, so BUpdate's comparison uses
                                // the installed binary.
                                _ConfigItem.Version = _Info.FileVersion;
                                _ConfigItem.DescName = _Info.FileDescription;
                            }
                            else
                            {
                                // When the executable is missing, the description falls back to
                                // the file name and the version to a fixed 1.0.0.1. A server
                                // version can then still be parsed and compared against it.
                                _ConfigItem.DescName = _ConfigItem.ExeName;
                                _ConfigItem.Version = "1.0.0.1";
                                MyLog.Log("LoadConfig 未获取到版本信息:" + _ConfigItem.ExeName, null);
                            }
                        }
                    }
                    // Deserialization can yield null, so an empty list is created and SelfConfig
                    // can still be appended.
                    if (_Res.ItemList == null)
                    {
                        _Res.ItemList = new List<ConfigItem>();
                    }
                    // Items are matched by UpdateTag. SelfConfig is appended only when no loaded
                    // item already carries its tag.
                    if (_Res.ItemList.Find(c => c.UpdateTag == StartupConfig.SelfConfig.UpdateTag) == null)
                    {
                        _Res.ItemList.Add(StartupConfig.SelfConfig);
                    }
                }

                return _Res;
            }
            catch (Exception ex) { MyLog.Log("LoadConfig", ex); return null; }
        }
        #endregion

        #region 保存配置项
        /// <summary>
        /// 保存配置项
        /// </summary>
        /// <returns></returns>
        public bool SaveConfig(ConfigModel aModel, string aPath)
        {
            try
            {
                if (aModel == null) { return false; }
                IniFileHelper _Ini = new IniFileHelper(aPath);
                if (_Ini == null) { return false; }
                _Ini.WriteString("Config", "StartupName", aModel.StartupName);

                string _ItemListJson = "";
                if (aModel.ItemList != null && aModel.ItemList.Count > 0)
                {
                    _ItemListJson = MyJson.SerializeObject(aModel.ItemList);
                }
                // An empty or null list is stored as an empty string. LoadConfig reads that back
                // as having no item list.
                _Ini.WriteString("Config", "ItemList", _ItemListJson);

                return true;
            }
            catch (Exception ex) { MyLog.Log("SaveConfigAll", ex); return false; }
        }
        #endregion
    }
}
