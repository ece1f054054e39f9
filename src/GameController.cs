/*
 * Runs one timed round. Each click while time remains plays a sound, counts an egg, moves the
 * player to the click and spawns an egg there that walks toward the clicked half of the screen. A
 * once-a-second coroutine counts down timeLeft; at zero it sets gameOver, which ignores further
 * clicks, then shows the end canvas and, on alternate plays, an interstitial. It needs a
 * GameSettings object found by name and three AudioSource components ordered music, fart, win.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GameController : MonoBehaviour {
  public GameObject player;
  public GameObject egg;
  public Text eggText;
  public Text timeLeftText;
  public Text eggTotalText;
  public GameObject overCanvas;

  Animator playerAnimator;

  float halfScreenWidth;
  int numEggs;
  /// <summary>
  /// Z coordinate for the player and each new egg; it rises by one per click and wraps from 51 back
  /// to 10.
  /// </summary>
  int eggLevel = 10;
  bool gameOver;
  int timeLeft = 30;

  AudioClip musicClip;
  AudioClip fartClip;
  AudioClip winClip;

  AudioSource audioSource;

  private GameSettings gameSettings;

  // Start is called before the first frame update
  void Start () {
    //find game settings with sound info
    GameObject go = GameObject.Find ("GameSettings"); // find the game object

    if (go != null) // make sure it's not null
		{
      gameSettings = go.GetComponent<GameSettings>(); 
			print("gameobject not null");
		}
    gameSettings.RequestInterstitial();
    playerAnimator = player.GetComponent<Animator> ();
    // pixelWidth is an int, so this divides as integers, e.g. 1081 gives 540; it is compared with
    // Input.mousePosition.x, also in pixels.
    halfScreenWidth = Camera.main.pixelWidth / 2;

    // All clips play through the first source via PlayOneShot, so overlapping sounds do not cut
    // each other off.
    AudioSource[] audioSources = GetComponents<AudioSource> ();
    audioSource = audioSources[0];
    musicClip = audioSources[0].clip;
    fartClip = audioSources[1].clip;
    winClip = audioSources[2].clip;
    
    if(gameSettings.GetMusicStatus())
      audioSource.PlayOneShot (musicClip);

    // GameSettings toggles this between 1 and 0, so the ad check at round end passes on every
    // other play.
    gameSettings.updatePlayNumber();
    print(gameSettings.getPlayNumber());

    // Started by name so LoseTime can stop itself with StopCoroutine("LoseTime").
    StartCoroutine ("LoseTime");
  }

  // Update is called once per frame
  void Update () {
    if (!gameOver && Input.GetButtonDown ("Fire1")) {
      audioSource.PlayOneShot (fartClip);
      
      Debug.Log (Input.mousePosition);
      numEggs++;
      eggLevel++;
      eggText.text = numEggs.ToString ();
      if (eggLevel > 50) {
        eggLevel = 10;
      }

      Vector3 mousePos = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0);
      mousePos = Camera.main.ScreenToWorldPoint (mousePos);
      // ScreenToWorldPoint was given z 0, so its z is replaced with eggLevel.
      mousePos = new Vector3 (mousePos.x, mousePos.y, eggLevel);

      player.transform.position = mousePos;
      // creates an Egg at the click position,
      //Quaternion.identity = meaning no rotation
      GameObject newEgg = Instantiate (egg, mousePos, Quaternion.identity);

      // playerState sets jumping back to false once its state is entered.
      playerAnimator.SetBool ("jumping", true);

      // if the mouse position (location of the click) is past half the screen, flip the egg.
      if (Input.mousePosition.x > halfScreenWidth) {
        newEgg.GetComponent<SpriteRenderer> ().flipX = true;
        newEgg.SendMessage ("setWalkSpeed", 0.1f);
      } else {
        newEgg.SendMessage ("setWalkSpeed", -0.1f);
      }
    }
  }

  public void restartButtonClicked(){
    SceneManager.LoadScene(2);
  }

  public void homeButtonClicked(){
    SceneManager.LoadScene(1);
  }

  IEnumerator LoseTime () {
    while (timeLeft > 0) {
      yield return new WaitForSeconds (1);
      timeLeft--;
      timeLeftText.text = timeLeft.ToString ();
      // Reached after 30 one-second ticks from the starting value.
      if (timeLeft <= 0) {
        gameOver = true;
        StartCoroutine(wait2ActiveOverMenu());
        StopCoroutine ("LoseTime");
      }
    }
  }

  IEnumerator wait2ActiveOverMenu () {
    yield return new WaitForSeconds (1);
    audioSource.PlayOneShot (winClip);
    eggTotalText.text = numEggs.ToString();
    overCanvas.SetActive (true);

    print("play number ******************"+gameSettings.getPlayNumber());
    if(gameSettings.getPlayNumber() == 1){
      gameSettings.ShowAd();
      print("show the ad******************");
    }else{
      print("don't show the ad******************");
    }

  }
}
