/*
 * Keeps settings for the whole app: a music flag saved as "True"/"False" in PlayerPrefs, a GDPR
 * choice ("ran" or "per") saved under "gdpr", a play counter held only in memory, and an AdMob
 * interstitial. Start initializes MobileAds, creates the interstitial and hooks its events.
 * RequestInterstitial loads an ad unless one is ready. Closing an ad triggers a reload, failures
 * retry up to adReloadMax times, and a successful load resets the retry count.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class GameSettings : MonoBehaviour
{
	int currentPlayNumber = 0;
	string forfeitMessage;
	bool musicOn;

	//ad stuff
	private string appId = "YOUR_ADMOB_APP_ID";

	//for interstitial
  	private string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID"; 
 	private string gdprStatus = "";
	InterstitialAd interstitial;
    /// <summary>
    /// True from a successful load until the ad closes or a load fails; RequestInterstitial does
    /// nothing while it is true.
    /// </summary>
    private bool newAdLoaded = false;
	private int adReloadTries = 0;
	private int adReloadMax = 5;

	// Use this for initialization
	void Start ()
	{
		Debug.Log ("start settings");

		// Survives scene loads so the title and game scenes can find it by name.
		DontDestroyOnLoad (this);

		MobileAds.Initialize (appId);
		
        interstitial = new InterstitialAd (adUnitId);
        interstitial.OnAdClosed += HandleOnAdClosed;
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        interstitial.OnAdLoaded += HandleOnAdLoaded;

		print("music pref is " + PlayerPrefs.GetString ("musicon"));
		//check music status from phone and set true or false
		if (PlayerPrefs.GetString ("musicon") == "True" || PlayerPrefs.GetString ("musicon") == "") {
			setMusicStatus(true);
		} 
		else {
			setMusicStatus(false);
		}
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Returns true once a choice is in memory or stored; a stored choice is copied into
	/// gdprStatus.
	/// </summary>
	public bool gdprInit(){
		if(gdprStatus == "ran" || gdprStatus == "per"){
			return true;
		}
		if(PlayerPrefs.GetString("gdpr", "") != ""){
			
			gdprStatus = PlayerPrefs.GetString("gdpr", "");
			return true;
		}
		return false;
	}
	
	public string getGdpr(){
		return gdprStatus;
	}

	// used in TitleController
	public void setGdpr(string gdprChoice){
		print("set gdpr via button with "+gdprChoice);
		gdprStatus = gdprChoice;
		PlayerPrefs.SetString("gdpr", gdprChoice);
	}

	public int getPlayNumber(){
		return currentPlayNumber;
	}

	// used in Game Controller
	public void updatePlayNumber(){
		if(currentPlayNumber == 0){
			currentPlayNumber = 1;
		}else{
			currentPlayNumber = 0;
		}

	}
	
	public void setMusicStatus (bool musicStatus)
	{
		musicOn = musicStatus;
		//has to be true or false to set it, does not work when it's 0 or 1
		PlayerPrefs.SetString ("musicon", musicStatus.ToString ());
		print("set gs music status to "+musicStatus.ToString());
	}

	public bool GetMusicStatus ()
	{
		return musicOn;
	}

	public void HandleOnAdLoaded(object sender, EventArgs args)
    {
		adReloadTries = 0;
        MonoBehaviour.print("HandleAdLoaded event received - loaded new ad");
        newAdLoaded = true;
    }

    private void HandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
		// Cleared first, otherwise RequestInterstitial would skip the reload.
		newAdLoaded = false;
        RequestInterstitial();
    }

    public void HandleOnAdFailedToLoad (object sender,
                                        AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " +
                            args.Message);
		newAdLoaded = false;
		// With adReloadMax 5, at most five retries follow consecutive failures.
		if(adReloadTries < adReloadMax){
			adReloadTries++;
			RequestInterstitial();
		}
    }

	  public void RequestInterstitial(){

		  if(!newAdLoaded){
			  MonoBehaviour.print("requesting new ad");
				// Create an empty ad request.
				AdRequest request;
				// Only "per" gets personalized ads; "ran" or any other value adds npa=1 for
				// non-personalized ads.
				if(getGdpr() == "per"){
					MonoBehaviour.print("request personalilsed ads");
					request = new AdRequest.Builder().Build();
				}else{
					request = new AdRequest.Builder().AddExtra("npa", "1").Build();
					MonoBehaviour.print("request random ads");
				}

				// Load the interstitial with the request.
				interstitial.LoadAd(request);
		  }
      }
	// called in game controller
    public void ShowAd ()
    {
        MonoBehaviour.print("show ad");
		
        // If no ad is loaded, nothing is shown.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
      }
} 
