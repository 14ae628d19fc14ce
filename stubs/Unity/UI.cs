// Stand-in for Unity's UI and event system types: they hold their values; nothing is drawn.
namespace UnityEngine.UI
{
    public partial class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public partial class Text : Graphic
    {
        public string text = "";
    }

    public partial class Image : Graphic
    {
        public Sprite sprite;

        /// <summary>
        /// Sizes the image to its sprite; the stand-in's sprites have no pixels, so the size stays.
        /// </summary>
        public void SetNativeSize() { }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }
}
