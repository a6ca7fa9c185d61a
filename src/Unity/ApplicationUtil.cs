using System.IO;
using UnityEngine;

namespace Torrivik.Game.Unity {
	/// <summary>
	/// The game's folders, each ending in one separator so a file name can be appended. They are
	/// built on each read, so a change to Application's folders shows at once.
	/// </summary>
	public static class ApplicationUtil {

		/// <summary>
		/// The game's folder, where the editor's data/ slots go.
		/// </summary>
		public static string applicationPath {
			get {
				return WithSeparator(Application.dataPath);
			}
		}

		/// <summary>
		/// Where keyConfig.dat and saveData.dat go.
		/// </summary>
		public static string applicationDataPath {
			get {
				return WithSeparator(Application.persistentDataPath);
			}
		}

		private static string WithSeparator(string path) {
			return path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		}
	}
}
