using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game.Unity {
	/// <summary>
	/// Loads resources of one type and keeps them by a short name, so callers can play a sound by
	/// name without its folder. Each Load reads the resource again and replaces what was kept.
	/// </summary>
	public static class UnityResourceManager<T> where T : UnityEngine.Object {

		private static readonly IDictionary<string, T> resources = new Dictionary<string, T>();

		/// <summary>
		/// Keeps the resource under alternativeName, or else under the last part of path: "Se/cancel"
		/// is kept as "cancel".
		/// </summary>
		public static T Load(string path, string alternativeName) {
			T resource = Resources.Load<T>(path);
			resources[alternativeName ?? path.Substring(path.LastIndexOf('/') + 1)] = resource;
			return resource;
		}

		/// <summary>
		/// Null when nothing was loaded under that name.
		/// </summary>
		public static T Get(string name) {
			T resource;
			resources.TryGetValue(name, out resource);
			return resource;
		}
	}
}
