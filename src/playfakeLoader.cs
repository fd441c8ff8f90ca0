using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
 

public class playfakeLoader : MonoBehaviour
{
    public Slider progressBar;        // Slider component
    public TMP_Text percentageText;    // TextMeshPro percentage text

    public IEnumerator fakeLoading()
    {
        progressBar.gameObject.SetActive(true);
        float progress = 0f;

        // Each step adds 0.02–0.08, so the bar fills in roughly 13 to 50 steps.
        while (progress < 1f)
        {
            // Random increment for realistic loading
            progress += Random.Range(0.02f, 0.08f);
            yield return new WaitForSeconds(Random.Range(0.09f,0.02f));

            // The clamp keeps the last step at exactly 1, so the bar and text end at 100% and the
            // loop stops.
            progress = Mathf.Clamp01(progress);
            progressBar.value = progress;

            // Update percentage text
            percentageText.text = Mathf.RoundToInt(progress * 100f) + "%";
        }

        // Small delay then load next scene
        yield return new WaitForSeconds(0.3f);

        // The scene is loaded by name, so "Login" must be in the build's scene list.
        SceneManager.LoadScene("Login");
    }
}
