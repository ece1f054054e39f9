using UnityEngine.SceneManagement;
using UnityEngine;

public class Preload : MonoBehaviour
{
    void Start()
    {
        // Loads scene 1 at once, the same scene the home button opens.
        SceneManager.LoadScene(1);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
