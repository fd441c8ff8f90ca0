/*
 * Pages a list of DCSlipData into rows made from a prefab, itemsPerPage at a time, and shows the
 * left and right buttons only when there is a page in that direction. SetData replaces the list
 * and returns to the first page. Each page change destroys the current rows and builds new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DCSlipPager : MonoBehaviour
{
    [Header("UI")]
    public Transform positionContainer;
    public GameObject positionPrefab;
    public Button leftButton;
    public Button rightButton;

    [Header("Settings")]
    public int itemsPerPage = 8;

    private List<DCSlipData> data;
    private int currentPage = 0;
	string betType;

    /// <summary>
    /// The list is kept by reference, so later changes to it show only after the next Refresh.
    /// </summary>
    public void SetData(List<DCSlipData> newData,string betAreaType)
    {
        data = newData;
        currentPage = 0;
		betType = betAreaType;
        Refresh();
    }

    void Start()
    {
        leftButton.onClick.AddListener(PreviousPage);
        rightButton.onClick.AddListener(NextPage);
    }

    public void NextPage()
    {
        if (data == null) return;

        // 17 items at 8 per page gives ceil(2.125) - 1 = 2, so the pages are 0 to 2. An empty list
        // gives -1, and the page never advances.
        int maxPage = Mathf.CeilToInt((float)data.Count / itemsPerPage) - 1;

        if (currentPage < maxPage)
        {
            currentPage++;
            Refresh();
        }
    }

    public void PreviousPage()
    {
        if (currentPage > 0)
        {
            currentPage--;
            Refresh();
        }
    }

    private void Refresh()
    {
        RemoveAllPrefabs();
       

        // With no data, both buttons are hidden and no rows are built.
        if (data == null || data.Count == 0)
        {
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
            return;
        }

        // Page 2 of 17 items runs from 16 to min(24, 17), so it holds one row.
        int start = currentPage * itemsPerPage;
        int end = Mathf.Min(start + itemsPerPage, data.Count);

        for (int i = start; i < end; i++)
        {
            GameObject obj = Instantiate(positionPrefab, positionContainer);
            DCSlipPiece piece = obj.GetComponent<DCSlipPiece>();

            if (piece != null)
            {
                piece.SetData(data[i],betType);
            }
        }

        leftButton.gameObject.SetActive(currentPage > 0);

        int maxPageIndex = Mathf.CeilToInt((float)data.Count / itemsPerPage) - 1;
        rightButton.gameObject.SetActive(currentPage < maxPageIndex);
    }

    public void RemoveAllPrefabs()
    {
        // Walking backwards keeps the child indexes valid.
        for (int i = positionContainer.childCount - 1; i >= 0; i--)
        {
            Destroy(positionContainer.GetChild(i).gameObject);
        }
    }
}
