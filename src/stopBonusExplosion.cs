using UnityEngine;

public class stopBonusExplosion : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start() {
        // Hides itself on the first frame. StopAnim hides it again after it has been shown.
        gameObject.SetActive(false);
    }
    public void StopAnim() {
        gameObject.SetActive(false);
    }
}
