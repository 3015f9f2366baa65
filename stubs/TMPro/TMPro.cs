// Stand-in for TextMeshPro (not available here): the text components keep their `text` (empty at first);
// nothing is drawn. As fields, the values are copied by Object.Instantiate like any component field.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
