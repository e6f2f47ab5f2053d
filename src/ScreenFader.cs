using System;
using UnityEngine;

/// <summary>
/// Fades the screen to black (In) or back to the scene (Out), in real time. Setting enabled to
/// true runs a fade from the current fadeState. Action is called once the screen is black (In,
/// after fromInDelay) or clear again (Out, after fromOutDelay). After an In fade the fader goes on
/// to fade out, unless the action armed it again or enableAfterFinish keeps the screen black.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public enum FadeState
    {
        In,
        Out
    }

    public FadeState fadeState = FadeState.Out;
    public float fadeTime = 0.5f;
    public float fromInDelay;
    public float fromOutDelay;
    public bool enableAfterFinish;
    public Action Action;

    private float _alpha;
    private float _delay;

    private void Awake()
    {
        // A fader that is on when the scene loads starts from black.
        _alpha = enabled ? 1 : 0;
    }

    private void Update()
    {
        var deltaTime = Time.unscaledDeltaTime;
        if (fadeState == FadeState.In)
        {
            _alpha = Mathf.Min(1, _alpha + deltaTime / fadeTime);
            if (_alpha < 1 || (_delay += deltaTime) < fromInDelay)
            {
                return;
            }
            _delay = 0;
            fadeState = FadeState.Out;
            RunAction();
            // The action may have armed the fader again with In.
            if (fadeState == FadeState.Out && enableAfterFinish)
            {
                enabled = false;
            }
            return;
        }
        _alpha = Mathf.Max(0, _alpha - deltaTime / fadeTime);
        if (_alpha > 0 || (_delay += deltaTime) < fromOutDelay)
        {
            return;
        }
        _delay = 0;
        enabled = false;
        RunAction();
    }

    private void RunAction()
    {
        var action = Action;
        Action = null;
        if (action != null)
        {
            action();
        }
    }
}
