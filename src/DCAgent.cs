/*
 * Forwards analytics setup and payment reports to natively linked functions. A lazily created
 * singleton that persists across scenes passes on the app and channel ids, and a static helper
 * passes on the payment details.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class DCAgent : MonoBehaviour
{
    private static DCAgent instance;
    
    /// <summary>
    /// The "__Internal" binding resolves to symbols linked into the player itself, so that native
    /// code must be present at run time.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void initDataEye(string appid, string channelId);

    public static DCAgent getInstance()
    {
        // Unity's bool test also counts a destroyed instance as missing, so a new host object gets
        // made.
        if (!instance){
            GameObject obj = new GameObject("DCAgent");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<DCAgent>();
        }

        return instance;
    }

    public void initWithAppIdAndChannelId(string appId, string channelId)
    {
        initDataEye(appId, channelId);
    }
}

public class DCVirtualCurrency
{
    [DllImport ("__Internal")]
    private static extern void payment(string orderId, string iapId, double currencyAmount,
        string currencyType, string paymentType);

    public static void paymentSuccess(string orderId, string iapId, double currencyAmount, 
        string currencyType, string paymentType){
        payment(orderId, iapId, currencyAmount, currencyType, paymentType);
    }
}
