/*
 * Sets the left padding of a horizontal layout from how many children of content are active,
 * pushing a short row of items to the right. It rebuilds the layout at once so the new padding
 * applies in the same frame. It also switches LobbyScroll on when more than four children are
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyLayout : MonoBehaviour
{
	public LobbyScroll scrollLobbyManager;

	public HorizontalLayoutGroup layoutGroup;
    public RectTransform content;
    public int defaultLeftpad = 20;
	public int minleftPading = 150;

    private void Start()
    {
        UpdatePadding(); //To update the padding based on the active child
    }

    public void UpdatePadding()
    {
        int activeChildren = 0;

        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i).gameObject.activeSelf)
                activeChildren++;
        }

		if(activeChildren > 4)
		{
			// Enable if blocked
			scrollLobbyManager.enabled = true;
		}

        // Default space
        int leftPadding = defaultLeftpad;

        // Fixed paddings: 1 child gives 438, 2 give 300, 3 give 160; zero active children and four
        // or more keep defaultLeftpad.
        if (activeChildren < 4)
        {
            if (activeChildren == 1){
                leftPadding = 438;
            }

            if (activeChildren == 2){
                leftPadding = 300;
            }

            if (activeChildren == 3){
                leftPadding = 160;
            }    
        }
        else
        {
            leftPadding = defaultLeftpad;
        }

        layoutGroup.padding.left = leftPadding;

        // Force update
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }
}
