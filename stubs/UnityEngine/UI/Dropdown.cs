// Stand-in for UnityEngine.UI.Dropdown: Show() builds the "Dropdown List" child at once (from the template if one is set), one Toggle per option; choosing one sets value and closes the list.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public RectTransform template;
        public List<OptionData> options = new List<OptionData>();
        /// <summary>
        /// Setting this plain field fires no event in this stub, while Unity's Dropdown.value
        /// invokes onValueChanged.
        /// </summary>
        public int value;
        private GameObject _list;

        public void Show()
        {
            if (_list) return;
            if (template != null)
            {
                _list = Instantiate(template.gameObject, transform);
                _list.SetActive(false);
            }
            else
            {
                _list = NewChild("Dropdown List", transform);
                _list.SetActive(false);
                var item = NewChild("Item", NewChild("Content", NewChild("Viewport", _list.transform).transform).transform);
                item.AddComponent<Toggle>();
                NewChild("Item Label", item.transform).AddComponent<Text>();
            }
            _list.name = "Dropdown List";
            var itemTemplate = _list.GetComponentInChildren<Toggle>(true);
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                var toggle = Instantiate(itemTemplate, itemTemplate.transform.parent);
                toggle.name = toggle.gameObject.name = "Item " + i + ": " + options[i].text;
                var label = toggle.GetComponentInChildren<Text>(true);
                if (label != null) label.text = options[i].text;
                toggle.isOn = i == value;
                toggle.onValueChanged.AddListener(on => { value = index; Hide(); });
                toggle.gameObject.SetActive(true);
            }
            itemTemplate.gameObject.SetActive(false);
            _list.SetActive(true);
        }

        public void Hide()
        {
            if (!_list) return;
            _list.SetActive(false);
            // The list is destroyed at once in this stub, while Unity destroys it only after a
            // short fade-out.
            Destroy(_list);
            _list = null;
        }

        private static GameObject NewChild(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>().SetParent(parent, false);
            return go;
        }
    }
}
