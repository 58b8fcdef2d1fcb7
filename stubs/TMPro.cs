// Stand-in for TextMesh Pro: the one text component that the scripts write to; it draws nothing.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
