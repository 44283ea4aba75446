/*
 * Shows the level briefing dialog. On enable it sets the title to the one-based level number and
 * reads the current level's data to work out the win target. It then fills the lose-condition row
 * and up to four goal slots and animates the panel in. _InitWinStats must run before InitInternal,
 * because InitInternal reads the mWinCondVal and mRunesCountToWin values it leaves behind. Closing
 * calls Fade(false, ...), which starts the shrink-and-fade tweens and arms a timer that Update
 * counts down before deactivating the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoPanel : MonoBehaviour {
  /// <summary>
  /// Indexed by fixed position: 2-5 are goal count texts, 6-9 goal icons, 10-13 goal slot groups,
  /// 14 and 18 the lose label and value, 15 the goal heading, 16 the panel that scales, and 19 the
  /// title.
  /// </summary>
  public List<GameObject> UIObjs = new List<GameObject>();
  public Sprite TileSprite;
  /// <summary>
  /// Maps a rune id to the UIObjs index of the text that shows its target; the tile goal is stored
  /// under GameRuneType.NONE.
  /// </summary>
  Dictionary<int, int> mRuneIdToUI = new Dictionary<int, int>();

  private bool mIsFadingOut;
  private float mFadeTimer;

  public Dictionary<int, int> mRunesCountToWin = new Dictionary<int, int>();
  int mWinCondVal;
  int mSquaresToFlip;

  void OnEnable() {
    string headingText = I2.Loc.LocalizationManager.GetTranslation("LvlDlg_Heading");
    // GetCurrentLevel is zero-based, so level index 4 is shown as 5 in the translated heading.
    UIObjs[19].GetComponent<Text>().text = string.Format(headingText, GameManagerIc.GetCurrentLevel() + 1);
    _InitWinStats();
    InitInternal();
  }

  void Update() {
    if (mIsFadingOut) {
      mFadeTimer -= Time.deltaTime;
      if (mFadeTimer <= 0) {
        mIsFadingOut = false;
        gameObject.SetActive(false);
      }
    }
  }

  public void InitInternal() {
    Fade(true, 0.5f, 0.2f);
    LevelData lInfo = LevelDataMananger.GetLevelData(GameManagerIc.GetLevelFilePath(), GameManagerIc.GetCurDifficulty(), GameManagerIc.GetCurrentLevel());
    GameLoseCondition loseCondition = lInfo.mLoseCond;
    GameWinningCondition winCondition = lInfo.mWinningCond;

    // The lose row shows either the move limit from mLoseVals[0] or the time limit from
    // mLoseVals[1] as mm:ss; for other lose conditions both texts keep their previous values.
    if (loseCondition == GameLoseCondition.MOVE_COUNT) {
      UIObjs[14].GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation("UI_Moves");
      UIObjs[18].GetComponent<Text>().text = ((int)lInfo.mLoseVals[0]).ToString();
    } else if (loseCondition == GameLoseCondition.TIMED) {
      UIObjs[14].GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation("UI_Time_Left");
      // Example: 125 seconds gives 125 / 60 = 2 and 125 % 60 = 5, shown as 02:05.
      UIObjs[18].GetComponent<Text>().text = string.Format("{0:00}:{1:00}", (int)lInfo.mLoseVals[1] / 60, (int)lInfo.mLoseVals[1] % 60);
    }

    // All four goal slots are hidden first so slots from an earlier showing do not stay visible; a
    // REACH_SCORE goal leaves them all hidden.
    for (int i = 10; i <= 13; i++) {
      UIObjs[i].SetActive(false);
    }

    if (winCondition == GameWinningCondition.CLEAR_ALL_TILES) {
      int gobIdx = 10;
      UIObjs[gobIdx].SetActive(true);
      UIObjs[gobIdx].GetComponent<CanvasGroup>().alpha = 1.0f;
      UIObjs[2].GetComponent<Text>().text = mWinCondVal.ToString();
      UIObjs[6].GetComponent<Image>().sprite = TileSprite;
      mRuneIdToUI[(int)GameRuneType.NONE] = 2;
    } else if (winCondition == GameWinningCondition.MAKE_RUNE_FALL || winCondition == GameWinningCondition.MATCH_RUNES) {
      int idx = 0;
      // Slots are filled in dictionary enumeration order; slot n uses group 10+n, count text 2+n
      // and icon 6+n, and the icon is the first sprite of that rune's sprite array.
      foreach (KeyValuePair<int, int> runeIdToTarget in mRunesCountToWin) {
        UIObjs[10 + idx].GetComponent<CanvasGroup>().alpha = 1.0f;
        UIObjs[10 + idx].SetActive(true);
        UIObjs[2 + idx].GetComponent<Text>().text = runeIdToTarget.Value.ToString();
        UIObjs[6 + idx].GetComponent<Image>().sprite = RuneSpawner.GetRuneSpriteArray(runeIdToTarget.Key)[0];
        mRuneIdToUI[runeIdToTarget.Key] = 2 + idx;
        idx++;
      }
    }
  }

  public void Fade(bool pFadeIn, float pTimer, float pDelay) {
    if (pFadeIn) {
      AudioManager.PlaySfx("sfx_dialog_appears_whoosh", -1, 0f);
      gameObject.SetActive(true);
      LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1f, pTimer).setDelay(pDelay);

      RectTransform panelTransform = UIObjs[16].GetComponent<RectTransform>();
      panelTransform.localScale = new Vector3(0.5f, 0.5f, 1f);
      LeanTween.scale(panelTransform, new Vector3(1.0f, 1.0f, 1f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
    } else {
      AudioManager.PlaySfx("sfx_dialog_disappears_whoosh", -1, 0f);
      LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, pTimer).setDelay(pDelay);
      LeanTween.scale(UIObjs[16].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1f), pTimer).setDelay(pDelay);
      mIsFadingOut = true;
      mFadeTimer = pTimer + pDelay;
    }
  }

  public void _InitWinStats() {
    mRunesCountToWin.Clear();
    LevelData lInfo = LevelDataMananger.GetLevelData(GameManagerIc.GetLevelFilePath(), GameManagerIc.GetCurDifficulty(), GameManagerIc.GetCurrentLevel());
    var winCondition = lInfo.mWinningCond;
    var headingText = UIObjs[15].GetComponent<Text>();
    var winningNumbers = lInfo.mWinningRuneNumber;
    int tilesCount = 0;
    // Counts squares whose type still needs flipping; both the tile and the score goal store this
    // in mSquaresToFlip.
    for (int i = 0; i < lInfo.mSquareData.Length; i++) {
      if (HelpersGame.SquareIsUnFlipped(lInfo.mSquareData[i].mSquareType)) {
        tilesCount++;
      }
    }

    if (winCondition == GameWinningCondition.CLEAR_ALL_TILES) {
      mWinCondVal = tilesCount;
      mSquaresToFlip = tilesCount;
      headingText.text = I2.Loc.LocalizationManager.GetTranslation("LvlDlg_ClearAllTiles");
      return;
    }

    if (winCondition == GameWinningCondition.REACH_SCORE) {
      // For REACH_SCORE the first mWinningRuneNumber entry is the score target, not a rune count.
      mWinCondVal = lInfo.mWinningRuneNumber[0];
      mSquaresToFlip = tilesCount;
      headingText.text = I2.Loc.LocalizationManager.GetTranslation("LvlDlg_MakeScore");
      return;
    }

    if (winCondition == GameWinningCondition.MATCH_RUNES) {
      mWinCondVal = 0;
      for (int i = 0; i < lInfo.mWinningRunes.Length; i++) {
        mWinCondVal += winningNumbers[i];
        mRunesCountToWin[lInfo.mWinningRunes[i]] = winningNumbers[i];
      }
      headingText.text = I2.Loc.LocalizationManager.GetTranslation("LvlDlg_MatchRunes");
      return;
    }

    if (winCondition == GameWinningCondition.MAKE_RUNE_FALL) {
      mWinCondVal = 0;
      for (int i = 0; i < lInfo.mWinningRunes.Length; i++) {
        mWinCondVal += winningNumbers[i];
        mRunesCountToWin[lInfo.mWinningRunes[i]] = winningNumbers[i];
      }

      headingText.text = I2.Loc.LocalizationManager.GetTranslation("LvlDlg_CollectObjects");
      return;
    }
  }

  public void OnButtonClick(int pButtonID) {
    AudioManager.PlaySfx("ui_button_click_small", -1, 0f);
    // Only button 0 closes the dialog; any other id just plays the click sound.
    if (pButtonID == 0) {
      Fade(false, 0.2f, 0f);
    }
  }
}
