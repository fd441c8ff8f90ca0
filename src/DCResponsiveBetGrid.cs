/*
 * Resizes the cells of a GridLayoutGroup so that a fixed number of columns fills the rect's width.
 * The grid is recalculated at Start and again whenever the rect's size changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class DCResponsiveBetGrid : MonoBehaviour
{
    public int columnCount = 5;
    [Header("Item Size")]
    public float itemHeight = 50f;

    [Header("Spacing")]
    public float spacingX = 8f;
    public float spacingY = 10f;

    private GridLayoutGroup grid;

    void Awake()
    {
        grid = GetComponent<GridLayoutGroup>();
    }

    void Start()
    {
        UpdateGrid();
    }

    /// <summary>
    /// grid stays null until Awake has run, so size changes reported before then are skipped.
    /// </summary>
    void OnRectTransformDimensionsChange()
    {
        if (grid != null)
            UpdateGrid();
    }

    void UpdateGrid()
    {
        RectTransform rt = GetComponent<RectTransform>();
        float totalWidth = rt.rect.width;

        // A zero width before layout would give zero or negative cells, so the update waits for a
        // real size.
        if (totalWidth <= 0) return;

        // For example, width 500, padding 10 on each side, 5 columns and spacing 8 give (500 - 20
        // - 32) / 5 = 89.6 per cell.
        float totalSpacing = (columnCount - 1) * spacingX;
        float itemWidth =
            (totalWidth 
            - grid.padding.left 
            - grid.padding.right 
            - totalSpacing) / columnCount;

        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = columnCount;
        grid.spacing = new Vector2(spacingX, spacingY);
        grid.cellSize = new Vector2(itemWidth, itemHeight);
    }
}
