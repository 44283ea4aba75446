/*
 * Plays sound effects and switches music in response to game events. It subscribes to one set of
 * event names in Start and removes the same names in OnDestroy. Adding an event therefore means
 * adding it to both lists and to the branch chain in the handler.
 */
using UnityEngine;

public class MiniGamePlaySfx: MonoBehaviour {

  void Start() {
    AddEventHandlers();
  }

  private void OnDestroy() {
    RemoveEventHandlers();
  }
  private void AddEventHandlers() {
    GameEventManagerIc.AddHandler("BoardSlidingIn", SfxEventHandler);
    GameEventManagerIc.AddHandler("SfxRemoveBoard", SfxEventHandler);
    GameEventManagerIc.AddHandler("PlayBegins", SfxEventHandler);
    GameEventManagerIc.AddHandler("PlayerWon", SfxEventHandler);
    GameEventManagerIc.AddHandler("PlayerLost", SfxEventHandler);
    GameEventManagerIc.AddHandler("MemoryCardClicked", SfxEventHandler);
    GameEventManagerIc.AddHandler("MemoryCardsNotMatched", SfxEventHandler);
    GameEventManagerIc.AddHandler("MemoryCardsMatched", SfxEventHandler);
    GameEventManagerIc.AddHandler("JigsawPieceDropped", SfxEventHandler);
    GameEventManagerIc.AddHandler("JigsawPiecePlaced", SfxEventHandler);
    GameEventManagerIc.AddHandler("JigsawPieceDragged", SfxEventHandler);
    GameEventManagerIc.AddHandler("SliderClicked", SfxEventHandler);
    GameEventManagerIc.AddHandler("SliderMoveBegin", SfxEventHandler);
    GameEventManagerIc.AddHandler("SlideMoveObstructed", SfxEventHandler);
    GameEventManagerIc.AddHandler("PlaySfxLevelStart", SfxEventHandler);
    GameEventManagerIc.AddHandler("JigsawDecomposed", SfxEventHandler);
  }

  void RemoveEventHandlers() {
    GameEventManagerIc.RemoveHandler("BoardSlidingIn", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("SfxRemoveBoard", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("PlayBegins", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("PlayerWon", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("PlayerLost", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("MemoryCardClicked", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("MemoryCardsNotMatched", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("MemoryCardsMatched", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("JigsawPieceDropped", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("JigsawPiecePlaced", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("JigsawPieceDragged", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("SliderClicked", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("SliderMoveBegin", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("SlideMoveObstructed", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("PlaySfxLevelStart", SfxEventHandler);
    GameEventManagerIc.RemoveHandler("JigsawDecomposed", SfxEventHandler);
  }

  /// <summary>
  /// Each event type matches exactly one branch, and a subscribed type with no branch would do
  /// nothing.
  /// </summary>
  void SfxEventHandler(GameEventIc pEvent) {
    if (pEvent.mEventType == "BoardSlidingIn") {
      // The payload must be a boxed float. Any other boxed type, even a double, throws
      // InvalidCastException when unboxed. Its value goes where the other calls pass a constant
      // third argument.
      float f = (float)pEvent.mEventData;
      AudioManager.PlaySfx("sfx_board_slidein", -1, f);
    }
    else if (pEvent.mEventType == "SfxRemoveBoard") {
      AudioManager.PlaySfx("sfx_board_slideout", -1, 0.1f);
    }
    else if (pEvent.mEventType == "PlayBegins") {
      // Fades the other music tracks with the flag true, the same call later used on the gameplay
      // track when a round is won or lost. It then starts the gameplay track with the flag false,
      // the same pair of calls the manager's GamePlay state uses to restart it.
      float f = 0.5f;
      AudioManager.Fade("menu", f, true, 0f);
      AudioManager.Fade("map", f, true, 0f);
      AudioManager.Fade("village", f, true, 0f);
      AudioManager.Fade("Loading", f, true, 0f);
      AudioManager.Fade("VictoryMusic", f, true, 0f);
      AudioManager.PlayMusic("jigsaw");
      AudioManager.Fade("jigsaw", 0.5f, false);
    }
    else if (pEvent.mEventType == "PlayerWon") {
      // Winning and losing each play an effect and a voice clip, with different third arguments,
      // and then fade the gameplay track.
      AudioManager.PlaySfx("sfx_LevelComplete", -1, 0.5f);
      AudioManager.PlaySfx("voice_level_complete", -1, 1.5f);
      AudioManager.Fade("jigsaw", 0.5f, true, 0f);
    }
    else if (pEvent.mEventType == "PlayerLost") {
      AudioManager.PlaySfx("sfx_game_over");
      AudioManager.PlaySfx("voice_game_over", -1, 0.5f);
      AudioManager.Fade("jigsaw", 0.5f, true, 0f);
    }
    else if (pEvent.mEventType == "JigsawDecomposed") {
      AudioManager.PlaySfx("sfx_dialog_disappears_whoosh", -1, 0.1f);
    }
    else if (pEvent.mEventType == "JigsawPieceDragged") {
      // Some clips are shared between games: picking up a jigsaw piece and clicking a memory card
      // both play "sfx_ObjectPickup", and the slider branches reuse the jigsaw click and grab
      // clips.
      AudioManager.PlaySfx("sfx_ObjectPickup");
    }
    else if (pEvent.mEventType == "JigsawPieceDropped") {
      AudioManager.PlaySfx("sfx_jigsaw_drop");
    }
    else if (pEvent.mEventType == "JigsawPiecePlaced") {
      AudioManager.PlaySfx("sfx_jigsaw_placesuccess");
    }
    else if (pEvent.mEventType == "SliderClicked") {
      AudioManager.PlaySfx("sfx_jigsaw_click");
    }
    else if (pEvent.mEventType == "SliderMoveBegin") {
      AudioManager.PlaySfx("sfx_jigsaw_grab");
    }
    else if (pEvent.mEventType == "SlideMoveObstructed") {
      AudioManager.PlaySfx("sfx_slider_move_failed", -1, 0.1f);
    }
    else if (pEvent.mEventType == "MemoryCardClicked") {
      AudioManager.PlaySfx("sfx_ObjectPickup", -1, 0.1f);
    }
    else if (pEvent.mEventType == "MemoryCardsMatched") {
      AudioManager.PlaySfx("sfx_combine_anystone", -1, 0.1f);
    }
    else if (pEvent.mEventType == "MemoryCardsNotMatched") {
      AudioManager.PlaySfx("sfx_cannot_do", -1, 0.1f);
    }
    else if (pEvent.mEventType == "PlaySfxLevelStart") {
      AudioManager.PlaySfx("sfx_level_start", -1, 0.1f);
    }
  }
}
