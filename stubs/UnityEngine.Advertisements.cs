// Stand-in for Unity's ad service (UnityEngine.Advertisements): no network and no video. The outcome
// is Finished unless the environment variable ADS_RESULT says Skipped or Failed, or None, when no
// video is ready.
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static string Outcome => Environment.GetEnvironmentVariable ("ADS_RESULT") ?? "Finished";

		public static bool IsReady (string placementId) {
			return Outcome != "None";
		}

		public static void Show (string placementId, ShowOptions showOptions) {
			Debug.Log ("Rewarded video in '" + placementId + "': " + Outcome);
			showOptions.resultCallback (Enum.Parse<ShowResult> (Outcome));
		}
	}
}
