/*
 * Reads and writes single ini keys. Every call rereads the whole file as UTF-8 lines and finds the
 * key with FindKey, and each write rewrites the entire file. Section and key names match
 * case-insensitively, ignoring surrounding whitespace. Only the path is kept between calls, so
 * edits made outside are seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Privonex.Startup.Common
{
    /// <summary>
    /// ini 文件读写
    /// </summary>
    public class IniFileHelper
    {
        string mPath;

        public IniFileHelper(string aPath)
        {
            mPath = aPath;
        }

        #region 读取
        /// <summary>
        /// 读取键值，未找到时返回默认值
        /// </summary>
        public string ReadString(string aSection, string aKey, string aDefault)
        {
            List<string> _Lines = ReadLines();
            int _Index = FindKey(_Lines, aSection, aKey, out _);
            if (_Index < 0) { return aDefault; }
            string _Line = _Lines[_Index];
            // The value is everything after the first '=', trimmed; for example, "a = b=c" gives
            // "b=c".
            return _Line.Substring(_Line.IndexOf('=') + 1).Trim();
        }
        #endregion

        #region 写入
        /// <summary>
        /// 写入键值，缺少的文件、节或键会被添加
        /// </summary>
        public void WriteString(string aSection, string aKey, string aValue)
        {
            List<string> _Lines = ReadLines();
            string _Line = aKey + "=" + aValue;
            // _SectionEnd is the line after the section's last non-blank line. For example, the
            // lines [Config], A=1, a blank line and [Other] give 2, so a new key goes before the
            // blank separator.
            int _Index = FindKey(_Lines, aSection, aKey, out int _SectionEnd);
            if (_Index >= 0)
            {
                _Lines[_Index] = _Line;
            }
            else if (_SectionEnd >= 0)
            {
                _Lines.Insert(_SectionEnd, _Line);
            }
            else
            {
                // A missing section is appended at the end, and WriteAllLines creates the file if
                // it did not exist.
                _Lines.Add("[" + aSection + "]");
                _Lines.Add(_Line);
            }
            File.WriteAllLines(mPath, _Lines, Encoding.UTF8);
        }
        #endregion

        private List<string> ReadLines()
        {
            return File.Exists(mPath) ? new List<string>(File.ReadAllLines(mPath, Encoding.UTF8)) : new List<string>();
        }

        /// <summary>
        /// 查找键所在行，aSectionEnd 为节末尾插入位置（无此节时为 -1）
        /// </summary>
        private static int FindKey(List<string> aLines, string aSection, string aKey, out int aSectionEnd)
        {
            aSectionEnd = -1;
            bool _InSection = false;
            for (int i = 0; i < aLines.Count; i++)
            {
                string _Line = aLines[i].Trim();
                // A header line switches _InSection on or off. If a section appears twice,
                // aSectionEnd follows its last block.
                if (_Line.StartsWith("[") && _Line.EndsWith("]"))
                {
                    _InSection = string.Equals(_Line.Substring(1, _Line.Length - 2).Trim(), aSection, StringComparison.OrdinalIgnoreCase);
                    if (_InSection) { aSectionEnd = i + 1; }
                    continue;
                }
                if (!_InSection) { continue; }
                if (_Line.Length > 0) { aSectionEnd = i + 1; }
                int _Split = _Line.IndexOf('=');
                // _Split > 0 skips lines with nothing before '='. The first matching line wins, so
                // later duplicates are neither read nor overwritten.
                if (_Split > 0 && string.Equals(_Line.Substring(0, _Split).Trim(), aKey, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
