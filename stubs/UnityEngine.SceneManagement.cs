// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): the scenes are built in code by
// the start, which registers them here by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {

	public static class SceneManager {
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();

		/// <summary>Every object whose root was not kept by DontDestroyOnLoad leaves the scene, then the named scene is built.</summary>
		public static void LoadScene (string sceneName) {
			foreach (var o in Engine.objects.ToList ()) {
				if (!o.transform.root.gameObject.kept) {
					Object.Destroy (o);
				}
			}
			scenes [sceneName] ();
		}
	}
}
