/*
 * Colours a triple panel's borders when it starts: an even PanelId gets one colour and an odd one
 * gets another, so panels with consecutive ids alternate.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriplePanel : MonoBehaviour
{
    public Image[] borders;
    public int PanelId;


    private void Start()
    {

        if (PanelId % 2 == 0)
        {
            for (int i = 0; i < borders.Length; i++)
            {
                Color myColor = new Color32(254, 6, 221, 255);
                borders[i].color = myColor;
            }
            Debug.Log("PanelId  "+PanelId);
        }
        else
        {
            for (int i = 0; i < borders.Length; i++)
            {
                Color myColor = new Color32(0, 0, 254, 255);
                borders[i].color = myColor;
            }
       
        }
    }

    private void Update()
    {
    }
}
