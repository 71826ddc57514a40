// Stand-in for 2D Toolkit (tk2d): text meshes, sprites, sprite animator, UI items, toggles, progress bar, platform.
using System;
using UnityEngine;

public static class tk2dSystem
{
    /// <summary>The art size that sprites load ("1x", "2x").</summary>
    public static string CurrentPlatform = "";
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
}

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public string spriteName = "";
    public void SetSprite(string name) => spriteName = name;
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimator : MonoBehaviour
{
    public bool Playing { get; private set; }
    public int CurrentFrame { get; private set; }
    public void Play() => Playing = true;
    public void StopAndResetFrame() { Playing = false; CurrentFrame = 0; }
}

public class tk2dUIProgressBar : MonoBehaviour
{
    float _value;
    public float Value { get => _value; set => _value = Mathf.Clamp01(value); }
}

public class tk2dUISoundItem : MonoBehaviour { }

public class tk2dUIToggleButton : MonoBehaviour
{
    public bool isOn;
    public event Action<tk2dUIToggleButton> OnToggle;

    /// <summary>OnToggle is raised only when the value changes.</summary>
    public bool IsOn
    {
        get => isOn;
        set { if (isOn == value) return; isOn = value; OnToggle?.Invoke(this); }
    }
}

public class tk2dUIToggleControl : tk2dUIToggleButton { }

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    /// <summary>A click: the message goes to the target with this item, and a toggle on the same object flips.</summary>
    public void SimulateClick()
    {
        var toggle = GetComponent<tk2dUIToggleButton>();
        if (toggle != null) toggle.IsOn = !toggle.IsOn;
        if (sendMessageTarget != null && SendMessageOnClickMethodName != "")
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
    }
}
