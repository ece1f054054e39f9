// The start: lays out the three scenes in code, in build order, as the scene files would, and plays the
// game from typed commands, printing what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host {
  // The loaded scene's buttons, each pressable while the object that holds it is active.
  static Dictionary<string, (GameObject holder, Action press)> buttons = new ();

  /// <summary>
  /// The state is printed once at start, then again after every input line, accepted or not. The
  /// loop ends when ReadLine returns null at the end of input.
  /// </summary>
  public static void Main () {
    Start ();
    Show ();
    for (string line; (line = Console.ReadLine ()) != null; Show ()) {
      if (!Command (line)) Console.WriteLine ("usage: tap X Y | wait S | click " + string.Join ("|", buttons.Keys));
    }
  }

  /// <summary>
  /// The invariant culture makes float.TryParse read "0.3" the same way in every locale. The first
  /// frame loads scene 0 and starts its scripts. The second frame then applies any scene load they
  /// requested, because Frame swaps scenes only at the start of a frame.
  /// </summary>
  public static void Start () {
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    Engine.Reset ();
    SceneManager.scenes = new Action[] { PreloadScene, TitleScene, GameScene };
    SceneManager.LoadScene (0);
    Engine.Frame ();
    Engine.Frame ();
  }

  public static bool Command (string line) {
    var word = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
    // Tap coordinates are screen pixels on the 800 by 600 screen. For example, "tap 100 300" lands
    // at world ((100 - 400) / 60, (300 - 300) / 60) = (-5, 0).
    if (word.Length == 3 && word[0] == "tap" && float.TryParse (word[1], out var x) && float.TryParse (word[2], out var y)) {
      Engine.Tap (x, y);
    } else if (word.Length == 2 && word[0] == "wait" && float.TryParse (word[1], out var seconds)) {
      Engine.Run (seconds);
    } else if (word.Length == 2 && word[0] == "click" && buttons.TryGetValue (word[1], out var button) && button.holder.activeSelf) {
      button.press ();
      // The press runs outside the frame loop, so this frame applies any scene load it asked for
      // and starts the new scripts.
      Engine.Frame ();
    } else {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Lists active objects in creation order. It adds a label's text, a toggle's state, the position
  /// of anything with an Animator, and "flipped" for mirrored sprites.
  /// </summary>
  static void Show () => Console.WriteLine ("scene " + SceneManager.loaded + ": " + string.Join (" | ", Engine.objects.Where (o => o.activeSelf).Select (o =>
    o.name + (o.GetComponent<Text> () is Text t ? " " + t.text : "") + (o.GetComponent<Toggle> () is Toggle toggle ? " " + toggle.isOn : "")
    + (o.GetComponent<Animator> () != null ? " " + o.transform.position : "") + (o.GetComponent<SpriteRenderer> ()?.flipX == true ? " flipped" : ""))));

  static void PreloadScene () {
    // Clearing the buttons keeps the previous scene's buttons from being pressed after it unloads.
    buttons = new ();
    new GameObject ("GameSettings").AddComponent<GameSettings> ();
    new GameObject ("Preload").AddComponent<Preload> ();
  }

  static void TitleScene () {
    var title = new GameObject ("TitleController").AddComponent<TitleController> ();
    title.gdprPopup = new GameObject ("gdprPopup");
    title.musicToggle = new GameObject ("musicToggle").AddComponent<Toggle> ();
    buttons = new () {
      ["play"] = (title.gameObject, title.playButtonClicked),
      ["music"] = (title.gameObject, () => { title.musicToggle.isOn = !title.musicToggle.isOn; title.toggleMusic (); }),
      ["ran"] = (title.gdprPopup, title.gdprRanButtonClicked),
      ["per"] = (title.gdprPopup, title.gdprPerButtonClicked),
    };
  }

  static void GameScene () {
    var game = new GameObject ("GameController").AddComponent<GameController> ();
    // The three sources are added in this order, and GetComponents<AudioSource> returns them in
    // the same order.
    foreach (var clip in new[] { "music", "tap", "win" }) game.gameObject.AddComponent<AudioSource> ().clip = new AudioClip { name = clip };
    game.player = new GameObject ("player");
    // The player's state is entered 0.3 s after the "jumping" bool is set.
    game.player.AddComponent<Animator> ().AddState (new playerState (), 0.3f, "jumping");
    // A prefab: only its copies, named "egg(Clone)", take part in the scene, and each copy enters
    // its state one second after it is made.
    game.egg = new GameObject ("egg", false);
    game.egg.AddComponent<Egg> ();
    game.egg.AddComponent<SpriteRenderer> ();
    game.egg.AddComponent<Animator> ().AddState (new eggState (), 1);
    game.eggText = Label ("eggText", "0");
    game.timeLeftText = Label ("timeLeftText", "30");
    game.eggTotalText = Label ("eggTotalText", "0");
    game.overCanvas = new GameObject ("overCanvas");
    // Hidden at start, so restart and home cannot be pressed until the results are shown.
    game.overCanvas.SetActive (false);
    buttons = new () {
      ["restart"] = (game.overCanvas, game.restartButtonClicked),
      ["home"] = (game.overCanvas, game.homeButtonClicked),
    };
  }

  static Text Label (string name, string text) {
    var label = new GameObject (name).AddComponent<Text> ();
    label.text = text;
    return label;
  }
}
