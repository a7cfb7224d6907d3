// Ad stand-in: the game's ServicesManager wraps the AdMob and Unity Ads services, which are not
// rebuilt here. It shows no ad: each call writes one line that says what it would do. It never
// sets "noAds".
using UnityEngine;

public class ServicesManager : MonoBehaviour
{
    public static ServicesManager instance;

    void Awake()
    {
        instance = this;
    }

    public void InitializeAdmob() => Debug.Log("[ads] would initialize AdMob");
    public void InitializeUnityAds() => Debug.Log("[ads] would initialize Unity Ads");
    public void ShowInterstitialAdmob() => Debug.Log("[ads] would show an AdMob interstitial");
    public void ShowInterstitialUnityAds() => Debug.Log("[ads] would show a Unity Ads interstitial");
}
