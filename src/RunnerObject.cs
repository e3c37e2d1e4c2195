using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for plain classes, which cannot start them, on a hidden object. A persistent
/// coroutine runs on an object kept across scene loads; any other one stops when the scene that was
/// active at its start unloads.
/// </summary>
public class RunnerObject : MonoBehaviour
{
    private static RunnerObject _persistentRunner;
    private static RunnerObject _sceneRunner;

    public static Coroutine RunCoroutine(Func<IEnumerator> routine, bool persistent)
    {
        return GetRunner(persistent).StartCoroutine(routine());
    }

    private static RunnerObject GetRunner(bool persistent)
    {
        if (persistent)
        {
            if (_persistentRunner == null)
            {
                _persistentRunner = CreateRunner("PersistentRunnerObject");
                DontDestroyOnLoad(_persistentRunner.gameObject);
            }
            return _persistentRunner;
        }

        if (_sceneRunner == null)
        {
            _sceneRunner = CreateRunner("RunnerObject");
        }
        return _sceneRunner;
    }

    private static RunnerObject CreateRunner(string name)
    {
        var runnerObject = new GameObject(name);
        runnerObject.hideFlags = HideFlags.HideInHierarchy;
        return runnerObject.AddComponent<RunnerObject>();
    }
}
