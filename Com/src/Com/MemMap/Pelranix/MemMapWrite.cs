/*
 * Creates a new named memory-mapped file and writes text into it, so that other code can open it
 * by name, as MemMapRead does. Both constructors call Create, and the one-argument form uses a
 * 1024-byte capacity. Write encodes the text with StreamWriter from the start of a fresh view and
 * appends a tab delimiter. Close disposes the mapping, and the finalizer also calls it.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace Com.MemMap.Pelranix
{
    class MemMapWrite
    {
        private MemoryMappedFile m_mmf = null;
        private string sErrMsg = "";


        // コンストラクター    引数有り
        public MemMapWrite(string sMemMapFile)
        {
            Console.WriteLine("c#MemMapped::MemMapWrite::クラスのコンストラクターが呼ばれました");
            Create(sMemMapFile, MemMapDef.MEMMAP_CAPACITY_DEFAULT);
        }

        // コンストラクター
        public MemMapWrite(string sMemMapFile, long capacity)
        {
            Console.WriteLine("c#MemMapped::MemMapWrite::クラスのコンストラクターが呼ばれました");
            Create(sMemMapFile, capacity);
        }

        // デストラクタ－
        ~MemMapWrite()
        {
            Console.WriteLine("c#MemMapped::MemMapWrite::クラスのデストラクターが呼ばれました");
            Close();
        }

        // 確認
        public bool IsOk()
        {
            if (m_mmf == null)
            {
                return false;
            }
            return true;
        }


        // 接続
        public bool Create(string sMemMapFile, long capacity)
        {
            // Drops any earlier mapping first. CreateNew throws if the name is already in use,
            // which leaves m_mmf null and IsOk false.
            Close();
            try
            {
                m_mmf = MemoryMappedFile.CreateNew(sMemMapFile, capacity);
                sErrMsg = "";
            }
            catch (System.Exception e)
            {
                sErrMsg = e.Message;
                Console.WriteLine("c#MemMapped::Create::catch::" + sErrMsg);
                m_mmf = null;
                return false;
            }
            return true;
        }


        // 切断
        public void Close()
        {
            if (m_mmf != null)
            {
                m_mmf.Dispose();
                m_mmf = null;
            }
        }


        // 書込み
        public bool Write(string writeData)
        {
            if (m_mmf == null)
            {
                return false;
            }
            try
            {
                // Each call starts a new view at offset 0, so it overwrites earlier data, and
                // bytes beyond the new text keep their old values.
                using (MemoryMappedViewStream stream = m_mmf.CreateViewStream())
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        // 区切り記号追加
                        writeData += MemMapDef.csTab;
                        // Example: Write("abc") stores 'a', 'b', 'c' and a tab in the first four
                        // bytes. Text longer than the capacity makes the write fail, and the
                        // method returns false.
                        writer.Write(writeData);
                    }
                }
                sErrMsg = "";
            }
            catch (System.Exception e)
            {
                sErrMsg = e.Message;
                Console.WriteLine("c#MemMapped::Write::catch::" + sErrMsg);
                return false;
            }
            return true;
        }


    }  // End Class
}
