/*
 * Builds a 10x10 grid of bet-position buttons from ten row arrays and wires it to the group
 * buttons. Initialize flattens the rows into BetPosButtons and gives each button a position number
 * through TplFunBetPos.setPosName. It then builds ten column arrays from the rows and assigns
 * rows, columns and the whole grid as the members of the RowColAll components in AllRowColButtons.
 * Slots 0-9 get the rows, 10-19 get the columns and slot 20 gets the grid, so that array needs at
 * least 21 entries. The other two methods switch all those group buttons on or off together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Double : MonoBehaviour
{
    public string parentType;
    public int TripletabId;
    /// <summary>
    /// Each row must hold at least ten buttons, because column c reads element c of every row.
    /// </summary>
    public Button[] Row0, Row1, Row2, Row3, Row4, Row5, Row6, Row7, Row8, Row9;
    /// <summary>
    /// These column arrays are rebuilt in Initialize, so any values assigned to them beforehand are
    /// replaced.
    /// </summary>
    public Button[] Col0, Col1, Col2, Col3, Col4, Col5, Col6, Col7, Col8, Col9;
    public Button[] BetPosButtons;
    public Button[] AllRowColButtons;

    private Button[][] allRows;
    private Button[][] allCols;

    public void Initialize()
    {
        List<Button> total = new List<Button>();
        total.AddRange(Row0);
        total.AddRange(Row1);
        total.AddRange(Row2);
        total.AddRange(Row3);
        total.AddRange(Row4);
        total.AddRange(Row5);
        total.AddRange(Row6);
        total.AddRange(Row7);
        total.AddRange(Row8);
        total.AddRange(Row9);
        BetPosButtons= total.ToArray();

        {
            int sub;
            // With ten buttons per row, the flat index i is row*10 + column, so row 4, column 7
            // gets 47.
            for(int i=0; i< BetPosButtons.Length; i++)
            {
                // Every grid button needs a TplFunBetPos component, or GetComponent returns null
                // and the setPosName call throws.
                TplFunBetPos script = BetPosButtons[i].GetComponent<TplFunBetPos>();
                sub = i;
                if(parentType == "Triple")
                {
                    // Triple tabs offset the number by hundreds, so button 47 on tab 3 becomes
                    // 347, and numbers from different tabs do not collide.
                    sub = TripletabId*100 +i;
                }
                script.setPosName(sub);
            }
        }

        //for all_RowCol_Buttons array
        allRows = new Button[][] { Row0, Row1, Row2, Row3, Row4, Row5, Row6, Row7, Row8, Row9 };
        for (int i = 0; i < 10; i++)
        {
            // Group slot i takes row i, so pressing it bets on all ten buttons of that row.
            RowColAll script = AllRowColButtons[i].GetComponent<RowColAll>();
            script.members = allRows[i];
        }

        //for Col0
        Col0 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            // Column c collects element c from each row, ordered from the top row down.
            Col0[i] = allRows[i][0];
        }

        //for Col1
        Col1 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col1[i] = allRows[i][1];
        }

        //for Col2
        Col2 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col2[i] = allRows[i][2];
        }

        //for Col3
        Col3 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col3[i] = allRows[i][3];
        }


        //for Col4
        Col4 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col4[i] = allRows[i][4];
        }

        //for Col5
        Col5 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col5[i] = allRows[i][5];
        }

        //for Col6
        Col6 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col6[i] = allRows[i][6];
        }

        //for Col7
        Col7 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col7[i] = allRows[i][7];
        }

        //for Col8
        Col8 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col8[i] = allRows[i][8];
        }

        //for Col9
        Col9 = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            Col9[i] = allRows[i][9];
        }

        //for all_RowCol_Buttons array
        allCols = new Button[][] { Col0, Col1, Col2, Col3, Col4, Col5, Col6, Col7, Col8, Col9 };
        // Slots 10-19 map to columns 0-9 through i - 10.
        for (int i = 10; i < 20; i++)
        {
            RowColAll script = AllRowColButtons[i].GetComponent<RowColAll>();
            script.members = allCols[i - 10];
        }

        //Zoom Button
        Button btn20 = AllRowColButtons[20];
        // The last group button covers every grid button.
        btn20.GetComponent<RowColAll>().members = BetPosButtons;
    }

    public void setDeActiveRowsColsAllBtns()
    {
        for (int i = 0; i < AllRowColButtons.Length; i++)
        {
            AllRowColButtons[i].interactable = false;
        }
    }
    public void setActiveRowsColsAllBtns()
    {
        for (int i = 0; i < AllRowColButtons.Length; i++)
        {
            AllRowColButtons[i].interactable = true;
        }
    }
}
