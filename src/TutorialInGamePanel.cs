/*
 * Shows a tutorial help balloon. Setup fills the title and description with translations, falling
 * back to the raw key when a translation is empty. Fade tweens the panel's canvas alpha and scale
 * in or out, and Update hides the object once a fade-out has finished. The skip toggle and Close
 * both remove the help.
 */
using UnityEngine;

public class TutorialInGamePanel : MonoBehaviour
{
  public UnityEngine.UI.Text TextTitle;
  public UnityEngine.UI.Text TextDescription;
  public UnityEngine.UI.Toggle SkipHelpToggle;
  /// <summary>
  /// Set by a fade-in; a fade-out request is ignored unless this is true.
  /// </summary>
  private bool mIsFadingIn;
  private bool mIsFadingOut;
  private float mFadeTimer;
  private void Update()
  {
    if (!this.mIsFadingOut)
      return;
    this.mFadeTimer -= Time.deltaTime;
    // Counts down delay plus duration, so with pTimer 0.3 and pDelay 0.2 the object deactivates
    // about 0.5s after fading out starts.
    if (this.mFadeTimer > 0.0)
      return;
    this.mIsFadingOut = false;
    this.gameObject.SetActive(false);
  }

  public void Fade(bool pFadeIn, float pTimer, float pDelay = 0.0f)
  {
    if (pFadeIn)
    {
      AudioManager.PlaySfx("sfx_help_balloon_popup");
      // Stops tweens still running from an earlier fade so they don't fight the new ones.
      LeanTween.cancel(this.gameObject);
      this.gameObject.SetActive(true);
      LeanTween.alphaCanvas(this.gameObject.GetComponent<CanvasGroup>(), 1f, pTimer).setDelay(pDelay);
      RectTransform rect = this.gameObject.GetComponent<RectTransform>();
      rect.localScale = new Vector3(0.5f, 0.5f, 1f);
      // The scale tween takes 95% of pTimer, so it settles slightly before the alpha tween ends.
      LeanTween.scale(rect, new Vector3(1f, 1f, 1f), pTimer * 0.95f).setDelay(pDelay).setEase(LeanTweenType.easeInBack);
      this.mIsFadingIn = true;
      this.mIsFadingOut = false;
    }
    else
    {
      if (!this.mIsFadingIn)
        return;
      AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");
      LeanTween.cancel(this.gameObject);
      LeanTween.alphaCanvas(this.gameObject.GetComponent<CanvasGroup>(), 0.0f, pTimer).setDelay(pDelay);
      LeanTween.scale(this.gameObject.GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutQuad);
      this.mIsFadingIn = false;
      this.mIsFadingOut = true;
      this.mFadeTimer = pTimer + pDelay;
    }
  }

  public void Setup(string pTitle, string pDescription)
  {
    string titleTranslation = I2.Loc.LocalizationManager.GetTranslation(pTitle);
    string descriptionTranslation = I2.Loc.LocalizationManager.GetTranslation(pDescription);
    if (string.IsNullOrEmpty(titleTranslation))
      this.TextTitle.text = pTitle;
    else
      this.TextTitle.text = titleTranslation;
    if (string.IsNullOrEmpty(descriptionTranslation))
      this.TextDescription.text = pDescription;
    else
      this.TextDescription.text = descriptionTranslation;
  }

  public void SkipAllHelpToggle()
  {
    AudioManager.PlaySfx("ui_button_click_small");
    GameManagerIc.GetPlayStats().mPlrSaveData.mHelpIsSkipped = this.SkipHelpToggle.isOn;
    // Unticking only records the choice in save data; the help stays open.
    if (!this.SkipHelpToggle.isOn)
      return;
    // Locked so the choice can't be flipped during the 1.2s before removal.
    this.SkipHelpToggle.interactable = false;
    LeanTween.delayedCall(1.2f, () => TutorialScript.RemoveHelp());
  }

  public void Close()
  {
    AudioManager.PlaySfx("ui_button_click_small");
    TutorialScript.RemoveHelp();
  }
}
