// Stand-in for the rate-us plug-in: opens the store's rating page.
using UnityEngine;

public class RateToolScript
{
    public void RateForID(string appId, string extra)
    {
        Application.OpenURL("market://details?id=" + appId);
    }
}
