// A stand-in for the Unity engine's UI and TextMesh Pro: texts, sliders and images that hold their values.
namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
    }

    public class Image : Component { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}
