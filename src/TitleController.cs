using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleController : MonoBehaviour {

	private GameSettings gameSettings;
	private bool soundsOn = true;

	public GameObject gdprPopup;
	public Toggle musicToggle;

	// Use this for initialization
	void Start () {
		//find game settings with sound info
		GameObject go = GameObject.Find ("GameSettings"); // find the game object

		if (go != null) // make sure it's not null
		{
			gameSettings = go.GetComponent<GameSettings>();
			print("gameobject not null");
		}
		// Set the toggle from the saved music setting.
		if(gameSettings.GetMusicStatus () == true){
			musicToggle.isOn = true;
			soundsOn = true;
		}else if(gameSettings.GetMusicStatus ().ToString () == "1"){
			musicToggle.isOn = true;
			soundsOn = true;
		}else{
			musicToggle.isOn = false;
			soundsOn = false;
		}
		gameSettings.setMusicStatus(soundsOn);

		// Hide the consent popup when a choice is stored or was made this session. Otherwise it
		// stays until a button is pressed.
		if(gameSettings.gdprInit()){
			print("gdpr already agreeed");
			gdprPopup.SetActive (false);
		}else{
			print("gdpr not agreeed");
		}
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void playButtonClicked(){
		SceneManager.LoadScene(2);
	}

	/// <summary>
	/// Saved through GameSettings, so the next round's Start decides whether music plays.
	/// </summary>
	public void toggleMusic(){
		print("toggle "+musicToggle.isOn.ToString());
		//turn music on rel to toggle
		if(musicToggle.isOn){
			soundsOn = true;
		}else{
			soundsOn = false;
		}
		//set music status from the toggle
		gameSettings.setMusicStatus(soundsOn);
	}

	public void gdprRanButtonClicked(){
		// "ran" leads to non-personalised ad requests and "per" to personalised ones. The choice
		// is saved to PlayerPrefs.
		gameSettings.setGdpr("ran");
		gdprPopup.SetActive (false);
	}

	public void gdprPerButtonClicked(){
		gameSettings.setGdpr("per");
		gdprPopup.SetActive (false);
	}

}
