/*
 * Opens a named memory-mapped file that another party has already created and reads its whole
 * contents as text. The constructor opens the map, Read decodes the view through a StreamReader,
 * and Close, which the finalizer also runs, releases the handle. Failures come back as return
 * values, with the message kept in the public sErrMsg.
 */
using System;
using System.IO.MemoryMappedFiles;


namespace Pelranix.Tray
{

    // 【ホストライブラリ】
    class MemMapRead
    {
        private MemoryMappedFile m_mmf = null;

        public string sErrMsg = "";



        // コンストラクタ
        public MemMapRead(string sMemMapFile)
        {
            System.Console.Write("MemMapRead クラスのコンストラクターが呼ばれました\n");
            Open(sMemMapFile);	            // 共有メモリファイルのオープン
        }

        ~MemMapRead()
        {
            System.Console.Write("MemMapRead クラスのデストラクターが呼ばれました\n");
            Close();	// マップドファイルの解放
		}

        // オープン済みかチェックする
        public bool IsOk()
        {
		    if( m_mmf == null ){
			    return false;
		    }
		    return true;
	    }

	    // 共有メモリのオープン
        public bool Open(string sMemMapFile)
        {
		    // Releasing any earlier handle first lets Open be called again to retry or switch
		    // maps. OpenExisting throws when no map of that name exists yet, and the catch then
		    // returns false.
		    Close();

		    try{
                m_mmf = MemoryMappedFile.OpenExisting(sMemMapFile);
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



        //読み込み
        //文字列を受け取り、サイズを返す。
        // この処理では、ターゲットの文字列があるかどうかのチェックは行わない。
        // 結果を出力用パラメータに返す
        public int Read(ref System.Text.StringBuilder readData)
        {
            // -1 means the map is not open or the read failed, and in both cases readData is not
            // changed.
            int iSize = -1;
            string sTmp = "";

            // 初期化されていない場合はエラー.
            if (m_mmf == null)
            {
                return iSize;
            }

            // ビューストリームの生成する
            try
            {

                using (System.IO.MemoryMappedFiles.MemoryMappedViewStream vs = m_mmf.CreateViewStream())
                {
                    //文字が取得できるストリームを作る
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(vs))
                    {
                        // ReadToEnd reads the full view, not only what a writer stored, so the
                        // text keeps the writer's trailing tab and any bytes after it.
                        sTmp = reader.ReadToEnd();
                    }
                }

                //受け取りデータを返す
                readData.Clear();
                readData.Append(sTmp);
                // バッファをコピーして返す
                iSize = readData.Length;
                sErrMsg = "";
            }

            catch (System.Exception e)
            {
                sErrMsg = e.Message;
                System.Console.Write(sErrMsg);
            }
            return iSize;
        }

    }

}
