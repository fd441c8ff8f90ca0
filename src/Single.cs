/*
 * Numbers each single bet-position button by its array index through TplFunBetPos.setPosName, so
 * button i gets position i.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Single : MonoBehaviour
{
    public Button[] BetPosButtons;

    public void Initialize()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            TplFunBetPos script = BetPosButtons[i].GetComponent<TplFunBetPos>();
           script.setPosName(i);
        }

    }
}
