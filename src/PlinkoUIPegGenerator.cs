/*
 * Fills pegContainer with a triangular peg layout built from copies of pegPrefab. Each run first
 * deletes every existing child, then places rows of pegs centred on x = 0, going down from topY.
 */
using UnityEngine;

public class PlinkoUIPegGenerator : MonoBehaviour
{
    [Header("References")]
    public RectTransform pegContainer;
    public RectTransform pegPrefab;

    [Header("Board Settings")]
    public int rows = 13;
    public float spacingX = 30f;
    public float spacingY = 30f;
    public float topY = -30f;

    public void GeneratePegs()
    {
        if (pegContainer == null || pegPrefab == null)
        {
            Debug.LogError("Assign Peg Container and Peg Prefab.");
            return;
        }

        // Remove existing pegs
        for (int i = pegContainer.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(pegContainer.GetChild(i).gameObject);
        }

        // Generate new pegs
        for (int row = 0; row < rows; row++)
        {
            // Row r holds r + 1 pegs, so 13 rows give 91 pegs. For row 2 the x positions are -30,
            // 0 and 30 with 30 spacing.
            for (int col = 0; col <= row; col++)
            {
                RectTransform peg = Instantiate(pegPrefab, pegContainer);

                float x = (col - row * 0.5f) * spacingX;
                float y = topY - row * spacingY;

                peg.anchoredPosition = new Vector2(x, y);
                peg.localScale = Vector3.one;
            }
        }
    }

    [ContextMenu("Generate Pegs")]
    private void GeneratePegsFromInspector()
    {
        GeneratePegs();
    }
}
