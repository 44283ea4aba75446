/*
 * Creates dialog boxes from prefabs on the scene's canvas. Static calls forward to the single
 * instance that survives scene loads. Each spawn method gets a new dialog from GetDialog and sets
 * its text and optional callback. It then calls Fade(true, 0.3f, 0.2f) and
 * ToogleDieOnFadeout(true) on it. The component adds its "SpawnDialog" handler in Start and
 * removes it in OnDestroy, so the handler is registered exactly while the object lives.
 */
using UnityEngine;

public class DialogSpawner : MonoBehaviour {

    private enum DialogTypes {
        Info,
        YesNo,
        TextEntry
    } 
    /// <summary>
    /// The static SpawnDialog methods use this without a null check, so they work only after some
    /// DialogSpawner has run Awake.
    /// </summary>
    private static DialogSpawner  _mInstance = null;

    public GameObject PrefabDialogInfo;
	public GameObject PrefabDialogYesNo;
    public GameObject PrefabDialogEntry;

    /// <summary>
    /// Looked up again on every GetDialog call, so a dialog goes onto whichever canvas the current
    /// scene has.
    /// </summary>
    private Canvas mCanvas;

    /// <summary>
    /// A later copy, for example from reloading a scene that contains one, destroys its whole
    /// GameObject and returns before touching _mInstance, so the first instance stays.
    /// </summary>
    private void Awake() {
        if (_mInstance != null)  {
            Destroy(this.gameObject);
            return;
        }

        _mInstance = this;
        DontDestroyOnLoad(this);
    }

    private void Start() {
        AddEventHandlers();
    }

    private void OnDestroy() {
        RemoveEventHandlers();
    }

    private void AddEventHandlers() {
        GameEventManagerIc.AddHandler("SpawnDialog", DialogEventHandler);
    }

    private void RemoveEventHandlers() {
        GameEventManagerIc.RemoveHandler("SpawnDialog", DialogEventHandler);
    }

    private void DialogEventHandler(GameEventIc pEvent) {
    }

    private void FindCanvas() {
        // FindObjectOfType returns one active Canvas; with several canvases which one is not
        // specified, and with none mCanvas is null and the parent access in GetDialog throws.
        mCanvas = (Canvas)FindObjectOfType(typeof(Canvas));        
    }

    private GameObject GetDialog(DialogTypes pDialogType) {
        FindCanvas();
        GameObject _vDialogPrefab = null;
        if (pDialogType == DialogTypes.Info) {
            _vDialogPrefab = this.PrefabDialogInfo;
        }
        else if (pDialogType == DialogTypes.TextEntry) {
            _vDialogPrefab = this.PrefabDialogEntry;
        }
        else if (pDialogType == DialogTypes.YesNo) {
            _vDialogPrefab = this.PrefabDialogYesNo;
        }
        // Instantiate already parents the dialog to the canvas; SetParent with true keeps its
        // world position. Zeroing both offsets puts the dialog's edges exactly on its anchors, so
        // anchors stretched over the parent make it fill the canvas.
        GameObject _vDialog = Instantiate(_vDialogPrefab, new Vector3(0, 0, 0), Quaternion.identity, mCanvas.gameObject.transform);
        _vDialog.transform.SetParent(mCanvas.gameObject.transform, true);
        RectTransform _vRect = _vDialog.GetComponent<RectTransform>();
        _vRect.offsetMax = Vector2.zero;
        _vRect.offsetMin = Vector2.zero;
        return _vDialog;
    }

    /// <summary>
    /// A null or empty button text keeps whatever label the prefab already has.
    /// </summary>
    public void _SpawnDialogInfo(string pInfoText, string pOkButtonText) {
        DialogInfo _vDialog = GetDialog(DialogTypes.Info).GetComponent<DialogInfo>();
        _vDialog.SetInstructionText(pInfoText);
        if (!string.IsNullOrEmpty(pOkButtonText)) {
            _vDialog.SetButtonText(pOkButtonText);
        }
        _vDialog.Fade(true, 0.3f, 0.2f);
        _vDialog.ToogleDieOnFadeout(true);
    }

    /// <summary>
    /// Both button texts are passed through unchecked, unlike the info dialog; a null callback is
    /// simply not added.
    /// </summary>
    public void _SpawnDialogYesNo(string pInfoText, string pOkButtonText, string pCancelButtonText, DialogYesNo.DialogResponse pDelegate) {
        DialogYesNo _vDialog = GetDialog(DialogTypes.YesNo).GetComponent<DialogYesNo>();
        _vDialog.SetInstructionText(pInfoText);
        _vDialog.SetButtonText(pOkButtonText, pCancelButtonText);
        if (pDelegate != null) {
            _vDialog.AddDelegate(pDelegate);
        }        
        _vDialog.Fade(true, 0.3f, 0.2f);
        _vDialog.ToogleDieOnFadeout(true);
    }

    /// <summary>
    /// Same sequence as the yes/no dialog, but the callback type is the text-entry one that
    /// receives the entered text.
    /// </summary>
    public void _SpawnDialogEntry(string pInfoText, string pOkButtonText, string pCancelButtonText, DialogTextEntry.GetEnteredText pDelegate) {
        DialogTextEntry _vDialog = GetDialog(DialogTypes.TextEntry).GetComponent<DialogTextEntry>();
        _vDialog.SetInstructionText(pInfoText);
        _vDialog.SetButtonText(pOkButtonText, pCancelButtonText);
        if (pDelegate != null) {
            _vDialog.AddDelegate(pDelegate);
        }        
        _vDialog.Fade(true, 0.3f, 0.2f);
        _vDialog.ToogleDieOnFadeout(true);
    }
    
    /// <summary>
    /// Static entry points; each forwards its arguments unchanged to the instance method of the
    /// same kind.
    /// </summary>
    public static void SpawnDialogInfo(string pInfoText, string pOkButtonText) {
        _mInstance._SpawnDialogInfo(pInfoText, pOkButtonText);
    }

    public static void SpawnDialogYesNo(string pInfoText, string pOkButtonText, string pCancelButtonText, DialogYesNo.DialogResponse pDelegate) {
        _mInstance._SpawnDialogYesNo(pInfoText, pOkButtonText, pCancelButtonText, pDelegate);
    }

    public static void SpawnDialogEntry(string pInfoText, string pOkButtonText, string pCancelButtonText, DialogTextEntry.GetEnteredText pDelegate) {
        _mInstance._SpawnDialogEntry(pInfoText, pOkButtonText, pCancelButtonText, pDelegate);
    }  
}
