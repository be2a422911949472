// Stand-in for the map's breadcrumb trail: the crumbs (its children, in order) that mark the path to a node; HidePath hides them.
using System.Collections.Generic;
using UnityEngine;

public class BreadcrumbTrail : MonoBehaviour
{
    public List<Transform> crumbs = new List<Transform>();

    void Awake()
    {
        if (crumbs.Count == 0) foreach (Transform child in transform) crumbs.Add(child);
    }

    public void HidePath()
    {
        foreach (var crumb in crumbs) if (crumb) crumb.gameObject.SetActive(false);
    }
}
