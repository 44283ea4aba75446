using UnityEngine;

/// <summary>
/// This component can create a cutscene popup and feed it the selected data.
/// </summary>
public class CutsceneDataMain : MonoBehaviour {
	/// <summary>
	/// Action definition
	/// </summary>
	[System.Serializable]
	public class Action {
		/// <summary>
		/// the action to do
		/// </summary>
		public string mAction;
		/// <summary>
		/// aditional action data (if needed)
		/// </summary>
		public string mActionData;
	}
	/// <summary>
	/// Cutscene Data Definition
	/// </summary>
	[System.Serializable]
	public class CutsceneData {
		/// <summary>
		/// One line of a cutscene: who speaks, which text and voiceover to use, and what actions
		/// run with it.
		/// </summary>
		public Sprite mSpeakerImg;
		public string mTextID = "";
		public string mSpeaker = "";
		public string mVoiceover = "";
		public Action[] mActions;
		public float mTimeDelay;
	}
	[System.Serializable]
	public class CutsceneDataGroup {
		/// <summary>
		/// A group is one cutscene; its entries are addressed by index through the static getters.
		/// </summary>
		public CutsceneData[] mCutsceneDatas;
	}
	/// <summary>
	/// All cutscenes
	/// </summary>
	public CutsceneDataGroup[] Cutscenes;


	/// <summary>
	/// The first instance to wake becomes the store. Later ones destroy their whole GameObject.
	/// </summary>
	private static CutsceneDataMain _mInstance;

	private void Awake() {
		if (_mInstance != null ) {
			Destroy(gameObject);
			return;
		}
		_mInstance = this;
	}

	/// <summary>
	/// Returns null until an instance has woken.
	/// </summary>
	public static CutsceneDataGroup[] GetCutsceneDataGroups() {
		if (_mInstance != null ) {
			return _mInstance.Cutscenes;
		}
		return null;
	}

	public static CutsceneDataGroup GetCutsceneDataGroup(int pIx) {
		if (_mInstance != null && _mInstance.Cutscenes != null && pIx >= 0 && pIx < _mInstance.Cutscenes.Length) {
			return _mInstance.Cutscenes[pIx];
		}
		return null;
	}

	/// <summary>
	/// Returns 0 when there is no instance or pIx is outside Cutscenes.
	/// </summary>
	public static int GetCutsceneDataSize(int pIx) {
		if (_mInstance != null && _mInstance.Cutscenes != null && pIx >= 0 && pIx < _mInstance.Cutscenes.Length) {
			return _mInstance.Cutscenes[pIx].mCutsceneDatas.Length;
		}
		return 0;
	}
	/// <summary>
	/// Gets the cutscene data.
	/// </summary>
	/// <returns>The cutscene data.</returns>
	/// <param name="pIx">P ix.</param>
	/// <param name="pDataIx">P data ix.</param>
	public static CutsceneData GetCutsceneData(int pIx, int pDataIx) {
		// Returns null when there is no instance, pIx is outside Cutscenes, or pDataIx is not
		// below the group's length.
		if (_mInstance != null && _mInstance.Cutscenes != null && pIx >= 0 && pIx < _mInstance.Cutscenes.Length) {
			CutsceneDataGroup xGroup = _mInstance.Cutscenes [pIx];
			if (xGroup.mCutsceneDatas != null && xGroup.mCutsceneDatas.Length > pDataIx)
				return xGroup.mCutsceneDatas [pDataIx];
		}
		return null;
	}
}
