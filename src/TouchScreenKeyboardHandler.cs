/*
 * Opens Unity's on-screen keyboard and reports when it appears and disappears. Each open runs a
 * coroutine that waits for the keyboard to become visible, measures once how much of the screen it
 * covers, and raises KeyboardOpened with that fraction. It then waits for the keyboard to hide and
 * raises KeyboardClosed with the status and text. Last, it calls the submit callback for Done or
 * the cancel callback otherwise. The Android view and Rect used for measuring are fetched in Start
 * and released in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// https://stackoverflow.com/questions/32561544/check-android-keyboard-is-on-or-off
public class TouchScreenKeyboardHandler : MonoBehaviour
{
    private TouchScreenKeyboard _keyboard;
    private AndroidJavaClass UnityClass;
    private AndroidJavaObject View;
    private AndroidJavaObject rect;
    /// <summary>
    /// -1 means not yet measured; the first open measures and caches the ratio, and later opens
    /// reuse it without the one-second wait.
    /// </summary>
    private float _keyboardRatio = -1;
    private event Action<float> _keyboardOpened;
    private event Action<TouchScreenKeyboard.Status, string> _keyboardClosed;

    private void Start()
    {
        UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        View = UnityClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
        rect = new AndroidJavaObject("android.graphics.Rect");
    }

    private void OnDestroy()
    {
        UnityClass.Dispose();
        View.Dispose();
        rect.Dispose();
    }

    public event Action<float> KeyboardOpened
    {
        add
        {
            _keyboardOpened += value;
        }
        remove
        {
            _keyboardOpened -= value;
        }
    }

    public event Action<TouchScreenKeyboard.Status, string> KeyboardClosed
    {
        add
        {
            _keyboardClosed += value;
        }
        remove
        {
            _keyboardClosed -= value;
        }
    }

    public void OpenKeyboard(string defaultText = "", string placeholder = "", Action<string> onSubmit = null, Action<string> onCancel = null)
    {
        StartCoroutine(OpenKeyboardRoutine(defaultText, placeholder, onSubmit, onCancel));
    }

    private IEnumerator OpenKeyboardRoutine(string defaultText, string placeholder, Action<string> onSubmit = null, Action<string> onCancel = null)
    {
        // Opened with autocorrection on, single line, not secure, not an alert, showing the
        // placeholder text.
        _keyboard = TouchScreenKeyboard.Open(defaultText, TouchScreenKeyboardType.Default, true, false, false, false, placeholder);

        yield return new WaitUntil(() => TouchScreenKeyboard.visible);

        if (_keyboardRatio < 0)
        {
            // https://forum.unity.com/threads/bug-touchscreenkeyboard-area.128951/
            // The viewport is not updated immediately after the keyboard becomes visible.
            // Wait a bit, then update the offset
            yield return new WaitForSeconds(1);
            _keyboardRatio = GetKeyboardScreenHeightRatio();
            Debug.Log($"Ratio: {_keyboardRatio}");
        }

        _keyboardOpened?.Invoke(_keyboardRatio);

        yield return new WaitUntil(() => !TouchScreenKeyboard.visible);

        // Closed listeners run before the submit or cancel callback, and both see the same status
        // and text.
        _keyboardClosed?.Invoke(_keyboard.status, _keyboard.text);
        if (_keyboard.status == TouchScreenKeyboard.Status.Done)
        {
            onSubmit?.Invoke(_keyboard.text);
        }
        else
        {
            onCancel?.Invoke(_keyboard.text);
        }
    }

    public float GetKeyboardScreenHeight()
    {
        if (Application.isEditor)
        {
            // The editor has no Android view, so a fixed 40 percent of the screen height is
            // returned, making the ratio 0.4.
            return Screen.height * 0.4f;
        }

        // getWindowVisibleDisplayFrame fills rect with the visible window area; the screen height
        // minus that height is taken as the keyboard height before the fixed factor is applied.
        View.Call("getWindowVisibleDisplayFrame", rect);
        return (Screen.height - rect.Call<int>("height")) * 1.18f;
    }

    public float GetKeyboardScreenHeightRatio()
    {
        // For example, a 2000 pixel screen with a visible frame 1200 high gives (800 × 1.18) /
        // 2000 = 0.472.
        return GetKeyboardScreenHeight() / Screen.height;
    }
}
