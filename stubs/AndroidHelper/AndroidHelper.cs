// Stand-in for the Android helper plug-in and the engine's Java bridge: only the store's platform code is readable.
using System;
using System.Globalization;

public static class AndroidHelper
{
    public static UnityEngine.AndroidJavaObject getIapManagerAndroidObject()
    {
        return new UnityEngine.AndroidJavaObject();
    }
}

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // "platformCode": env UNITY_PLATFORM_CODE, else 32 (Google Play).
        public T GetStatic<T>(string field)
        {
            if (field != "platformCode")
            {
                throw new ArgumentException("No static field " + field);
            }
            string code = Environment.GetEnvironmentVariable("UNITY_PLATFORM_CODE");
            return (T)Convert.ChangeType(string.IsNullOrEmpty(code) ? "32" : code, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
