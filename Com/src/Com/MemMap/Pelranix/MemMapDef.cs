/*
 * Shared constants: window class name strings, two name strings, a default capacity, a ten-space
 * string, and the tab delimiter as both a string and a char.
 */
using System;

namespace Com.MemMap.Pelranix
{
    class MemMapDef
    {
        public const string csAppFrameWin   = "ApplicationFrameWindow";
        public const string csWinUICoreWin  = "Windows.UI.Core.CoreWindow";
        public const string csChromeWidgetWin = "Chrome_WidgetWin_1";

        public const string MEMMAP_TRAY     = "MemMap_Tray";
        public const string MEMMAP_PELRANIX     = "MemMap_Pelranix";
        /// <summary>
        /// 1 * 1024 = 1024 bytes; MemMapWrite's one-argument constructor uses it.
        /// </summary>
        public const Int64 MEMMAP_CAPACITY_DEFAULT = 1 * 1024;
        public const string csSpace10 = "          ";
        public const string csTab = "\t";
        public const char ccTab = '\t';
    }
}
