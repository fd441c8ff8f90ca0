/*
 * Switches between triple-board tabs. It keeps one tab highlighted and shows only the entry in
 * TriplePanel whose index equals that tab's TabId. Awake selects tab 0, so Tabs and TriplePanel
 * must each have at least one entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class TplFunTabSelectionManager : MonoBehaviour
{
    public TplFunTab[] Tabs;
    private TplFunTab curreentTab;
    public GameObject[] TriplePanel;

    public TplFun manager;

    void Awake()
    {
        setDefaultTab(0);
    }
    public void setDefaultTab(int id)
    {
        Debug.Log("selected id "+id);
        for (int i = 0; i < Tabs.Length; i++)
            Tabs[i].SetSelected(false);
            curreentTab = Tabs[id];
            curreentTab.SetSelected(true);
            showSelectedTriplePanel(id);
    }

    public void SelectTab(TplFunTab Tab)
    {
        // While the board is zoomed but the triple layout is not yet expanded, a tab click only
        // expands the layout and the current tab stays. A later click then switches tabs.
        if (manager.zoomFlag)
        {
            if (!manager.betLayoutChanger.TripleExpanded)
            {
                manager.betLayoutChanger.ZoomTripleLayout();
                return;
            }

            if (curreentTab != null)
                curreentTab.SetSelected(false);

            curreentTab = Tab;
            curreentTab.SetSelected(true);
            showSelectedTriplePanel(curreentTab.TabId);
        }
        else
        {
            if (curreentTab != null)
                curreentTab.SetSelected(false);

            curreentTab = Tab;
            curreentTab.SetSelected(true);
            showSelectedTriplePanel(curreentTab.TabId);
        }
    }

    /// <summary>
    /// Hides every panel and then shows one, so tabId must be a valid index into TriplePanel.
    /// </summary>
    public void showSelectedTriplePanel(int tabId)
    {
        for (int i = 0; i < TriplePanel.Length; i++)
        {
            TriplePanel[i].SetActive(false);
        }
        TriplePanel[tabId].SetActive(true);
    }
}
