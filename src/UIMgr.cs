/*
 * Static registry of the UI panels found under a root, opened and closed by name or instance. Init
 * must run first; it collects panels including inactive ones and hides them all. Opening a panel
 * marked single closes every other open panel first.
 */
using UnityEngine;

public class UIMgr
{
    public static UIPanel curPanel;
    public static UIPanel[] panels;

    public static void Init(Transform uiRoot)
    {
        panels = uiRoot.GetComponentsInChildren<UIPanel>(true);
        foreach (var panel in panels)
        {
            panel.gameObject.SetActive(false);
        }
    }

    public static UIPanel Open(string name, bool anim = true)
    {
        var panel = GetPanel(name);
        if (panel != null)
        {
            return Open(panel, anim);
        }
        return null;
    }

    public static UIPanel Open(UIPanel panel, bool anim = true)
    {
        // Returns null without reopening when the panel is already current.
        if (curPanel == panel)
            return null;

        if (panel.single)
        {
            foreach (var p in panels)
            {
                if (p != panel && p.isOpen)
                {
                    p.Close(true);
                }
            }
        }

        // Only a panel found in the registry is opened, yet it is returned either way.
        foreach (var p in panels)
        {
            if (p == panel)
            {
                p.Open(anim, true);
                break;
            }
        }
        return panel;
    }

    public static UIPanel GetPanel(string name)
    {
        foreach (var p in panels)
        {
            if (name != p.gameObject.name) continue;

            return p;
        }
        return null;
    }

    public static bool IsOpen(string name)
    {
        return GetPanel(name).isOpen;
    }

    /// <summary>
    /// Closes the first open panel with that name; curPanel is cleared when its name matches, even
    /// if nothing was closed.
    /// </summary>
    public static void Close(string name, bool anim = true)
    {
        foreach (var p in panels)
        {
            if (name != p.gameObject.name) continue;

            if (!p.isOpen)
            {
                continue;
            }

            p.Close(anim);
            break;
        }

        if ((curPanel != null) && name == curPanel.name)
            curPanel = null;
    }

    public static void CloseAll(bool anim = true)
    {
        foreach (var panel in panels)
        {
            // Calls Close on every panel, open or not.
            panel.Close(anim);
        }
        curPanel = null;
    }
}
