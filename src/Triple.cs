/*
 * Groups ten Double panels into one triple board. Initialize sets up each Double and then gathers
 * their bet buttons into one flat BetPosButtons array. The row and column lock and unlock calls
 * are passed on to every Double.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class Triple : MonoBehaviour
{
    public Button[] BetPosButtons;
    public Double[] DoublePanels;

    public void Initialize()
    {
        // 1️⃣ Initialize all Double panels
        for (int i = 0; i < DoublePanels.Length; i++)
        {
            // Runs first so each Double has filled its own BetPosButtons before they are
            // collected.
            DoublePanels[i].Initialize();
        }

        // 2️⃣ Collect all buttons from DoublePanels
        List<Button> allButtons = new List<Button>();

        // Reads only the first ten panels, so DoublePanels needs at least ten entries; the buttons
        // are joined in panel order.
        for (int i = 0; i < 10; i++)
        {   Debug.Log("....."+i+"   "+DoublePanels[i].BetPosButtons.Length);
            allButtons.AddRange(DoublePanels[i].BetPosButtons);
        }

        // 3️⃣ Assign combined array
        BetPosButtons = allButtons.ToArray();
        Debug.Log("ppppppp...."+BetPosButtons.Length);
    }

    public void setDeActiveRowsColsAllBtns()
    {
        for (int i = 0; i < DoublePanels.Length; i++)
        {
            DoublePanels[i].setDeActiveRowsColsAllBtns();
        }
    }

    public void setActiveRowsColsAllBtns()
    {
        for (int i = 0; i < DoublePanels.Length; i++)
        {
            DoublePanels[i].setActiveRowsColsAllBtns();
        }
    }
}
