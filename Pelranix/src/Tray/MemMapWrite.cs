/*
 * Creates a new named memory-mapped file of fixed capacity and writes text into it for another
 * process to open. Both constructors call Create, Write encodes the string through a StreamWriter
 * from the start of the view, and Close, which the finalizer also runs, disposes the map. Errors
 * come back as false, with the message kept in sErrMsg.
 */
using System;
using System.IO.MemoryMappedFiles;


namespace Pelranix.Tray
{

    // 【ホストライブラリ】
    class MemMapWrite
    {
        private MemoryMappedFile m_mmf = null;
        private string sErrMsg = "";


        // コンストラクタ
        // メモリマップドファイル名のみで呼ばれた場合はsizeはデフォルト値を設定す
        public MemMapWrite(string sMemMapFile)
        {
            System.Console.Write("MemMapWrite クラスのコンストラクターが呼ばれました\n");
            Create(sMemMapFile, MemMapDef.MEMMAP_CAPACITY_DEFAULT);	            // 共有メモリの作成
		}

        public MemMapWrite(string sMemMapFile, long capacity)
        {
            System.Console.Write("MemMapWrite クラスのコンストラクターが呼ばれました\n");
            Create(sMemMapFile, capacity);	            // 共有メモリの作成
		}

        ~MemMapWrite()
        {
            System.Console.Write("MemMapWrite クラスのデストラクターが呼ばれました\n");

		    Close();	// マップドファイルの解放
	    }

        // 作成済みかチェックする
        public bool IsOk()
        {
		    if( m_mmf == null ){
			    return false;
		    }
		    return true;
	    }

	    // 共有メモリを作成する
        public bool Create(string sMemMapFile, long capacity)
        {
		    Close();

		    try{
                // CreateNew throws if a map with this name already exists, so a second writer
                // under the same name gets false. Capacity is in bytes and is 1024 when the
                // constructor is not given one.
                m_mmf = MemoryMappedFile.CreateNew(sMemMapFile, capacity);
			    sErrMsg = "";
            }
		    catch(System.Exception e){
                sErrMsg = e.Message;
                System.Console.Write(sErrMsg);
			    m_mmf = null;   
			    return false;
		    }
		    return true;
	    }

        //解放
        public void Close()
        {
            if (m_mmf != null)
            {
                m_mmf.Dispose();
                m_mmf = null;
            }
        }

        //書き込み
        public bool Write(string writeData)
        {
            // 初期化されていない場合はエラー.
            if (m_mmf == null)
            {
                return false;
            }

            // ビューストリームの生成する
            try
            {
                using (System.IO.MemoryMappedFiles.MemoryMappedViewStream vs = m_mmf.CreateViewStream())
                {
                    //文字が取得できるストリームを作る
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(vs))
                    {
                        // The appended tab marks where the data ends, because each Write starts
                        // again at offset 0 and shorter text leaves older bytes after it. Text
                        // that does not fit the capacity makes the writer throw, and Write returns
                        // false.
                        writeData = writeData + MemMapDef.csTab;  //取得の時、以下の文字までを取得する。

                        writer.Write(writeData);
                    }
                }
                sErrMsg = "";
            }
            catch (System.Exception e)
            {
                sErrMsg = e.Message;
                System.Console.Write(sErrMsg);
                return false;
            }
            return true;
        }

    }

}
