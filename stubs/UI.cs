// Stand-in for uGUI, TextMeshPro, Unity Collections and Unity Transport: plain values.
using System;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick { get; } = new();

        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }

    public class Slider : MonoBehaviour { public float value; }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour { public string text = ""; }
}

namespace Unity.Collections
{
    public struct FixedString32Bytes
    {
        string value;
        /// <summary>
        /// Any length is kept here; the real type holds at most 29 bytes of UTF-8.
        /// </summary>
        public static implicit operator FixedString32Bytes(string value) => new() { value = value };
        public override string ToString() => value ?? "";
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : UnityEngine.MonoBehaviour
    {
        public ConnectionAddressData ConnectionData;
        public struct ConnectionAddressData { public string Address; }
    }
}
