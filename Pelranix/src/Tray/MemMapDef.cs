/*
 * Holds shared constants: window class name strings, the two shared memory map names, a default
 * map capacity, a ten-space filler and the tab that MemMapWrite appends as a terminator.
 */
using System;

namespace Pelranix.Tray
{
    class MemMapDef
    {
        //定義----------------------------------------------
        public const String csAppFrameWin = "ApplicationFrameWindow";
        public const string csWinUICoreWin = "Windows.UI.Core.CoreWindow";

        public const String MEMMAP_TRAY = "MemMap_Tray";
        public const String MEMMAP_PELRANIX = "MemMap_Pelranix";
        public const long MEMMAP_CAPACITY_DEFAULT = 1024;


        public const string csSpace10 = "          ";

        public const string csTab = "\t";      // 文字定数と文字のtab
        public const char ccTab   = '\t';      // 文字定数と文字のtab

    }
}
