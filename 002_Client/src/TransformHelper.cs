using UnityEngine;

/// <summary>
/// Transform tree helpers: resetting local values, filling a container with copies of a template
/// child, and pushing layer, sorting order, render queue or a shader alpha down a subtree.
/// </summary>
public static class TransformHelper
{
    public static void Reset(this Transform transform)
    {
        Reset(transform, Vector3.zero, Quaternion.identity, Vector3.one);
    }

    public static void Reset(this Transform transform, Vector3 localPosition, Quaternion localRotation,
        Vector3 localScale)
    {
        transform.localPosition = localPosition;
        transform.localRotation = localRotation;
        transform.localScale = localScale;
    }

    /// <summary>
    /// A copy of template under parent, keeping the template's local values.
    /// </summary>
    public static Transform AddChild(Transform parent, Transform template)
    {
        return Object.Instantiate(template, parent, false);
    }

    /// <summary>
    /// Makes parent hold exactly count active children: copies of its first child are added, and
    /// children past count are removed (the first child is only hidden, to stay the template).
    /// </summary>
    public static void AddChild(Transform parent, int count)
    {
        while (parent.childCount < count)
        {
            NewChild(parent);
        }
        for (int i = parent.childCount - 1; i >= count && i > 0; i--)
        {
            Transform child = parent.GetChild(i);
            child.SetParent(null, false);
            Object.Destroy(child.gameObject);
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(i < count);
        }
    }

    /// <summary>
    /// Adds count more copies of the parent's first child and returns their T components.
    /// </summary>
    public static T[] AddChild<T>(Transform parent, int count) where T : Component
    {
        var items = new T[count];
        for (int i = 0; i < count; i++)
        {
            if (parent.childCount == 0)
            {
                // No template: a bare object with the component stands in for it.
                items[i] = new GameObject(typeof(T).Name).AddComponent<T>();
                items[i].transform.SetParent(parent, false);
                continue;
            }
            Transform child = AddChild(parent, parent.GetChild(0));
            child.gameObject.SetActive(true);
            items[i] = child.GetComponent<T>();
        }
        return items;
    }

    /// <summary>
    /// Adds count copies of template under parent and returns their T components.
    /// </summary>
    public static T[] AddChild<T>(Transform parent, Transform template, int count) where T : Component
    {
        var items = new T[count];
        for (int i = 0; i < count; i++)
        {
            Transform child = AddChild(parent, template);
            child.gameObject.SetActive(true);
            items[i] = child.GetComponent<T>();
        }
        return items;
    }

    /// <summary>
    /// Hides the children from index start on.
    /// </summary>
    public static void HideChild(Transform parent, int start)
    {
        for (int i = start; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(false);
        }
    }

    public static void DeleteChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            child.SetParent(null, false);
            Object.Destroy(child.gameObject);
        }
    }

    public static void SetLayer(Transform transform, int layer)
    {
        transform.gameObject.layer = layer;
        for (int i = 0; i < transform.childCount; i++)
        {
            SetLayer(transform.GetChild(i), layer);
        }
    }

    public static void SetSortingOrder(this Transform transform, int sortingOrder)
    {
        foreach (Renderer renderer in transform.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingOrder = sortingOrder;
        }
    }

    public static void SetRenderQueue(this Transform transform, int renderQueue)
    {
        foreach (Renderer renderer in transform.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material material in renderer.materials)
            {
                material.renderQueue = renderQueue;
            }
        }
    }

    /// <summary>
    /// Sets the alpha of a color property on every material below transform.
    /// </summary>
    public static void SetColorAlphaProperty(this Transform transform, string propertyName, float alpha)
    {
        foreach (Renderer renderer in transform.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material material in renderer.materials)
            {
                Color color = material.GetColor(propertyName);
                color.a = alpha;
                material.SetColor(propertyName, color);
            }
        }
    }

    private static Transform NewChild(Transform parent)
    {
        if (parent.childCount > 0)
        {
            return AddChild(parent, parent.GetChild(0));
        }
        Transform child = new GameObject("Child").transform;
        child.SetParent(parent, false);
        return child;
    }
}
