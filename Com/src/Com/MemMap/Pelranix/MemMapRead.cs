/*
 * Reads text from an existing named memory-mapped file that another party created, such as
 * MemMapWrite. The constructor opens the mapping by name. Read decodes the whole view with
 * StreamReader into the caller's StringBuilder. Close disposes the mapping, and the finalizer also
 * calls it. sErrMsg keeps the last exception message and is cleared by each successful Open or
 * Read.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace Com.MemMap.Pelranix
{
    class MemMapRead
    {
        private MemoryMappedFile m_mmf = null;
        public string sErrMsg = "";


        // コンストラクター    引数有り
        public MemMapRead(string sMemMapFile)
        {
            Console.WriteLine("c#MemMapped::MemMapRead::クラスのコンストラクターが呼ばれました");
            Open(sMemMapFile);
        }

        // デストラクタ－
        ~MemMapRead()
        {
            Console.WriteLine("c#MemMapped::MemMapRead::クラスのデストラクターが呼ばれました");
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
        public bool Open(string sMemMapFile)
        {
            // Releases any mapping already held, so reopening under another name does not keep the
            // old handle.
            Close();
            try
            {
                m_mmf = MemoryMappedFile.OpenExisting(sMemMapFile);
                sErrMsg = "";
            }
            catch (System.Exception e)
            {
                sErrMsg = e.Message;
                Console.WriteLine("c#MemMapped::Open::catch::" + sErrMsg);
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


        // 読込み
        public int Read(ref StringBuilder readData)
        {
            // The result is -1 when there is no mapping or the read fails; otherwise it is the
            // character count of the text read.
            int rtn = -1;
            string sWork = "";

            if (m_mmf == null)
            {
                return rtn;
            }
            try
            {
                using (MemoryMappedViewStream stream = m_mmf.CreateViewStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The view spans the whole mapping, so the result also holds whatever
                        // follows the written text, not only the text up to the writer's trailing
                        // tab.
                        sWork = reader.ReadToEnd();
                    }
                }
                readData.Clear();
                readData.Append(sWork);
                rtn = readData.Length;
                sErrMsg = "";
            }
            catch (System.Exception e)
            {
                sErrMsg = e.Message;
                Console.WriteLine("c#MemMapped::Read::catch::" + sErrMsg);
            }
            return rtn;
        }

    }  // End Class
}
