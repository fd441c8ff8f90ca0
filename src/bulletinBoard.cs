/*
 * Scrolls a text line right to left across its parent panel at a steady speed, as a marquee. Each
 * pass starts again from its own completion. Enabling the object or setting new text restarts the
 * pass, while disabling or destroying it cancels the LeanTween tween.
 */
using UnityEngine;
using TMPro;

public class bulletinBoard : MonoBehaviour
{
    [SerializeField] private TMP_Text bulletinText;
    [SerializeField] private float pixelsPerSecond = 150f;

    private RectTransform textRect;
    private RectTransform panelRect;
    private LTDescr tween;
    private bool isDestroyed = false;

    void Awake()
    {
        textRect = bulletinText.rectTransform;
        panelRect = textRect.parent as RectTransform;
    }

    void OnEnable()
    {
        StartScrolling();
    }

    void OnDisable()
    {
        // Cancel tween if script disables
        if (tween != null)
        {
            LeanTween.cancel(tween.uniqueId);
            tween = null;
        }
    }

    void OnDestroy()
    {
        // This flag stops a completion callback that fires during teardown from starting another
        // pass.
        isDestroyed = true;
        if (tween != null)
        {
            LeanTween.cancel(tween.uniqueId);
            tween = null;
        }
    }

    public void SetText(string message)
    {
        bulletinText.text = message;
        StartScrolling();
    }

    private void StartScrolling()
    {
        // An inactive object does not scroll; OnEnable starts the pass again.
        if (isDestroyed || !gameObject.activeInHierarchy) return;

        // Cancel old tween
        if (tween != null)
        {
            LeanTween.cancel(tween.uniqueId);
        }

        // The mesh is refreshed so that preferredWidth measures the new text.
        bulletinText.ForceMeshUpdate();
        float textWidth = bulletinText.preferredWidth;
        textRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textWidth);

        float panelWidth = panelRect.rect.width;
        // Each pass starts and ends 100 units past the panel's edges. For example, a panel of 800
        // and text of 400 give 700 to -700, a distance of 1400, and about 9.3 s at 150 per second.
        float startX = (panelWidth * 0.5f) + (textWidth * 0.5f) + 100f;
        float endX = -(panelWidth * 0.5f) - (textWidth * 0.5f) - 100f;

        textRect.localPosition = new Vector3(startX, textRect.localPosition.y, 0f);

        float distance = startX - endX;
        float duration = distance / pixelsPerSecond;

        tween = LeanTween.moveLocalX(textRect.gameObject, endX, duration)
                         .setEaseLinear()
                         .setOnComplete(() => StartScrolling());
    }
}
