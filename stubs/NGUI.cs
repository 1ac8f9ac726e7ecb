// 替身：NGUI 的 UILabel、UISlider。文字每次改变都打印一行“<物体名>: <文字>”，加载界面就这样看得见。
using System;
using UnityEngine;

public class UILabel : Component
{
    string current;
    public string text
    {
        get => current;
        set
        {
            if (current != value)
            {
                Console.WriteLine(gameObject.name + ": " + value);
            }
            current = value;
        }
    }
}

public class UISlider : Component
{
    /// <summary>
    /// Plain unclamped field; NGUI clamps it 0–1.
    /// </summary>
    public float value;
}
