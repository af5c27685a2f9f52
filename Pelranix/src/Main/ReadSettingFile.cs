using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Pelranix.Main
{

	/// <summary>
	/// PelranixReadSettingFile.PelranixReadSettingFile(Ver2.0)
	///		g̓ǂݏo
	/// </summary> 
	class ReadSettingFile {
		
		/// <summary>
		///	load
		///		t@Cǂݏo
		/// </summary>
		///	@param sFileName	t@C
		///	@return ~sFileName			@t@COݎ
		///			NGt@COݎ
		public static ArrayList load(string sFileName) {
			// Callers of this overload cannot tell a read failure from an empty file: both give an
			// empty list.
			var al = new ArrayList();
			load(sFileName, al);
			return al;
		}

		/// <summary>
		///	load
		///		t@Cǂݏo
		/// </summary>
		///	@param sFileName	t@C
		///	@param al		ǂݍ̂tŁAzɊi[
		///	@return	t@CǍݎG[
		///			G[
		public static int load(string sFileName, ArrayList al) {
			// Returns the number of kept lines, or -1 if opening or reading throws; lines already
			// added before a failure stay in al.
			string fileName = sFileName;
			string lineString = "";
			int read = 0;

			// ЂȂ
			try {
				using (var streamReader = new StreamReader(fileName, Encoding.GetEncoding("Shift_JIS"))) {
					// ЂȂőJԂA͂// ͓ǂݍ܂
					while ((lineString = streamReader.ReadLine()) != null) {
						// Blank lines and lines starting with '#' are skipped; the file is read as
						// Shift_JIS.
						if (!(lineString == "") && !(lineString[0] == '#')) {
							al.Add(lineString);
							read++;
						}
					}
				}
			} catch (Exception e) {
				Console.WriteLine("c#PelranixReadSetting2::load" + e.Message);
				read = -1;
			}
			return read;
		}

		/// <summary>
		///	load
		///		t@Cǂݏo
		/// </summary>
		///	@param sFileName	t@C
		///	@param sTagCD		ĝ݈ꕔ
		///	@return ~sTagCD	gݎ
		///			NGgݎ
		public static string GetParameter(string sFileName, string sTagCD) {
			const char END_OF_PARAMETER = '"';

			string fileName = sFileName;
			string lineString = "";
			string retstr = "";

			// ЂȂ
			try {
				using (var streamReader = new StreamReader(fileName, Encoding.GetEncoding("Shift_JIS"))) {
					// ЂȂőJԂA͂// ͓ǂݍ܂
					while ((lineString = streamReader.ReadLine()) != null) {
						if (!(lineString == "") && !(lineString[0] == '#')) {
							// Every line whose key, before '=', is the tag overwrites retstr, so the
							// last match in the file wins.
							int idx = lineString.IndexOf(sTagCD);
							if (idx >= 0 && lineString.Split('=')[0].Trim() == sTagCD) {
								int start = idx + sTagCD.Length;
								if (start < lineString.Length) {
									retstr = lineString.Substring(start);
									// Spaces around '=' are dropped.
									retstr = retstr.Trim();
									if (retstr.StartsWith("=")) {
										retstr = retstr.Substring(1).Trim();
										// Strips double quotes at both ends, so "abc" in the file
										// yields abc.
										retstr = retstr.Trim(END_OF_PARAMETER);
									} else {
										retstr = "";
									}
								}
							}
						}
					}
				}
			} catch (Exception e) {
				Console.WriteLine("c#PelranixReadSetting2::load" + e.Message);
			}
			return retstr;
		}

		/// <summary>
		///	IsEqualStr
		///		t@Cz̓ꂩҁiෂ啶ʁj
		/// </summary>
		///	@param sFileName	t@C
		///	@param sTag		r
		///	@return ~sTag		zݎ
		///			NG	zݎ
		public static bool IsEqualStr(string sFileName, string sTag) {
			return IsEqualStr(load(sFileName), sTag);
		}

		/// <summary>
		///	IsEqualStr
		///		z̓ꂩҁiෂ啶ʁj
		/// </summary>
		///	@param array	t@Cǂݍނz
		///	@param sTag		r
		///	@return ~sTag		zݎ
		///			NG	zݎ
		public static bool IsEqualStr(ArrayList array, string sTag) {
			if (array.Count <= 0) {
				return false;
			}
			foreach (string line in array) {
				// Matches when the whole tag equals a line or any line occurs inside the tag, so a
				// short line like "a" matches many tags.
				if (sTag == line || sTag.IndexOf(line) >= 0) {
					return true;
				}
			}
			return false;
		}
	}
}
