// Stand-in for TextMeshPro's TMP_Text, written for this build: a component holding its text.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField]
        private string m_text = "";

        public string text
        {
            get => m_text;
            set => m_text = value;
        }
    }
}
