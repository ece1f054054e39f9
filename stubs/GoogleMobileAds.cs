// Stand-in for the Google Mobile Ads SDK, not the SDK itself: no ad is fetched or drawn. LoadAd prints its
// request and loads at once, or fails with "No fill" when the environment variable ADS_NO_FILL is 1; Show
// prints that the ad is shown, then closes it as its viewer would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GoogleMobileAds.Api {
  public static class MobileAds {
    public static void Initialize (string appId) { }
  }

  public class AdFailedToLoadEventArgs : EventArgs {
    public string Message;
  }

  public class AdRequest {
    Dictionary<string, string> extras = new ();

    public override string ToString () => "{" + string.Join (", ", extras.Select (e => e.Key + "=" + e.Value)) + "}";

    public class Builder {
      AdRequest request = new ();

      public Builder AddExtra (string key, string value) {
        request.extras[key] = value;
        return this;
      }

      public AdRequest Build () => request;
    }
  }

  public class InterstitialAd {
    bool loaded;

    public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
    public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

    public InterstitialAd (string adUnitId) { }

    public void LoadAd (AdRequest request) {
      Console.WriteLine ("ad request with extras " + request);
      if (Environment.GetEnvironmentVariable ("ADS_NO_FILL") == "1") {
        OnAdFailedToLoad?.Invoke (this, new AdFailedToLoadEventArgs { Message = "No fill" });
      } else {
        loaded = true;
        OnAdLoaded?.Invoke (this, EventArgs.Empty);
      }
    }

    public bool IsLoaded () => loaded;

    public void Show () {
      Console.WriteLine ("interstitial ad shown");
      loaded = false;
      OnAdClosed?.Invoke (this, EventArgs.Empty);
    }
  }
}
