// Stand-in for the UIWidgets list view: items from a data source, selection with events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UIWidgets
{
    public class ObservableList<T> : List<T> { }

    [Serializable]
    public class ListViewIconsItemDescription
    {
        public Sprite Icon;
        public string Name;
    }

    public class ListViewItem : MonoBehaviour { }

    [Serializable] public class ListViewBaseEvent : UnityEvent<int, ListViewItem> { }

    /// <summary>Shows one child item "Item{i}" per entry of DataSource, with a Button that selects it.</summary>
    public class ListViewIcons : MonoBehaviour
    {
        private ObservableList<ListViewIconsItemDescription> dataSource = new ObservableList<ListViewIconsItemDescription>();
        public ListViewBaseEvent OnSelect = new ListViewBaseEvent();
        public ListViewBaseEvent OnDeselect = new ListViewBaseEvent();
        public int SelectedIndex = -1;
        private List<(Sprite, string)> shown = new List<(Sprite, string)>();

        public ObservableList<ListViewIconsItemDescription> DataSource
        {
            get => dataSource;
            set { dataSource = value; Refresh(); }
        }

        public ListViewIconsItemDescription SelectedItem =>
            SelectedIndex >= 0 && SelectedIndex < dataSource.Count ? dataSource[SelectedIndex] : null;

        private void LateUpdate() => Refresh();

        private void Refresh()
        {
            if (dataSource == null || shown.SequenceEqual(dataSource.Select(d => (d.Icon, d.Name)))) return;
            foreach (Transform child in transform) Destroy(child.gameObject);
            for (int i = 0; i < dataSource.Count; i++)
            {
                var go = new GameObject("Item" + i, typeof(RectTransform));
                go.transform.SetParent(transform, false);
                go.AddComponent<ListViewItem>();
                go.AddComponent<Text>().text = dataSource[i].Name;
                int index = i;
                go.AddComponent<Button>().onClick.AddListener(() => Select(index));
            }
            shown = dataSource.Select(d => (d.Icon, d.Name)).ToList();
            if (SelectedIndex >= dataSource.Count) SelectedIndex = -1;
        }

        public void Select(int index)
        {
            SelectedIndex = index;
            // The item argument is always null in this stub, while UIWidgets passes the selected
            // item's component.
            OnSelect.Invoke(index, null);
        }

        public void Deselect(int index)
        {
            if (SelectedIndex != index) return;
            SelectedIndex = -1;
            OnDeselect.Invoke(index, null);
        }
    }
}
