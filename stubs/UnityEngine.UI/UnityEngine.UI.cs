// Plain stand-in for Unity's UI, which cannot be had here: only the members that are called.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Button : MonoBehaviour { }
}
