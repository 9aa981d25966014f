// Stand-in for TextMesh Pro (TMPro): a plain component that holds the text set on it and draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; }
    }
}
