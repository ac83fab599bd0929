using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Fills a <see cref="ListConfig"/> with one item per data entry. Items are created from the
    /// config's prefab when more are needed and reused afterwards; items beyond the data are reset
    /// and hidden.
    /// </summary>
    public class ListProvider<TData, TComponent> where TComponent : Component
    {
        protected readonly ListConfig Config;
        private readonly List<TComponent> _components = new List<TComponent>();
        private int _shownCount;

        public Action<TComponent, TData> UpdateDelegate;
        public Action<TComponent, TData, int> UpdateWithIndexDelegate;
        public Action<TComponent> ResetDelegate;
        public Action<TComponent, int> AddDelegate;

        public ListProvider(ListConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// The items now shown, in data order.
        /// </summary>
        public IEnumerable<TComponent> DataProvider
        {
            get { return _components.Take(_shownCount); }
        }

        /// <summary>
        /// Null counts as an empty list.
        /// </summary>
        public void UpdateData(IEnumerable<TData> data)
        {
            Show(data == null ? new List<TData>() : data.ToList());
        }

        protected void Show(IList<TData> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (i == _components.Count)
                {
                    var go = UnityEngine.Object.Instantiate(Config.ItemPrefab);
                    go.transform.SetParent(Config.Content != null ? Config.Content : Config.transform, false);
                    var added = go.GetComponent<TComponent>();
                    _components.Add(added);
                    if (AddDelegate != null) AddDelegate(added, i);
                }

                var component = _components[i];
                component.gameObject.SetActive(true);
                if (UpdateDelegate != null) UpdateDelegate(component, items[i]);
                if (UpdateWithIndexDelegate != null) UpdateWithIndexDelegate(component, items[i], i);
            }

            for (int i = items.Count; i < _components.Count; i++)
            {
                if (ResetDelegate != null) ResetDelegate(_components[i]);
                _components[i].gameObject.SetActive(false);
            }

            _shownCount = items.Count;
        }
    }
}
