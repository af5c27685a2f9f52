/*
 * Reads a native memory block once into a managed struct with a fixed sequential layout, then
 * exposes each field of that copy through a get/set property. After the constructor, every
 * property works only on the private copy. Nothing in the class writes the struct back with
 * Marshal.StructureToPtr, so setters change the managed value and never the memory behind the
 * pointer.
 */
namespace Pelranix.CapsuleDll.Lowlevel
{
    using System;
    using System.Runtime.InteropServices;

    internal class PelranixKeyStructure
    {
        /// <summary>
        /// Sequential layout keeps the fields in declaration order so the copy lines up with the
        /// native block; reordering, adding or retyping a field shifts every later offset. Each
        /// IntPtr field is 4 bytes in a 32-bit process and 8 in a 64-bit one, so offsets after the
        /// first pointer depend on process bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PETEKEY
        {
            public uint type;
            public IntPtr hwnd;
            public IntPtr parent;
            public UInt32 x;
            public UInt32 y;
            public UInt32 cx;
            public UInt32 cy;
            public UInt32 ID;
            public IntPtr name;
            public IntPtr onFocus;
            public IntPtr onUnfocus;
            public IntPtr onSelect;
            public IntPtr onUnselect;
            public IntPtr onSelected;
            public UInt32 preMode;
            public UInt32 Mode;
            public IntPtr color;
            public UInt32 wleft;
            public UInt32 wtop;
            public UInt32 wright;
            public UInt32 wbottom;
        }

        /// <summary>
        /// Held by value, so each PelranixKeyStructure owns an independent snapshot; only the
        /// constructor fills it from native memory.
        /// </summary>
        PETEKEY hPelranixKey;

        /// <summary>
        /// hkey must point to readable memory at least as large as PETEKEY; PtrToStructure copies
        /// the fields once, so later changes to that native memory are not seen through these
        /// properties.
        /// </summary>
        public PelranixKeyStructure(IntPtr hkey)
        {
            hPelranixKey = (PETEKEY)Marshal.PtrToStructure(hkey, typeof(PETEKEY));
        }

        public UInt32 PetekeyType
        {
            get { return hPelranixKey.type; }
            set { hPelranixKey.type = value; }
        }
        public IntPtr PetekeyHwnd
        {
            get { return hPelranixKey.hwnd; }
            set { hPelranixKey.hwnd = value; }
        }

        public IntPtr PetekeyParent
        {
            get { return hPelranixKey.parent; }
            set { hPelranixKey.parent = value; }
        }

        public UInt32 PetekeyX
        {
            get { return hPelranixKey.x; }
            set { hPelranixKey.x = value; }
        }

        public UInt32 PetekeyY
        {
            get { return hPelranixKey.y; }
            set { hPelranixKey.y = value; }
        }

        public UInt32 PetekeyCX
        {
            get { return hPelranixKey.cx; }
            set { hPelranixKey.cx = value; }
        }

        public UInt32 PetekeyCY
        {
            get { return hPelranixKey.cy; }
            set { hPelranixKey.cy = value; }
        }

        public UInt32 PetekeyID
        {
            get { return hPelranixKey.ID; }
            set { hPelranixKey.ID = value; }
        }

        /// <summary>
        /// Like the other pointer-typed properties this returns the raw IntPtr; the class never
        /// reads text or calls anything through it, so callers must marshal it themselves.
        /// </summary>
        public IntPtr PetekeyName
        {
            get { return hPelranixKey.name; }
            set { hPelranixKey.name = value; }
        }

        public IntPtr PetekeyOnFocus
        {
            get { return hPelranixKey.onFocus; }
            set { hPelranixKey.onFocus = value; }
        }

        public IntPtr PetekeyOnUnfocus
        {
            get { return hPelranixKey.onUnfocus; }
            set { hPelranixKey.onUnfocus = value; }
        }

        public IntPtr PetekeyOnSelect
        {
            get { return hPelranixKey.onSelect; }
            set { hPelranixKey.onSelect = value; }
        }

        public IntPtr PetekeyOnUnselect
        {
            get { return hPelranixKey.onUnselect; }
            set { hPelranixKey.onUnselect = value; }
        }

        public IntPtr PetekeyOnSelected
        {
            get { return hPelranixKey.onSelected; }
            set { hPelranixKey.onSelected = value; }
        }

        public UInt32 PetekeyPreMode
        {
            get { return hPelranixKey.preMode; }
            set { hPelranixKey.preMode = value; }
        }

        public UInt32 PetekeyMode
        {
            get { return hPelranixKey.Mode; }
            set { hPelranixKey.Mode = value; }
        }

        public IntPtr PetekeyColor
        {
            get { return hPelranixKey.color; }
            set { hPelranixKey.color = value; }
        }

        public UInt32 PetekeyWleft
        {
            get { return hPelranixKey.wleft; }
            set { hPelranixKey.wleft = value; }
        }

        public UInt32 PetekeyWtop
        {
            get { return hPelranixKey.wtop; }
            set { hPelranixKey.wtop = value; }
        }

        public UInt32 PetekeyWright
        {
            get { return hPelranixKey.wright; }
            set { hPelranixKey.wright = value; }
        }

        public UInt32 PetekeyWbottom
        {
            get { return hPelranixKey.wbottom; }
            set { hPelranixKey.wbottom = value; }
        }
    }
}
