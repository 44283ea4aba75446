// Stand-in for Unity UI controls: Selectable, Button, Toggle, ToggleGroup, Slider, InputField, Dropdown and ScrollRect, with Unity's value rules and events.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;

		// As in Unity, an enabled CanvasGroup above that is not interactable switches the control off.
		public bool IsInteractable()
		{
			// Every CanvasGroup up to the root counts here; Unity stops at a group that has
			// ignoreParentGroups set, and this CanvasGroup has no such setting.
			for (Transform lT = transform; lT != null; lT = lT.parent)
			{
				CanvasGroup lG = lT.GetComponent<CanvasGroup>();
				if (lG != null && lG.enabled && !lG.interactable) return false;
			}
			return interactable;
		}

		// Nothing in the game reads which control is selected.
		public void Select() { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public UnityEvent onClick = new UnityEvent();

		public void OnPointerClick(PointerEventData pEventData)
		{
			// Any pointer button clicks here; Unity's Button reacts only to the left button.
			if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
		}

		internal override string ScreenInfo() => IsInteractable() ? "[button]" : "[button, disabled]";
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[SerializeField] bool mIsOn;
		[SerializeField] ToggleGroup mGroup;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public bool isOn
		{
			get => mIsOn;
			set
			{
				if (mIsOn == value) return;
				mIsOn = value;
				// In a group one toggle stays on unless the group allows all off.
				if (mGroup != null && mGroup.isActiveAndEnabled && isActiveAndEnabled && (mIsOn || (!mGroup.AnyTogglesOn() && !mGroup.allowSwitchOff)))
				{
					mIsOn = true;
					mGroup.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(mIsOn);
			}
		}

		public ToggleGroup group { get => mGroup; set => SetGroup(value, true); }

		void SetGroup(ToggleGroup pGroup, bool pKeep)
		{
			if (mGroup != null) mGroup.mToggles.Remove(this);
			if (pKeep) mGroup = pGroup;
			if (pGroup == null || !isActiveAndEnabled) return;
			if (!pGroup.mToggles.Contains(this)) pGroup.mToggles.Add(this);
			if (mIsOn) pGroup.NotifyToggleOn(this);
		}

		protected virtual void OnEnable() => SetGroup(mGroup, false);
		protected virtual void OnDisable() => SetGroup(null, false);

		public void OnPointerClick(PointerEventData pEventData)
		{
			// As with Button, the pointer button is not checked here, while Unity's Toggle ignores
			// all but the left button.
			if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
		}

		internal override string ScreenInfo() => mIsOn ? "[toggle on]" : "[toggle off]";
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;
		[System.NonSerialized] internal List<Toggle> mToggles = new List<Toggle>();

		public bool AnyTogglesOn() => mToggles.Exists(t => t.isOn);

		internal void NotifyToggleOn(Toggle pToggle)
		{
			foreach (Toggle lT in mToggles.ToArray()) if (lT != pToggle) lT.isOn = false;
		}

		protected virtual void Start()
		{
			if (!allowSwitchOff && !AnyTogglesOn() && mToggles.Count != 0) mToggles[0].isOn = true;
		}
	}

	public class Slider : Selectable
	{
		[SerializeField] float mValue;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float value
		{
			get => mValue;
			set
			{
				float lV = Mathf.Clamp01(value); // Unity's default range, 0 to 1
				if (lV == mValue) return;
				mValue = lV;
				onValueChanged.Invoke(lV);
			}
		}

		internal override string ScreenInfo() => "[slider " + mValue.ToString(CultureInfo.InvariantCulture) + "]";
	}

	// The text entry of InputField and TMP_InputField: the text, its limit and events, and typing.
	public abstract class InputFieldBase : Selectable
	{
		[SerializeField] string mText = "";
		public int characterLimit;
		public UnityEvent<string> onValueChanged = new UnityEvent<string>(), onEndEdit = new UnityEvent<string>();

		public string text
		{
			get => mText;
			set
			{
				string lV = Limit(value);
				if (lV == mText) return;
				mText = lV;
				onValueChanged.Invoke(mText);
			}
		}

		string Limit(string pText)
		{
			pText = pText ?? "";
			return characterLimit > 0 && pText.Length > characterLimit ? pText.Substring(0, characterLimit) : pText;
		}

		internal void HeadlessType(string pText)
		{
			mText = Limit(pText);
			onValueChanged.Invoke(mText);
			onEndEdit.Invoke(mText);
		}

		internal override string ScreenInfo() => "[input " + Graphic.Quote(mText) + "]";
	}

	public class InputField : InputFieldBase
	{
		// Focus and caret have no effect headless.
		public void ActivateInputField() { }
	}

	public class Dropdown : Selectable
	{
		[System.Serializable]
		public class OptionData
		{
			public string text;
			public OptionData() { }
			public OptionData(string pText) { text = pText; }
		}

		public List<OptionData> options = new List<OptionData>();
		[SerializeField] int mValue;
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();

		public int value
		{
			get => mValue;
			set
			{
				if (value == mValue || options.Count == 0) return;
				mValue = Mathf.Clamp(value, 0, options.Count - 1);
				onValueChanged.Invoke(mValue);
			}
		}

		public void AddOptions(List<string> pOptions)
		{
			foreach (string lS in pOptions) options.Add(new OptionData(lS));
		}

		public void ClearOptions()
		{
			options.Clear();
			mValue = 0;
		}

		internal override string ScreenInfo() => "[dropdown " + Graphic.Quote(mValue < options.Count ? options[mValue].text ?? "" : "") + "]";
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		/// <summary>
		/// A stored number only; in Unity, setting it moves the content, and here nothing moves.
		/// </summary>
		public float horizontalNormalizedPosition;
	}
}
