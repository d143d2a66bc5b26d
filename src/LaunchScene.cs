using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Launch场景; 用于启动插件;
/// 
/// </summary>
public class LaunchScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The next scene starts only once the network-check callback fires; msg is ignored.
        PluginManager.Instance.AddNetworkCheckCallBack((msg) =>
        {
            StartCoroutine(Next());
        });
    }

    /// <summary>
    /// 进入下一个场景
    /// </summary>
	IEnumerator Next()
    {
        // Home opens five seconds after that callback.
        yield return new WaitForSeconds(5);

        UIManager.OpenHomeScene(0f, true, true);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
