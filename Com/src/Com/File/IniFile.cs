using System;
using System.IO;
using System.Text;

namespace Com.File
{
    /// <summary>
    /// .ini ファイル ([セクション] と キー=値 の行) の読み込み
    /// </summary>
    public class IniFile
    {
        private string m_sFileName;

        public IniFile(string sFileName)
        {
            m_sFileName = sFileName;
        }

        /// <summary>
        /// 整数値を返す。ファイル、セクション、キーが無いか数値でなければ既定値
        /// </summary>
        public int GetInt(string sSection, string sKey, int nDefault)
        {
            if (!System.IO.File.Exists(m_sFileName))
                return nDefault;

            string sCurrent = null;
            // The file is read again on every call. With [Main] and "interval = 5", GetInt("main",
            // "Interval", 0) returns 5, since section and key ignore case.
            foreach (string sRaw in System.IO.File.ReadAllLines(m_sFileName, Encoding.UTF8))
            {
                string sLine = sRaw.Trim();
                if (sLine.StartsWith(";") || sLine.StartsWith("#"))
                    continue;
                if (sLine.StartsWith("[") && sLine.EndsWith("]"))
                {
                    sCurrent = sLine.Substring(1, sLine.Length - 2).Trim();
                    continue;
                }
                int nPos = sLine.IndexOf('=');
                // Only a line whose '=' sits past position 0 counts, so "=x" has no key. Keys
                // before any [section] keep sCurrent null and match only a null sSection. The
                // first match returns even if its value fails to parse.
                if (nPos > 0 && string.Equals(sCurrent, sSection, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(sLine.Substring(0, nPos).Trim(), sKey, StringComparison.OrdinalIgnoreCase))
                {
                    int nValue;
                    return int.TryParse(sLine.Substring(nPos + 1).Trim(), out nValue) ? nValue : nDefault;
                }
            }
            return nDefault;
        }
    }
}
