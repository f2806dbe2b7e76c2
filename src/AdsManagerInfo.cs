/*
 * Asks a remote switch service which ad features are on, stores the answers in shared Const flags,
 * and then drives the native Android activity with JSON command messages. Awake publishes the
 * instance, starts the request coroutine and hands the activity a Java listener. When the request
 * ends, whether it succeeded or not, checkInit sends a one-time init command carrying the exit
 * flag. Each public show method stores the caller's callback in one shared slot and sends a
 * command. The native side answers through ExActivityListener.sendToUnity, which routes to
 * ReceiveJavaMessage, where video callback commands fire and then clear the stored success
 * callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AdsManagerInfo : MonoBehaviour
{
    private static AdsManagerInfo managerInfo;
    private AndroidJavaClass jc;
    private AndroidJavaObject jo;
    private string command;
    private string receiveInfo;
    private bool hasInit;
    /// <summary>
    /// When true, commands go to the Java activity; when false, sendToNative answers a video
    /// request locally with a success callback and drops every other command.
    /// </summary>
    private bool hasAd = true;

    /// <summary>
    /// Set in Awake and read by ExActivityListener, so it must be assigned before the native side
    /// sends any message.
    /// </summary>
    public static AdsManagerInfo Instance
    {
        get;
        set;
    }

    #region 内部变量
    /// <summary>
    /// 视频奖励事件（成功）
    /// </summary>
    private event System.Action onRewardedSuccessful;
    /// <summary>
    /// 视频奖励事件（失败）
    /// </summary>
    private event System.Action onRewardedFail;
    #endregion


    void Awake()
    {
        Instance = this;
        // Starting by name runs RequestServer only up to its first yield here, so the parsing and
        // checkInit happen later, after the listener below is already registered.
        StartCoroutine("RequestServer");
        if (hasAd)
        {
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // jo is kept for the life of the component because sendToNative reuses it for every
            // command.
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("setListener", new ExActivityListener());
            Debug.Log("hasAd:==========================" + hasAd);
        }
    }

    /// <summary>
    /// Posts fixed form fields and expects a body that is a JSON string literal wrapping a second
    /// JSON document, which is why the body is parsed twice. A status that is not numeric makes
    /// Convert.ToInt32 throw, which ends the coroutine before checkInit runs.
    /// </summary>
    public IEnumerator RequestServer()
    {
        WWWForm newForm = new WWWForm();

        newForm.AddField("gameid", 1037);
        newForm.AddField("platid", 1117);
        newForm.AddField("versionnumber", 1100);
        string url = "https://game.example/s/SwitchingState.aspx";
        WWW www = new WWW(url, newForm);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            string str = www.text;
            Debug.Log("===================" + str);
            // The cast needs the body to be a JSON string; an object body would deserialize to a
            // non-string and the cast would throw.
            string str2 = (string)JsonConvert.DeserializeObject(str);
            LitJson.JsonData json = LitJson.JsonMapper.ToObject(str2);

            if (json.ContainsKey("status"))
            {
                string status = (string)json["status"];
                int statusCode = Convert.ToInt32(status);
                if (statusCode == 1)
                {
                    // Only status 1 touches the flags; any other status leaves every Const value
                    // as it was.
                    Const.adShow = true;
                    if (json.ContainsKey("data"))
                    {
                        // Each keyed entry needs a string "status". "1" turns its flag on, any
                        // other number turns it off, and a missing key leaves the flag unchanged.
                        LitJson.JsonData dataJson = LitJson.JsonMapper.ToObject(json["data"].ToJson());
                        if (dataJson.ContainsKey("1002"))
                        {
                            string banner = (string)dataJson["1002"]["status"];
                            if (Convert.ToInt32(banner) == 1)
                            {
                                Const.permanent_banner = true;
                            }
                            else
                            {
                                Const.permanent_banner = false;
                            }
                        }
                        if (dataJson.ContainsKey("1011"))
                        {
                            string exit = (string)dataJson["1011"]["status"];
                            if (Convert.ToInt32(exit) == 1)
                            {
                                Const.forceToExit = true;
                            }
                            else
                            {
                                Const.forceToExit = false;
                            }
                        }
                        if (dataJson.ContainsKey("1014"))
                        {
                            string vedio = (string)dataJson["1014"]["status"];
                            if (Convert.ToInt32(vedio) == 1)
                            {
                                Const.autoVedio = true;
                            }
                            else
                            {
                                Const.autoVedio = false;
                            }
                        }
                    }
                }


            }
        }
        else
        {
            Debug.Log(www.error);
        }
        // Placed after both branches so native init still happens when the server is unreachable,
        // using whatever forceToExit held before.
        checkInit();


    }
    private void checkInit()
    {
        Debug.Log("==================================checkInit " + hasInit);
        // The guard sends init at most once. sendID also sets hasInit, so calling sendID before
        // the request finishes means the init command is never sent.
        if (!hasInit)
        {
            hasInit = true;
            Debug.Log("==================================checkInit22222222 " + hasInit);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("cmd", ((int)ACTION_CMD_TYPE.ACT_CMD_INIT).ToString());
            // Sent as "1" or "0", so the native side sees the exit switch as it stood after the
            // server response.
            dic.Add("exit", Const.forceToExit ? 1.ToString() : 0.ToString());
            sendToNative(dic);
        }
    }


    public void MoreGame()
    {

        print("------更多精彩------");
        // Uses its own short-lived handles disposed by using and bypasses sendToNative, so this
        // call reaches native code whatever hasAd holds.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            jo.Call("MoreGame");
        }

    }

    public void sendID()
    {
        print("调用sendID");
        hasInit = true;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("cmd", ((int)ACTION_CMD_TYPE.ACT_CMD_PRIVACY).ToString());
        sendToNative(dic);
        Debug.Log("====================sendId");


    }


    private void OnEnable()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        // On Android the back key maps to Escape, so pressing back quits at once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Assignment replaces both stored callbacks rather than adding to them, so only the latest
    /// caller is notified.
    /// </summary>
    public void PlayAdsVideo(System.Action onSuccessful, System.Action onFail)
    {
        onRewardedSuccessful = onSuccessful;
        onRewardedFail = onFail;

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("cmd", ((int)ACTION_CMD_TYPE.ACT_CMD_VIDEO).ToString());
        sendToNative(dic);

    }

    public void AddInsertScreenAds(System.Action onSuccessful)
    {
        Debug.Log("==============插屏呀");
        // Shares the success slot with video, so calling this replaces any video callback that has
        // not fired yet; the slot only fires on a video callback command.
        onRewardedSuccessful = onSuccessful;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("cmd", ((int)ACTION_CMD_TYPE.ACT_CMD_INSERT).ToString());
        sendToNative(dic);
    }

    public void ShowBanner(System.Action onSuccessful)
    {
        onRewardedSuccessful = onSuccessful;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("cmd", ((int)ACTION_CMD_TYPE.ACT_CMD_BANNER).ToString());
        sendToNative(dic);
    }

    public void HideBanner(System.Action onSuccessful)
    {
        onRewardedSuccessful = onSuccessful;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("cmd", ((int)ACTION_CMD_TYPE.ACT_CMD_CLOSEBANNER).ToString());
        sendToNative(dic);
    }

    private void sendToNative(Dictionary<string, string> dic)
    {
        if (hasAd)
        {
            // For example, PlayAdsVideo produces {"cmd":"n"}, where n is the integer value of
            // ACT_CMD_VIDEO written as a string.
            string json = JsonConvert.SerializeObject(dic);

            Debug.Log("==================================sendToNative " + json);

            jo.Call("receiveUnityMessage", json);
        }
        else
        {
            string cmdStr = string.Empty;
            if (dic.TryGetValue("cmd", out cmdStr))
            {
                if (cmdStr == ((int)ACTION_CMD_TYPE.ACT_CMD_VIDEO).ToString())
                {
                    Dictionary<string, string> dicVideo = new Dictionary<string, string>();
                    dicVideo.Add("cmd", ((int)ACTION_CMD_TYPE.ACT_CMD_VIDEO_CAL).ToString());
                    dicVideo.Add("flag", 0.ToString());
                    ReceiveJavaMessage(JsonConvert.SerializeObject(dicVideo));
                }
            }
        }
    }

    /// <summary>
    /// 视频奖励成功
    /// </summary>
    private void ReceiveVideoReward()
    {
        // Clearing after the call means one native callback rewards once, and a repeated message
        // finds null and does nothing.
        if (onRewardedSuccessful != null)
            onRewardedSuccessful();

        onRewardedSuccessful = null;
    }

    private void ReceiveVideoFail()
    {
        if (onRewardedFail != null)
            onRewardedFail();

        onRewardedFail = null;
    }

    public void ReceiveJavaMessage(string mes)
    {
        // Expects a flat object whose values are strings; the JSON text null yields null and is
        // only logged.
        Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(mes);
        if (dic == null)
        {
            Debug.Log("======================ReceiveJavaMessage erro " + mes);
            return;
        }
        string cmdStr = string.Empty;
        if (dic.TryGetValue("cmd", out cmdStr))
        {
            // A non-numeric cmd makes int.Parse throw. Command values with no case below fall
            // through the switch without any effect.
            int cmd = int.Parse(cmdStr);
            switch (cmd)
            {
                // Interstitial close is acknowledged without calling anything.
                case (int)ACTION_CMD_TYPE.ACT_CMD_INSERT_SHOW_CAL:
                    //插屏展示成功关闭
                    break;
                case (int)ACTION_CMD_TYPE.ACT_CMD_VIDEO_CAL:
                    //视频成功回调
                    ReceiveVideoReward();
                    break;
                case (int)ACTION_CMD_TYPE.ACT_CMD_VIDEO_CAL1:
                    //视频成功回调
                    ReceiveVideoReward();
                    break;
            }
        }
        dic.Clear();
    }
}

#region 3.安卓接口
public class ExActivityListener : AndroidJavaProxy
{
    /// <summary>
    /// Proxies the Java interface named in the base call, so Java code can call sendToUnity on this
    /// object.
    /// </summary>
    public ExActivityListener() : base("com.quaterel.mhslsj.ExActivityListener")
    {


    }
    public void sendToUnity(string ss)
    {
        Debug.Log("==============" + ss);
        // Forwards the raw JSON unchanged, relying on the static Instance set in Awake.
        AdsManagerInfo.Instance.ReceiveJavaMessage(ss);

    }
}


#endregion
