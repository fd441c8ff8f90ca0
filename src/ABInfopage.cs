/*
 * Runs an info panel with Rules and History tabs, where the button of the tab being shown is
 * disabled. Showing history rebuilds one row per entry from gameData's summary lists. Switching to
 * rules or closing the panel clears those rows.
 */
using UnityEngine;

public class ABInfopage : MonoBehaviour
{
    public GameObject Infpage;
    public UnityEngine.UI.ScrollRect RulesScrollRect;
    public UnityEngine.UI.Button RulesButton;
    public UnityEngine.UI.Button HistoryButton;
    public GameObject RulesPage;
    public GameObject HistoryPage;
    public Transform HistoryContent;
    public GameObject historyPrefab;
    void Start()
    {
        Infpage.SetActive(false);
    }
    public void showInfoPage()
    {
        showRules();
    }

    public void closeInfoPage()
    {
        RemoveAllHistoryItems();
        Infpage.SetActive(false);
    }

    public void showRules()
    {
        RemoveAllHistoryItems();
        // A value of 1 scrolls the rules back to the top each time they open.
        RulesScrollRect.verticalNormalizedPosition = 1;
        Infpage.SetActive(true);
        RulesButton.interactable = false;
        HistoryButton.interactable = true;
        RulesPage.SetActive(true);
        HistoryPage.SetActive(false);
    }

    public void showHistory()
    {
        Infpage.SetActive(true);
        RulesButton.interactable = true;
        HistoryButton.interactable = false;
        RulesPage.SetActive(false);
        HistoryPage.SetActive(true);
        RemoveAllHistoryItems();

        // The three lists are read by the same index, so gameSummaryBet and gameSummaryWon need at
        // least as many entries as gameSummaryId. Rows are numbered from 1.
        for (int i = 0; i < gameData.gameSummaryId.Count; i++)
        {
            GameObject go = Instantiate(historyPrefab, HistoryContent);
            ABHistoryItem his = go.GetComponent<ABHistoryItem>();
            his.setValues(i + 1, gameData.gameSummaryId[i], gameData.gameSummaryBet[i], gameData.gameSummaryWon[i]);
        }
    }

    public void RemoveAllHistoryItems()
    {
        // Destroy takes effect at the end of the frame, so children can be removed while iterating
        // over them.
        foreach (Transform t in HistoryContent)
        {
            Destroy(t.gameObject);
        }
    }
}
