// Stand-in for the Android runtime-permission plug-in: the dialog grants unless env UNITY_PERMISSION is "denied".
using System;
using UnityEngine;

public interface IPermissionInterface
{
    void onPermissionGranted(string requestCode);
    void onPermissionDenied(string requestCode);
}

public class RuntimePermissionScript
{
    static RuntimePermissionScript instance;
    string gameObjectName;

    public static RuntimePermissionScript getInstance()
    {
        return instance ?? (instance = new RuntimePermissionScript());
    }

    public void setGameObjectName(string name)
    {
        gameObjectName = name;
    }

    // The answer goes at once, as Unity's message would, to the named object's listeners.
    public void requestRuntimePermissions(int code, long permissions)
    {
        bool granted = Environment.GetEnvironmentVariable("UNITY_PERMISSION") != "denied";
        GameObject target = gameObjectName == null ? null : GameObject.Find(gameObjectName);
        if (target == null)
        {
            Debug.Log("Permission answer: object " + gameObjectName + " not found");
            return;
        }
        foreach (IPermissionInterface listener in target.GetComponents<IPermissionInterface>())
        {
            if (granted)
            {
                listener.onPermissionGranted(code.ToString());
            }
            else
            {
                listener.onPermissionDenied(code.ToString());
            }
        }
    }
}
