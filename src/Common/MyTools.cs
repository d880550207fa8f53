/*
 * Returns a new random GUID in its default 36-character hyphenated form.
 */
using System;

namespace Privonex.Startup.Common
{
    /// <summary>
    /// 工具方法
    /// </summary>
    public static class MyTools
    {
        public static string NewGuid()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
