/*
 * Reads a launcher XML file once into a shared instance and looks up, under a command element, the
 * child text that matches an OS name, falling back to a default child. GetInstance fills in the
 * default file name when XmlFile is unset, then builds the single instance, whose constructor
 * loads the file. XmlFile must therefore be set before the first GetInstance call. Status reports
 * whether loading found the file, and GetCmdText reads the loaded document.
 */
using System;
using System.IO;
using System.Xml;

namespace Pelranix.Luncher {
    /// <summary>
    /// OSの種類によって実行プログラムを切り替えるためのようにXML形式で格納されているランチャー情報をパースするクラスです。
    /// </summary>
    public class LuncherXml {
        static readonly string DEFAULT_XML_FILENAME = "PelranixLuncher.xml";
        static LuncherXml luncherxml = null;
        static string xmlfile = null;
        private bool filestatus;
        private XmlDocument xmlDoc = new XmlDocument();

        public LuncherXml() {
            try {
                // Only a missing file is caught here; other load errors, such as malformed XML,
                // propagate to the caller.
                xmlDoc.Load(XmlFile);
                filestatus = true;
            }
            catch (FileNotFoundException) {
                filestatus = false;
            }
        }
        /// <summary>
        /// LuncherXmlオブジェクトのシングルトンインスタンスを取得する。
        /// </summary>
        /// <returns>LuncherXmlオブジェクトのシングルトンインスタンス</returns>
        public static LuncherXml GetInstance() {
            // 初回の取得なのでインスタンスを生成しておく。
            if (luncherxml == null) {
                // XmlFile is read only on this first call; changing it later does not reload the
                // shared instance.
                if (XmlFile == null) {
                    XmlFile = DEFAULT_XML_FILENAME;
                }
                luncherxml = new LuncherXml();
            }
            return luncherxml;
        }
        /// <summary>
        /// コンストラクタでファイルが読み込めたかどうかのステータスを返します。
        /// </summary>
        public bool Status {
            get { return filestatus; }
        }
        /// <summary>
        /// LuncherXmlオブジェクトが読み込むXMLファイルを格納する。
        /// メンバ変数の値を設定するには、LuncherXmlオブジェクトの
        /// GetInstance()メソッドの呼び出し時もしくは、
        /// LuncherXmlのコンストラクタを呼び出す前に
        /// この値を設定するメソッドをコールする必要がある。
        /// </summary>
        public static String XmlFile {
            get { return xmlfile; }
            set { xmlfile = value; }
        }
        /// <summary>
        /// XML情報から実行ファイル名のテキストを返すメソッド
        /// </summary>
        /// <param name="tagname">ツリー形式のXMLのタグ名に対応するOS種別で、"PelranixGetOsTypeString"で得られる値。</param>
        /// <param name="cmdname">getElementsByTagNameで使われるXMLデータのルート要素タグ名。&lt;command&gt;のタグに設定した値に対応する。</param>
        /// <returns>指定したタグ名に対応したテキストを返します。ただし、指定したタグがなければ&lt;default&gt;のタグに対応するテキストを返す。どちらもなければ'null'を返します。</returns>
        public string GetCmdText(string tagname, string cmdname) {
            string ret = null;
            // Only the first element with the command name is searched, and its child elements are
            // compared by name ignoring case.
            XmlNodeList nodelist = xmlDoc.GetElementsByTagName(cmdname);
            if (nodelist.Count > 0) {
                foreach (XmlNode node in nodelist[0]) {
                    if (node.NodeType == XmlNodeType.Element) {
                        // An exact match wins and stops the scan, while a default child only fills
                        // ret until then. With children default "a" and win7 "b", tagname "WIN7"
                        // yields "b"; with no match, the last default child's text is used.
                        if (tagname.ToLower() == node.Name.ToLower()) {
                            ret = node.InnerText;
                            break;
                        }
						else if (node.Name.ToLower() == "default") {
							ret = node.InnerText;
						}
                    }
                }
            }
            return ret;
        }
    }
}
