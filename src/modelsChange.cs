/*
 * Switches to the next model in Models, wrapping at the end, and only while
 * gameData.lobbyModelStatic is 0.
 */
using UnityEngine;

public class modelsChange : MonoBehaviour
{
    public GameObject[] Models;
    /// <summary>
    /// Stays at -1 until the first call. If no model is active, the previous index is advanced
    /// instead, so the first call shows Models[0].
    /// </summary>
    int id = -1;

    public void changeModels(){
        if(gameData.lobbyModelStatic==0){
        
            // Every active model is hidden. If several are active, the last one found decides
            // which model comes next.
            for (int i = 0; i < Models.Length; i++)
            {
                if (Models[i].activeSelf)
                {
                    id = i;
                    Models[i].SetActive(false);
                }
            }

            id++;

            if (id == Models.Length)
            {
                id = 0;
            }


            Models[id].SetActive(true);
        
        }

    }
}
