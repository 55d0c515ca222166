// Stand-in for Unity's UI components (UnityEngine.UI): components that hold their values.
namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }

    public class InputField : Component { public string text = ""; }

    public class Toggle : Component { public bool isOn; }

    public class Button : Component { public bool interactable = true; }

    public class Slider : Component { public float value; }

    public class Image : Component { public Sprite sprite; }
}
