using System.IO;
using System.Text.Json;

namespace Torrivik.Game.Unity {
	/// <summary>
	/// Writes an object to a file as indented JSON and reads it back, through System.Text.Json.
	/// Only public properties are kept.
	/// </summary>
	public static class JsonSerializer {

		private static readonly JsonSerializerOptions OPTIONS = new JsonSerializerOptions { WriteIndented = true };

		public static void Serialize<T>(string path, T obj) {
			File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(obj, OPTIONS));
		}

		public static T Deserialize<T>(string path) {
			return System.Text.Json.JsonSerializer.Deserialize<T>(File.ReadAllText(path));
		}
	}
}
