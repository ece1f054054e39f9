/*
 * xUnit tests that play the game the way a user would, through Host.Command, and then check the
 * results. Each test starts from a fresh state: the constructor deletes the PlayerPrefs file,
 * clears ADS_NO_FILL, sends the console to a StringWriter and calls Host.Start, so every test
 * begins on the title scene. The tests read the scene through GameObject.Find and Engine.objects,
 * and they read sounds, ad requests and ads through the captured console text. The engine, the
 * prefs file, the environment variable and the console are all static state, and every test
 * changes them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Plays the real scripts in the host's scenes from a fresh engine and PlayerPrefs file; one class, so one at a time.
public class GameTests {
  /// <summary>
  /// Everything printed since the last Printed or Count call builds up here.
  /// </summary>
  StringWriter output = new ();

  public GameTests () {
    File.Delete ("PlayerPrefs.txt");
    Environment.SetEnvironmentVariable ("ADS_NO_FILL", null);
    Console.SetOut (output);
    Host.Start ();
  }

  /// <summary>
  /// Fails the test when Command rejects the line, for example a click on a button whose holder is
  /// inactive.
  /// </summary>
  static void Do (string command) => Assert.True (Host.Command (command));

  /// <summary>
  /// GameObject.Find skips inactive objects, so this throws when the label is hidden or missing.
  /// </summary>
  static string Text (string name) => GameObject.Find (name).GetComponent<Text> ().text;

  static GameObject[] Eggs => Engine.objects.Where (o => o.name == "egg(Clone)").ToArray ();

  string Printed () {
    var printed = output.ToString ();
    output.GetStringBuilder ().Clear ();
    return printed;
  }

  /// <summary>
  /// Splitting on the text gives one more piece than it has occurrences: "x a x" split on "x" gives
  /// 3 pieces, so the count is 2. Calling this also empties the buffer.
  /// </summary>
  int Count (string printed) => Printed ().Split (printed).Length - 1;

  [Fact]
  public void StartOpensTitleAndPlayOpensGameWithTheSameSettings () {
    Assert.Equal (1, SceneManager.loaded);
    var settings = GameObject.Find ("GameSettings");
    Do ("click play");
    Assert.Equal (2, SceneManager.loaded);
    Assert.Null (GameObject.Find ("TitleController"));
    Assert.Same (settings, GameObject.Find ("GameSettings"));
  }

  [Fact]
  public void MusicChoiceIsStoredHeardAndKept () {
    Do ("click music");
    Assert.Contains ("musicon=False", File.ReadAllText ("PlayerPrefs.txt"));
    Do ("click play");
    Assert.DoesNotContain ("sound: music", Printed ());
    // Simulates a relaunch: the engine and scenes are rebuilt, but the PlayerPrefs file on disk is
    // kept.
    Host.Start ();
    Assert.False (GameObject.Find ("musicToggle").GetComponent<Toggle> ().isOn);
    Do ("click music");
    Do ("click play");
    Assert.Contains ("sound: music", Printed ());
  }

  [Fact]
  public void ConsentPopupShowsUntilAnyChoiceIsStored () {
    Assert.NotNull (GameObject.Find ("gdprPopup"));
    Do ("click per");
    Assert.Null (GameObject.Find ("gdprPopup"));
    Assert.Contains ("gdpr=per", File.ReadAllText ("PlayerPrefs.txt"));
    Host.Start ();
    Assert.Null (GameObject.Find ("gdprPopup"));
    // Any stored value, even one that neither button writes, keeps the popup hidden.
    File.WriteAllText ("PlayerPrefs.txt", "gdpr=later");
    Host.Start ();
    Assert.Null (GameObject.Find ("gdprPopup"));
  }

  [Fact]
  public void EachTapSoundsCountsMovesThePlayerAndLaysAnEgg () {
    Do ("click play");
    Printed ();
    Do ("tap 100 300");
    Do ("tap 700 420");
    Assert.Equal (2, Count ("sound: tap"));
    Assert.Equal ("2", Text ("eggText"));
    var player = GameObject.Find ("player");
    // Screen to world is (pixel minus centre) divided by 60: ((700 - 400) / 60, (420 - 300) / 60)
    // = (5, 2). z is 11 after the first tap and 12 after the second.
    Assert.Equal ("(5.0, 2.0, 12.0)", player.transform.position.ToString ());
    Assert.Equal (new[] { "(-5.0, 0.0, 11.0)", "(5.0, 2.0, 12.0)" }, Eggs.Select (e => e.transform.position.ToString ()));
    Assert.True (player.GetComponent<Animator> ().GetBool ("jumping"));
    // 0.3 s is 18 frames, which is when the player's state is entered after "jumping" is set.
    Do ("wait 0.3");
    Assert.False (player.GetComponent<Animator> ().GetBool ("jumping"));
  }

  [Fact]
  public void EggsHatchAndWalkOffTheirOwnSide () {
    Do ("click play");
    Do ("tap 700 300");
    Do ("tap 100 300");
    var (right, left) = (Eggs[0], Eggs[1]);
    Assert.True (right.GetComponent<SpriteRenderer> ().flipX);
    Assert.False (left.GetComponent<SpriteRenderer> ().flipX);
    // The egg's state is entered 60 frames after each copy is made. After that the test expects
    // each egg to move outward past its tap x of plus or minus 5, and after a second more it
    // expects both eggs to be gone.
    Do ("wait 1");
    Assert.True (right.transform.position.x > 5 && left.transform.position.x < -5);
    Do ("wait 1");
    Assert.Empty (Eggs);
  }

  [Fact]
  public void CountdownEndsTapsThenShowsResults () {
    Do ("click play");
    Do ("wait 1");
    Assert.Equal ("29", Text ("timeLeftText"));
    Do ("tap 100 300");
    // Together with the earlier second this makes the full 30 s. The tap after that must not
    // count, and the results appear within one more second.
    Do ("wait 29");
    Assert.Equal ("0", Text ("timeLeftText"));
    Do ("tap 100 300");
    Assert.Equal ("1", Text ("eggText"));
    Assert.Null (GameObject.Find ("overCanvas"));
    Printed ();
    Do ("wait 1");
    Assert.Contains ("sound: win", Printed ());
    Assert.Equal ("1", Text ("eggTotalText"));
    Assert.NotNull (GameObject.Find ("overCanvas"));
  }

  [Fact]
  public void AdsFollowConsentAndShowEveryOtherRound () {
    Do ("click play");
    Assert.Contains ("extras {npa=1}", Printed ());
    string Round () {
      // 31 s covers the 30 s countdown plus the delay before the results; restart then starts a
      // new round.
      Do ("wait 31");
      Do ("click restart");
      return Printed ();
    }
    // The first round shows an ad and then requests the next one. The second round shows none, and
    // the third shows one again.
    Assert.Matches ("ad shown[\\s\\S]*requesting new ad", Round ());
    Assert.DoesNotContain ("ad shown", Round ());
    Assert.Contains ("ad shown", Round ());
    // With the "per" choice stored, the request carries no npa extra.
    File.WriteAllText ("PlayerPrefs.txt", "gdpr=per");
    Host.Start ();
    Do ("click play");
    Assert.Contains ("extras {}", Printed ());
  }

  [Fact]
  public void ResultsButtonsRestartOrGoHome () {
    Do ("click play");
    Do ("tap 100 300");
    // Restart is rejected while the results canvas is hidden.
    Assert.False (Host.Command ("click restart"));
    Do ("wait 31");
    Do ("click restart");
    Do ("tap 100 300");
    Assert.Equal ("1", Text ("eggText"));
    Do ("wait 31");
    Do ("click home");
    Assert.Equal (1, SceneManager.loaded);
  }

  [Fact]
  public void EggLevelRunsElevenToFiftyThenTen () {
    Do ("click play");
    var player = GameObject.Find ("player");
    // 40 taps take z from 11 up to 50, and the 41st wraps it back to 10.
    for (int i = 0; i < 40; i++) Do ("tap 100 300");
    Assert.Equal (50, player.transform.position.z);
    Do ("tap 100 300");
    Assert.Equal (10, player.transform.position.z);
  }

  [Fact]
  public void FailedAdLoadsRetryFiveTimesUntilALoad () {
    var settings = GameObject.Find ("GameSettings").GetComponent<GameSettings> ();
    Environment.SetEnvironmentVariable ("ADS_NO_FILL", "1");
    settings.RequestInterstitial ();
    // Six is the first request plus five retries after "No fill".
    Assert.Equal (6, Count ("requesting new ad"));
    settings.ShowAd ();
    // Count cleared the buffer, so this checks only what ShowAd printed; with nothing loaded, no
    // ad is shown.
    Assert.Equal (0, Count ("ad shown"));
    Environment.SetEnvironmentVariable ("ADS_NO_FILL", null);
    settings.RequestInterstitial ();
    Environment.SetEnvironmentVariable ("ADS_NO_FILL", "1");
    settings.ShowAd ();
    // Count cleared the buffer at the last check. Seven is one successful request plus, after the
    // shown ad closes, a new request and five failed retries. So the retry allowance starts over
    // after a load.
    Assert.Equal (7, Count ("requesting new ad"));
  }
}
