using UnityEngine;
using UnityEngine.UI;

namespace LocalizationEditor
{
    /// <summary>
    /// Shows the text of Key, in the current language, on the Text of the same object, and again
    /// whenever the language changes.
    /// </summary>
    public class LELocalize : MonoBehaviour
    {
        public string Key;

        void OnEnable()
        {
            Apply();
            LEManager.OnLanguageChanged += Apply;
        }

        void OnDisable()
        {
            LEManager.OnLanguageChanged -= Apply;
        }

        private void Apply()
        {
            Text text = GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(Key))
            {
                text.text = LEManager.GetLocString(Key);
            }
        }
    }
}
