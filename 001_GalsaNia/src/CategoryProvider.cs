/*
 * Finds which card-configuration toggle below this object is on and passes its component to the
 * ShopWindow for filtering. SetElements links the nearest ancestor ShopWindow, then stores as
 * MainTab the Toggle of a main-category tab whose ToggleObjectsController lists this object.
 * ShopWindow is cleared on disable and destroy, so it has to be set again before CategorySelected
 * runs on a re-enabled object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategoryProvider : MonoBehaviour {
    public ShopWindow ShopWindow;
    public Toggle MainTab;
    public void CategorySelected()
    {
        CategorySelectedDelayed();
    }
    void CategorySelectedDelayed()
    {
        // The first Toggle that is on, in hierarchy order, wins; when none is on, no filter call
        // is made.
        var components = gameObject.GetComponentsInChildren<CardConfigurationComponent>();
        foreach (var item in components)
        {
            var toggle = item.gameObject.GetComponent<Toggle>();
            if (toggle.isOn)
            {
                ShopWindow.OnFilterCardsByConfigurationComponent(item);
                break;
            }
        }
    }

    void OnDisable()
    {
        ShopWindow = null;
    }
    void OnDestroy()
    {
        ShopWindow = null;
    }

    [ExecuteInEditMode]
    public void SetElements()
    {
        // The search starts at the parent, not this object; if no ShopWindow is found, the
        // previous reference is kept.
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            var shopWindow = parent.gameObject.GetComponent<ShopWindow>();
            if(shopWindow != null)
            {
                ShopWindow = shopWindow;
                break;
            }
        }
        if (ShopWindow != null)
        {
            var tabsControllers = ShopWindow.MainCategories.GetComponentsInChildren<ToggleObjectsController>();
            foreach (var tabController in tabsControllers)
            {
                if(tabController.Objects != null)
                {
                    foreach (var obj in tabController.Objects)
                    {
                        if (obj == gameObject)
                        {
                            MainTab = tabController.gameObject.GetComponent<Toggle>();
                            // This break only leaves the inner loop, so a later controller that
                            // also lists this object replaces MainTab.
                            break;
                        }
                    }
                }

            }

        }
    }


}
