// Plain stand-in for the ad SDK com.apptutti.ad.SuperSDK: no ads are shown. Each call prints what
// it would show, and its callbacks reach the named object through SendMessage; a video counts as
// watched to the end.
using UnityEngine;

namespace com.apptutti.ad
{
    public class SuperSDK
    {
        static SuperSDK instance;
        bool inited;

        public static SuperSDK getInstance() => instance ?? (instance = new SuperSDK());

        public void initAd() => inited = true;

        public void login(string name)
        {
            if (inited) GameObject.Find(name).SendMessage("ADInitSuccess");
        }

        public void video(string id, string name)
        {
            Debug.Log("SuperSDK video " + id);
            GameObject.Find(name).SendMessage("ADCallBack");
        }

        public void instl(string id, string name) => Debug.Log("SuperSDK interstitial " + id);

        public void exit()
        {
            Debug.Log("SuperSDK exit");
            Application.Quit();
        }
    }
}
